// Stands in for Xamarin.Forms (not served here): value types, enums, Keyboard, OnPlatform, Command and image sources.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public readonly struct Color : IEquatable<Color>
    {
        /// <summary>
        /// Components are stored as given in this stub; Xamarin.Forms clamps each one to the range
        /// 0 to 1.
        /// </summary>
        public Color(double r, double g, double b, double a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public Color(double r, double g, double b) : this(r, g, b, 1)
        {
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => this == Default;

        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Gray = FromRgb(128, 128, 128);
        public static readonly Color Red = FromRgb(255, 0, 0);

        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);

        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255d, g / 255d, b / 255d, a / 255d);

        // "RGB", "ARGB", "RRGGBB" or "AARRGGBB", with or without '#'.
        public static Color FromHex(string hex)
        {
            hex = (hex ?? string.Empty).Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = string.Empty;
                foreach (var c in hex)
                {
                    expanded += new string(c, 2);
                }
                hex = expanded;
            }
            if (hex.Length != 6 && hex.Length != 8)
            {
                return Default;
            }
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            var a = hex.Length == 8 ? (int)(value >> 24) : 255;
            return FromRgba((int)(value >> 16) & 0xFF, (int)(value >> 8) & 0xFF, (int)value & 0xFF, a);
        }

        public string ToHex()
        {
            int Byte(double v) => (int)Math.Round(v * 255);
            return $"#{Byte(A):X2}{Byte(R):X2}{Byte(G):X2}{Byte(B):X2}";
        }

        public bool Equals(Color other) => R == other.R && G == other.G && B == other.B && A == other.A;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(R, G, B, A);

        /// <summary>
        /// Gives "Default" or the ARGB hex here; the Xamarin.Forms Color.ToString returns a
        /// bracketed list of A, R, G, B, hue, saturation and luminosity.
        /// </summary>
        public override string ToString() => IsDefault ? "Default" : ToHex();

        public static bool operator ==(Color a, Color b) => a.Equals(b);

        public static bool operator !=(Color a, Color b) => !a.Equals(b);
    }

    public readonly struct Thickness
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

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
        public double HorizontalThickness => Left + Right;
        public double VerticalThickness => Top + Bottom;

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
    }

    public enum LayoutAlignment
    {
        Start,
        Center,
        End,
        Fill
    }

    public readonly struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType
    {
        Absolute,
        Star,
        Auto
    }

    public readonly struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute)
        {
        }

        /// <summary>
        /// No range check here; Xamarin.Forms throws ArgumentException for a negative or NaN value.
        /// </summary>
        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;

        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);

        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
    }

    public readonly struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }
    }

    public class Keyboard
    {
        readonly string _name;

        Keyboard(string name) => _name = name;

        public static Keyboard Default { get; } = new Keyboard(nameof(Default));
        public static Keyboard Text { get; } = new Keyboard(nameof(Text));
        public static Keyboard Email { get; } = new Keyboard(nameof(Email));
        public static Keyboard Numeric { get; } = new Keyboard(nameof(Numeric));

        public override string ToString() => _name;
    }

    public class OnPlatform<T>
    {
        T _android;
        T _ios;
        bool _hasAndroid;
        bool _hasIOS;

        public T Default { get; set; }

        public T Android
        {
            get => _android;
            set
            {
                _android = value;
                _hasAndroid = true;
            }
        }

        public T iOS
        {
            get => _ios;
            set
            {
                _ios = value;
                _hasIOS = true;
            }
        }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            if (Device.RuntimePlatform == Device.Android && onPlatform._hasAndroid)
            {
                return onPlatform._android;
            }
            if (Device.RuntimePlatform == Device.iOS && onPlatform._hasIOS)
            {
                return onPlatform._ios;
            }
            return onPlatform.Default;
        }
    }

    [Flags]
    public enum FontAttributes
    {
        None = 0,
        Bold = 1,
        Italic = 2
    }

    public enum TextAlignment
    {
        Start,
        Center,
        End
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

    [Flags]
    public enum AbsoluteLayoutFlags
    {
        None = 0,
        XProportional = 1,
        YProportional = 2,
        WidthProportional = 4,
        HeightProportional = 8,
        PositionProportional = XProportional | YProportional,
        SizeProportional = WidthProportional | HeightProportional,
        All = ~0
    }

    public enum Aspect
    {
        AspectFit,
        AspectFill,
        Fill
    }

    public enum SeparatorVisibility
    {
        Default,
        None
    }

    public enum ListViewCachingStrategy
    {
        RetainElement = 0,
        RecycleElement = 1,
        RecycleElementAndDataTemplate = 3
    }

    public enum ToolbarItemOrder
    {
        Default,
        Primary,
        Secondary
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        /// <summary>
        /// Here a null canExecute means always executable; the two-argument Xamarin.Forms
        /// constructor throws ArgumentNullException for it.
        /// </summary>
        public Command(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// A null execute is not caught here, because the lambda wrapping it is never null;
        /// Xamarin.Forms throws ArgumentNullException at construction, while this stub fails with
        /// NullReferenceException only on Execute.
        /// </summary>
        public Command(Action execute) : this(o => execute())
        {
        }

        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute())
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);

        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        /// <summary>
        /// Xamarin.Forms calls execute only when the parameter is a T, or null for a reference or
        /// nullable T, and otherwise does nothing; this stub casts, so a parameter of another type
        /// throws InvalidCastException.
        /// </summary>
        public Command(Action<T> execute) : base(o => execute((T)o))
        {
        }

        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute((T)o), o => (o == null || o is T) && canExecute((T)o))
        {
        }
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        /// <summary>
        /// A relative URI is accepted here; the Xamarin.Forms FromUri throws ArgumentException for
        /// it.
        /// </summary>
        public static ImageSource FromUri(Uri uri) => uri == null ? null : new UriImageSource { Uri = uri };

        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = token => Task.Run(stream, token) };

        public static implicit operator ImageSource(string source)
        {
            return Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);
        }

        public static implicit operator ImageSource(Uri uri) => FromUri(uri);
    }

    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(FileImageSource), null);

        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }

        public override string ToString() => "File: " + File;

        public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };

        public static implicit operator string(FileImageSource file) => file?.File;
    }

    public sealed class UriImageSource : ImageSource
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(Uri), typeof(UriImageSource), null);

        public Uri Uri { get => (Uri)GetValue(UriProperty); set => SetValue(UriProperty, value); }

        public override string ToString() => "Uri: " + Uri;
    }

    public sealed class StreamImageSource : ImageSource
    {
        public static readonly BindableProperty StreamProperty = BindableProperty.Create(nameof(Stream), typeof(Func<CancellationToken, Task<Stream>>), typeof(StreamImageSource), null);

        public Func<CancellationToken, Task<Stream>> Stream { get => (Func<CancellationToken, Task<Stream>>)GetValue(StreamProperty); set => SetValue(StreamProperty, value); }
    }
}
