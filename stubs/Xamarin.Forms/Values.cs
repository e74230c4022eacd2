// Stand-in for Xamarin.Forms (no registry here serves it): the value types the pages use,
// and the conversions from XAML's strings to them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public struct Color
    {
        /// <summary>
        /// Components are stored as given, so values outside 0 to 1 stay as they are, while
        /// Xamarin.Forms clamps each of R, G, B and A into that range.
        /// </summary>
        public Color(double r, double g, double b, double a = 1) { R = r; G = g; B = b; A = a; }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = new Color(1, 1, 1);
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color Gray = FromHex("#808080");

        /// <summary>
        /// Four digits are not read as #ARGB, as Xamarin.Forms reads them, but as a plain number
        /// with alpha 1, so "#F00F" gives R 0, G 0xF0/255 and B 0x0F/255.
        /// </summary>
        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            if (hex.Length == 3)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            uint v = uint.Parse(hex, NumberStyles.HexNumber);
            return hex.Length == 8
                ? new Color(((v >> 16) & 255) / 255.0, ((v >> 8) & 255) / 255.0, (v & 255) / 255.0, (v >> 24) / 255.0)
                : new Color(((v >> 16) & 255) / 255.0, ((v >> 8) & 255) / 255.0, (v & 255) / 255.0);
        }

        /// <summary>
        /// Writes only #RRGGBB and drops alpha, so Color.Gray gives "#808080", where Xamarin.Forms
        /// writes #AARRGGBB, "#FF808080".
        /// </summary>
        public string ToHex() => string.Format("#{0:X2}{1:X2}{2:X2}", (int)Math.Round(R * 255), (int)Math.Round(G * 255), (int)Math.Round(B * 255));
        /// <summary>
        /// Returns the hex form, unlike Xamarin.Forms, whose ToString lists A, R, G, B, hue,
        /// saturation and luminosity.
        /// </summary>
        public override string ToString() => ToHex();
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public static implicit operator Thickness(double uniform) => new Thickness(uniform);
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight)
        {
            TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight;
        }
        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double value) => new GridLength(value);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum TextAlignment { Start, Center, End }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum Aspect { AspectFit, AspectFill, Fill }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }

    public class Keyboard
    {
        readonly string name;
        Keyboard(string name) { this.name = name; }
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public override string ToString() => name;
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        /// <summary>
        /// Every non-null string becomes a FileImageSource here, while Xamarin.Forms turns an
        /// absolute URI with a scheme other than file into a UriImageSource.
        /// </summary>
        public static implicit operator ImageSource(string source) => source == null ? null : FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
    }

    [ContentProperty("Value")]
    public sealed class On
    {
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    /// <summary>A value for each platform; this platform takes the Android one.</summary>
    [ContentProperty("Platforms")]
    public class OnPlatform<T>
    {
        bool hasAndroid;
        T android;

        public IList<On> Platforms { get; } = new List<On>();
        public T Android { get => android; set { android = value; hasAndroid = true; } }
        public T iOS { get; set; }
        public T Default { get; set; }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            if (onPlatform.hasAndroid)
                return onPlatform.Android;
            var on = onPlatform.Platforms.FirstOrDefault(p => p.Platform.Contains(Device.Android));
            return on != null ? (T)TypeConversion.Convert(on.Value, typeof(T)) : onPlatform.Default;
        }
    }

    /// <summary>Converts XAML's strings (and bound values) to the type a property holds.</summary>
    public static class TypeConversion
    {
        public static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                return Convert(value, underlying);
            if (type == typeof(string))
                return value.ToString();
            var implicitOperator = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (implicitOperator != null)
                return implicitOperator.Invoke(null, new[] { value });
            var text = value as string;
            if (text == null)
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            text = text.Trim();
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(object))
                return text;
            // Colour text is read only as hex or as a static member of this Color, which holds
            // just Default, Transparent, White, Black and Gray. A name Xamarin.Forms knows, such
            // as "Red", throws FormatException from Named.
            if (type == typeof(Color))
                return text.StartsWith("#") ? Color.FromHex(text) : Named(type, text);
            if (type == typeof(Thickness))
            {
                var n = Numbers(text);
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(Point))
            {
                var n = Numbers(text);
                return new Point(n[0], n[1]);
            }
            if (type == typeof(GridLength))
            {
                if (text.Equals("Auto", StringComparison.OrdinalIgnoreCase))
                    return GridLength.Auto;
                if (text.EndsWith("*"))
                    return new GridLength(text.Length == 1 ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
            }
            if (type == typeof(IList<string>))
                return text.Split(',').Select(p => p.Trim()).ToList();
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            if (type.IsPrimitive || type == typeof(decimal))
                return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            return Named(type, text);
        }

        static double[] Numbers(string text) =>
            text.Split(',').Select(p => double.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();

        /// <summary>A static field or property of that name on the type (Color.White, LayoutOptions.Center, Keyboard.Numeric).</summary>
        static object Named(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            var field = type.GetField(name, flags);
            if (field != null)
                return field.GetValue(null);
            var property = type.GetProperty(name, flags);
            if (property != null)
                return property.GetValue(null);
            throw new FormatException("Cannot convert '" + name + "' to " + type.Name);
        }
    }
}
