// Stands in for Xamarin.Forms' value types, enums, event args, ImageSource, Brush, Device, DependencyService and the
// attributes the app uses ([Dependency], [ExportRenderer], [QueryProperty]).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Colours are held as four 0–1 doubles, or as -1 in every channel when a colour is the
    /// default. Parsing accepts hex strings of 3, 4, 6 or 8 digits, with alpha first in the 4- and
    /// 8-digit forms, and colour names, which are matched case-insensitively against this struct's
    /// own static Color fields. DependencyService looks for a registered type that can be assigned
    /// to the requested one. Only when that lookup misses does it scan the loaded assemblies'
    /// [Dependency] attributes, and it does so at most once. It then creates and caches one
    /// instance for each implementing type.
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        readonly bool isDefault;

        public Color(double r, double g, double b, double a)
        {
            R = Clamp(r);
            G = Clamp(g);
            B = Clamp(b);
            A = Clamp(a);
            isDefault = false;
        }

        Color(bool isDefault)
        {
            R = G = B = A = -1;
            this.isDefault = isDefault;
        }

        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => isDefault;

        public static Color Default => new Color(true);

        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);


        public static Color FromHex(string hex)
        {
            if (!TryParseHex(hex, out var color)) return Default;
            return color;
        }

        static bool TryParseHex(string hex, out Color color)
        {
            color = Default;
            if (string.IsNullOrEmpty(hex)) return false;
            var h = hex.Trim();
            if (h.StartsWith("#")) h = h.Substring(1);
            if (!h.All(Uri.IsHexDigit)) return false;
            int P(string s) => int.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            switch (h.Length)
            {
                case 3: color = FromRgb(P(new string(h[0], 2)), P(new string(h[1], 2)), P(new string(h[2], 2))); return true;
                case 4: color = FromRgba(P(new string(h[1], 2)), P(new string(h[2], 2)), P(new string(h[3], 2)), P(new string(h[0], 2))); return true;
                case 6: color = FromRgb(P(h.Substring(0, 2)), P(h.Substring(2, 2)), P(h.Substring(4, 2))); return true;
                case 8: color = FromRgba(P(h.Substring(2, 2)), P(h.Substring(4, 2)), P(h.Substring(6, 2)), P(h.Substring(0, 2))); return true;
            }
            return false;
        }

        /// <summary>"#RRGGBB", "#AARRGGBB", "#RGB", "#ARGB", a colour name ("White", "LightGray") or "Default".</summary>
        internal static bool TryParse(string value, out Color color)
        {
            color = Default;
            if (value == null) return false;
            var s = value.Trim();
            if (s.StartsWith("#")) return TryParseHex(s, out color);
            if (s.StartsWith("Color.", StringComparison.OrdinalIgnoreCase)) s = s.Substring(6);
            if (s.Equals("Default", StringComparison.OrdinalIgnoreCase)) return true;
            var field = typeof(Color).GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (field != null && field.FieldType == typeof(Color))
            {
                color = (Color)field.GetValue(null);
                return true;
            }
            return false;
        }

        public string ToHex()
        {
            int C(double v) => (int)Math.Round(Clamp(v) * 255);
            return "#" + C(A).ToString("X2") + C(R).ToString("X2") + C(G).ToString("X2") + C(B).ToString("X2");
        }

        public bool Equals(Color other) =>
            isDefault == other.isDefault && R == other.R && G == other.G && B == other.B && A == other.A;

        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => (R, G, B, A, isDefault).GetHashCode();
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "[Color: A={0}, R={1}, G={2}, B={3}]", A, R, G, B);

        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color Gray = FromRgb(128, 128, 128);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
        public static readonly Color Purple = FromRgb(128, 0, 128);
        public static readonly Color LightBlue = FromRgb(173, 216, 230);
        public static readonly Color GhostWhite = FromRgb(248, 248, 255);
    }

    public abstract class Brush : Element
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override string ToString() => Color.ToHex();
    }

    public struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
        {
        }

        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);

        public bool Equals(Thickness other) => Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => (Left, Top, Right, Bottom).GetHashCode();
        public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
        public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
        public override string ToString() => FormattableString.Invariant($"{Left},{Top},{Right},{Bottom}");
    }

    public enum LayoutAlignment
    {
        Start,
        Center,
        End,
        Fill
    }

    public struct LayoutOptions : IEquatable<LayoutOptions>
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public bool Equals(LayoutOptions other) => Alignment == other.Alignment && Expands == other.Expands;
        public override bool Equals(object obj) => obj is LayoutOptions o && Equals(o);
        public override int GetHashCode() => (Alignment, Expands).GetHashCode();
        public override string ToString() => Alignment + (Expands ? "AndExpand" : "");
    }

    public enum GridUnitType
    {
        Absolute,
        Star,
        Auto
    }

    public struct GridLength : IEquatable<GridLength>
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);

        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);

        public bool Equals(GridLength other) => Value == other.Value && GridUnitType == other.GridUnitType;
        public override bool Equals(object obj) => obj is GridLength g && Equals(g);
        public override int GetHashCode() => (Value, GridUnitType).GetHashCode();
        public override string ToString() => FormattableString.Invariant($"{Value}.{GridUnitType}");
    }

    public enum NamedSize
    {
        Default,
        Micro,
        Small,
        Medium,
        Large,
        Body,
        Header,
        Title,
        Subtitle,
        Caption
    }

    [Flags]
    public enum FontAttributes
    {
        None = 0,
        Bold = 1 << 0,
        Italic = 1 << 1
    }

    [Flags]
    public enum TextDecorations
    {
        None = 0,
        Underline = 1 << 0
    }

    public enum TextTransform
    {
        None,
        Default,
        Lowercase,
        Uppercase
    }

    public enum TextType
    {
        Text,
        Html
    }

    public enum LineBreakMode
    {
        NoWrap,
        WordWrap,
        CharacterWrap,
        HeadTruncation,
        TailTruncation,
        MiddleTruncation
    }

    public enum TextAlignment
    {
        Start,
        Center,
        End
    }

    public enum StackOrientation
    {
        Vertical,
        Horizontal
    }

    public enum ScrollOrientation
    {
        Vertical,
        Horizontal,
        Both,
        Neither
    }

    public enum ScrollBarVisibility
    {
        Default,
        Always,
        Never
    }

    public enum SeparatorVisibility
    {
        Default,
        None
    }

    public enum ListViewSelectionMode
    {
        None,
        Single
    }

    public enum Aspect
    {
        AspectFit,
        AspectFill,
        Fill
    }

    public enum ScrollToPosition
    {
        MakeVisible,
        Start,
        Center,
        End
    }

    [Flags]
    public enum PresentationMode
    {
        Animated = 1 << 1,
        Modal = 1 << 2
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            OldTextValue = oldTextValue;
            NewTextValue = newTextValue;
        }

        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex)
        {
            SelectedItem = selectedItem;
            SelectedItemIndex = selectedItemIndex;
        }

        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex)
        {
            Group = group;
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(int previousPosition, int currentPosition)
        {
            PreviousPosition = previousPosition;
            CurrentPosition = currentPosition;
        }

        public int PreviousPosition { get; }
        public int CurrentPosition { get; }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        public static ImageSource FromResource(string resource, Assembly sourceAssembly = null)
        {
            sourceAssembly = sourceAssembly ?? Assembly.GetCallingAssembly();
            return new StreamImageSource
            {
                Stream = _ => Task.FromResult(sourceAssembly.GetManifestResourceStream(resource)),
                Description = "Resource: " + resource
            };
        }

        public virtual bool IsEmpty => false;

        public static implicit operator ImageSource(string source)
        {
            if (source == null) return null;
            return Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? new UriImageSource { Uri = uri } : FromFile(source);
        }
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override bool IsEmpty => string.IsNullOrEmpty(File);
        public override string ToString() => "File: " + File;
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public override bool IsEmpty => Uri == null;
        public override string ToString() => "Uri: " + Uri;
    }

    public class StreamImageSource : ImageSource
    {
        public Func<System.Threading.CancellationToken, Task<Stream>> Stream { get; set; }
        internal string Description { get; set; }
        public override bool IsEmpty => Stream == null;
        public override string ToString() => Description ?? "Stream";
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";

        /// <summary>
        /// Always Android in this stub, unlike Xamarin.Forms, where it reports the platform the app
        /// is actually running on.
        /// </summary>
        public static string RuntimePlatform => Android;

        public static void BeginInvokeOnMainThread(Action action) => Stubs.Phone.Phone.Post(action);

        /// <summary>Android's sizes for the named font sizes.</summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes = false)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return targetElementType == typeof(Button) ? 14 : 14;
            }
        }
    }

    /// <summary>Registered platform implementations; Get&lt;T&gt; gives one shared instance per registered type.</summary>
    public static class DependencyService
    {
        static readonly List<Type> registered = new List<Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        static bool scanned;

        public static T Get<T>() where T : class
        {
            lock (registered)
            {
                var type = registered.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (type == null && !scanned)
                {
                    scanned = true;
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                        foreach (var attribute in assembly.GetCustomAttributes<DependencyAttribute>())
                            if (!registered.Contains(attribute.Implementor)) registered.Add(attribute.Implementor);
                    type = registered.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                }
                if (type == null) return null;
                if (!instances.TryGetValue(type, out var instance))
                    instances[type] = instance = Activator.CreateInstance(type);
                return (T)instance;
            }
        }

        public static void Register<T>() where T : class => Register(typeof(T));

        public static void Register(Type implementorType)
        {
            lock (registered)
                if (!registered.Contains(implementorType)) registered.Add(implementorType);
        }

    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        public Type Implementor { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target)
        {
            HandlerType = handler;
            TargetType = target;
        }

        public Type HandlerType { get; }
        public Type TargetType { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class QueryPropertyAttribute : Attribute
    {
        public QueryPropertyAttribute(string name, string queryId)
        {
            Name = name;
            QueryId = queryId;
        }

        public string Name { get; }
        public string QueryId { get; }
    }

    public static class ViewExtensions
    {
        /// <summary>
        /// Unlike Xamarin.Forms, which animates over length milliseconds, this sets Scale at once
        /// and ignores length. It also always returns true, which Xamarin.Forms returns only when
        /// the animation was canceled.
        /// </summary>
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250)
        {
            view.Scale = scale;
            return Task.FromResult(true);
        }
    }
}
