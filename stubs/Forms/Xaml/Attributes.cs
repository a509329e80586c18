// Stands in for the XAML-side types of Xamarin.Forms (Xamarin.Forms.Xaml: XamlCompilation,
// IMarkupExtension, XamlParseException; Xamarin.Forms: OnPlatform<T>, On) as the app's code and XAML use them.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions
    {
        Skip = 1 << 0,
        Compile = 1 << 1
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}

namespace Xamarin.Forms
{
    // <OnPlatform x:TypeArguments="T"><On Platform="iOS, Android" Value="..."/></OnPlatform>; the loader picks Android.
    [ContentProperty("Platforms")]
    public class OnPlatform<T>
    {
        public IList<On> Platforms { get; } = new List<On>();

        /// <summary>
        /// There is no implicit conversion to T here, unlike Xamarin.Forms' OnPlatform&lt;T&gt;,
        /// which has one.
        /// </summary>
        public T Default { get; set; }
    }

    public class On
    {
        public IList<string> Platform { get; set; } = new List<string>();

        public object Value { get; set; }
    }
}
