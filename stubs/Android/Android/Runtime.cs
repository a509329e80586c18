// Stand-in for Android.Runtime (Mono.Android): the attributes that bindings and generated code carry, the resource id
// manager, and JNIEnv, the raw JNI calls. Here "Java classes" are the stand-in's types marked [Register("java/name")],
// and their methods and constructors are found by [Register(name, signature, connector)], as Xamarin's bindings mark
// them; a lookup of a class or method that no stand-in type carries fails as JNI does (NoClassDefFoundError,
// NoSuchMethodError).
using System;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
    }

    /// <summary>Names an app's generated Resource class; the stand-in's Resources find ids and names through it.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        /// <summary>Re-bases library resource ids onto the app's; this app's ids come from its own aapt run, so there is
        /// nothing to move.</summary>
        public static void UpdateIdValues()
        {
        }
    }

    public enum JniHandleOwnership
    {
        /// <summary>
        /// This stub lacks TransferGlobalRef, which Xamarin's enum also has.
        /// </summary>
        DoNotTransfer = 0,
        TransferLocalRef = 1,
    }

    public struct JValue
    {
        /// <summary>
        /// This stub's JValue takes only a Java object, while Xamarin's also takes primitives such
        /// as int, long and bool.
        /// </summary>
        public JValue(Java.Lang.Object value)
        {
            Value = value;
        }

        internal Java.Lang.Object Value { get; }
    }

    public static class JNIEnv
    {
        sealed class MethodId : Java.Lang.Object
        {
            public MethodBase Method;
        }

        public static IntPtr FindClass(string classname)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes)
                .FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name == classname);
            if (type == null) throw new Java.Lang.NoClassDefFoundError(classname);
            return new Java.Lang.Class(type).Handle;
        }

        public static IntPtr GetObjectClass(IntPtr jobject)
        {
            return Object(jobject).Class.Handle;
        }

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
        {
            var type = ((Java.Lang.Class)Object(kls)).Type;
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var wanted = name == "<init>" ? ".ctor" : name;
            var candidates = name == "<init>"
                ? type.GetConstructors(all).Cast<MethodBase>()
                : type.GetMethods(all).Cast<MethodBase>();
            var method = candidates.FirstOrDefault(m =>
            {
                var r = m.GetCustomAttribute<RegisterAttribute>(false);
                return r != null && r.Name == wanted && r.Signature == signature;
            });
            if (method == null) throw new Java.Lang.NoSuchMethodError("no method " + name + signature + " in " + type.GetCustomAttribute<RegisterAttribute>(false)?.Name);
            return new MethodId { Method = method }.Handle;
        }

        public static IntPtr NewObject(IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            // jclass is ignored here, so the constructor alone decides the type, whereas JNI
            // allocates an object of the given class.
            var ctor = (ConstructorInfo)Method(jmethod);
            return ((Java.Lang.Object)ctor.Invoke(Args(parms))).Handle;
        }

        /// <summary>
        /// Only the argument-less form exists in this stub, while Xamarin's JNIEnv also has an
        /// overload that passes JValue arguments.
        /// </summary>
        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod)
        {
            var result = (Java.Lang.Object)Invoke(jobject, jmethod, new JValue[0]);
            return result == null ? IntPtr.Zero : result.Handle;
        }

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            Invoke(jobject, jmethod, parms);
        }

        static object Invoke(IntPtr jobject, IntPtr jmethod, JValue[] parms)
        {
            try
            {
                return Method(jmethod).Invoke(Object(jobject), Args(parms));
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        static Java.Lang.Object Object(IntPtr handle)
        {
            return Java.Lang.Object.GetObject<Java.Lang.Object>(handle, JniHandleOwnership.DoNotTransfer)
                ?? throw new ArgumentException("invalid JNI reference", nameof(handle));
        }

        static MethodBase Method(IntPtr handle) => ((MethodId)Object(handle)).Method;

        static object[] Args(JValue[] parms) => parms.Select(p => (object)p.Value).ToArray();

        static Type[] SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
