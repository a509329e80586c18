// Stand-in for the Java side of Xamarin.Android (Mono.Android: Java.Lang, Java.Lang.Reflect, Java.IO): the base object
// with its JNI handle, Java's exceptions and strings, the system clock, reflection on a class's fields, and files.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        static readonly Dictionary<IntPtr, Object> handles = new Dictionary<IntPtr, Object>();
        static long lastHandle;
        IntPtr handle;

        /// <summary>The object's JNI reference; JNIEnv finds the object by it.</summary>
        public IntPtr Handle
        {
            get
            {
                lock (handles)
                {
                    if (handle == IntPtr.Zero)
                    {
                        handle = new IntPtr(Interlocked.Increment(ref lastHandle));
                        handles[handle] = this;
                    }
                    return handle;
                }
            }
        }

        public Class Class => new Class(GetType());

        /// <summary>
        /// The transfer argument is ignored here, while in Xamarin TransferLocalRef makes the call
        /// delete the local reference after wrapping it.
        /// </summary>
        public static T GetObject<T>(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) where T : Object
        {
            lock (handles) return handle != IntPtr.Zero && handles.TryGetValue(handle, out var value) ? (T)value : null;
        }

        public static explicit operator string(Object value) => value?.ToString();

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Empty in this stub, so an object stays in the handle table for good, whereas Xamarin's
        /// disposal releases the Java reference.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class String : Object
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }

    public class Class : Object
    {
        internal Class(Type type)
        {
            Type = type;
        }

        internal Type Type { get; }

        public Reflect.Field GetDeclaredField(string name)
        {
            var field = Type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (field == null) throw new NoSuchFieldException(name);
            return new Reflect.Field(field);
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public Throwable(string message, System.Exception inner) : base(message, inner)
        {
        }

        /// <summary>Wraps a .NET exception as a Java throwable (Xamarin's JavaProxyThrowable).</summary>
        public static Throwable FromException(System.Exception e) => new Throwable(e.Message, e);
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class Error : Throwable
    {
        public Error(string message) : base(message)
        {
        }
    }

    public class NoSuchFieldException : Exception
    {
        public NoSuchFieldException(string message) : base(message)
        {
        }
    }

    public class NoSuchMethodError : Error
    {
        public NoSuchMethodError(string message) : base(message)
        {
        }
    }

    public class NoClassDefFoundError : Error
    {
        public NoClassDefFoundError(string message) : base(message)
        {
        }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.Lang.Reflect
{
    public class Field : Java.Lang.Object
    {
        readonly FieldInfo field;

        internal Field(FieldInfo field)
        {
            this.field = field;
        }

        public int GetInt(Java.Lang.Object obj) => Convert.ToInt32(field.GetValue(field.IsStatic ? null : obj));
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child))
        {
        }

        public string AbsolutePath { get; }

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);

        public bool Mkdirs()
        {
            if (Exists()) return false;
            // Directory.CreateDirectory throws when it fails, whereas Java's mkdirs returns false
            // instead of throwing.
            System.IO.Directory.CreateDirectory(AbsolutePath);
            return true;
        }

        /// <summary>
        /// Java's toString gives the path as it was given, not the absolute path.
        /// </summary>
        public override string ToString() => AbsolutePath;
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }

    public class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path)
        {
            Path = path;
        }

        internal string Path { get; }
    }
}
