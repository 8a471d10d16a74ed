// Stands in for Mono.Android (not served here): Android.Views, Android.Widget, Android.Text and Android.Graphics, without drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) => Context = context;

        public event EventHandler Click;

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public string ContentDescription { get; set; }

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);

        public void Invalidate()
        {
        }

        /// <summary>
        /// Draws nothing, and nothing in these stubs calls it or OnSizeChanged, since no layout or
        /// drawing pass runs. On Android the system calls both, and Invalidate schedules a redraw.
        /// </summary>
        public virtual void Draw(Canvas canvas)
        {
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child) => _children.Add(child);

        internal override View FindViewTraversal(int id)
        {
            return base.FindViewTraversal(id) ?? _children.Select(c => c.FindViewTraversal(id)).FirstOrDefault(v => v != null);
        }
    }

    // Builds the views of a layout file the apk embeds as "Resources/layout/<name>.xml", with the ids of its Resource.Id class.
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidXml = "http://schemas.android.com/apk/res/android";

        readonly Context _context;

        internal LayoutInflater(Context context) => _context = context;

        public View Inflate(int resource, ViewGroup root)
        {
            var name = ResourceName("Layout", resource) ?? throw new InvalidOperationException($"No layout resource with id 0x{resource:x8}.");
            var apk = App.Phone.Apk;
            using var stream = apk.GetManifestResourceStream($"Resources/layout/{name}.xml")
                ?? throw new InvalidOperationException($"Layout 'Resources/layout/{name}.xml' is not embedded in {apk.GetName().Name}.");
            var view = Build(XDocument.Load(stream).Root);
            if (root == null)
            {
                return view;
            }
            root.AddView(view);
            return root;
        }

        View Build(XElement element)
        {
            var name = element.Name.LocalName;
            var type = typeof(View).Assembly.GetType("Android.Widget." + name) ?? typeof(View).Assembly.GetType("Android.Views." + name);
            if (type == null || !typeof(View).IsAssignableFrom(type))
            {
                // A tag naming no known widget becomes a plain View or ViewGroup here, where
                // Android's inflater throws an InflateException for a class it cannot load.
                type = element.HasElements ? typeof(ViewGroup) : typeof(View);
            }
            var view = (View)Activator.CreateInstance(type, _context);
            // Only id, visibility, text and hint are read; sizes, margins and every other
            // attribute Android would apply are ignored.
            var id = (string)element.Attribute(AndroidXml + "id");
            if (id != null)
            {
                view.Id = ResourceId("Id", id.Substring(id.IndexOf('/') + 1)) ?? -1;
            }
            var visibility = (string)element.Attribute(AndroidXml + "visibility");
            if (visibility != null)
            {
                view.Visibility = Enum.Parse<ViewStates>(visibility, true);
            }
            if (view is TextView text)
            {
                text.Text = (string)element.Attribute(AndroidXml + "text");
                text.Hint = (string)element.Attribute(AndroidXml + "hint");
            }
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Build(child));
            }
            return view;
        }

        static IEnumerable<FieldInfo> ResourceFields(string kind)
        {
            var resource = App.Phone.Apk.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null);
            return resource?.GetNestedType(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int))
                ?? Enumerable.Empty<FieldInfo>();
        }

        static string ResourceName(string kind, int id) => ResourceFields(kind).FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name;

        static int? ResourceId(string kind, string name) => (int?)ResourceFields(kind).FirstOrDefault(f => f.Name == name)?.GetValue(null);
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text) => Text = text;

        public string Text { get; }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        string _text;

        public TextView(Context context) : base(context)
        {
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Hint { get; set; }

        public string Text
        {
            get => _text;
            set
            {
                // TextChanged is raised only when the text differs, whereas Android's TextView
                // notifies its watchers on every SetText, even with the same text.
                if (_text != value)
                {
                    _text = value;
                    TextChanged?.Invoke(this, new TextChangedEventArgs(value));
                }
            }
        }
    }

    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class CompoundButton : Button
    {
        bool _checked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) => IsChecked = isChecked;

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }
    }

    public class SeekBar : View
    {
        int _progress;

        public SeekBar(Context context) : base(context)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public int Progress
        {
            get => _progress;
            set
            {
                // The value is not clamped to the bar's range, unlike Android's SeekBar, which
                // clamps it before storing it and notifying.
                if (_progress != value)
                {
                    _progress = value;
                    ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(value));
                }
            }
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(int progress) => Progress = progress;

            public int Progress { get; }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }
    }
}

namespace Android.Graphics
{
    public readonly struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Transparent => new Color(0, 0, 0, 0);
    }

    public sealed class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; }
        public float Top { get; }
        public float Right { get; }
        public float Bottom { get; }
    }

    public sealed class Path : Java.Lang.Object
    {
        public enum Direction
        {
            Cw,
            Ccw
        }

        public void Reset()
        {
        }

        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir)
        {
        }

        public void Close()
        {
        }
    }

    public sealed class Paint : Java.Lang.Object
    {
        public enum Cap
        {
            Butt,
            Round,
            Square
        }

        public enum Join
        {
            Miter,
            Round,
            Bevel
        }

        public Color Color { get; set; }
        public float StrokeWidth { get; set; }
        public bool AntiAlias { get; set; }
        public Cap StrokeCap { get; set; }
        public Join StrokeJoin { get; set; }
    }

    public sealed class Canvas : Java.Lang.Object
    {
        /// <summary>
        /// This is always 1 and ClipPath is always true, whereas Android returns the save count
        /// from before the call, which grows with each unmatched Save, and ClipPath reports whether
        /// the clip is non-empty.
        /// </summary>
        public int Save() => 1;

        public bool ClipPath(Path path) => true;

        public void DrawPath(Path path, Paint paint)
        {
        }

        public void Restore()
        {
        }
    }
}
