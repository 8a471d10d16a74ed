/*
 * Renders StackLayoutWithBorder with rounded corners and a border. OnElementChanged converts the
 * corner radius from dp to pixels and reads the colour and width. OnSizeChanged builds an outer
 * rounded path and an inset rounded path from the view size. Draw fills the outer path with the
 * border colour, then clips to the inner path before drawing the children, so only a ring of
 * border colour remains visible.
 */
using Android.Content;
using Android.Graphics;
using ZalraLin.Core.Controls;
using ZalraLin.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(StackLayoutWithBorder), typeof(StackLayoutWithBorderRenderer))]
namespace ZalraLin.Droid.Renderers
{
    public class StackLayoutWithBorderRenderer : VisualElementRenderer<StackLayout>
    {
        private float _cornerRadius;
        private RectF _bounds;
        private RectF _borderBounds;
        private Path _path;
        private Path _borderPath;
        private float _borderWidth;
        private global::Android.Graphics.Color _borderColor = global::Android.Graphics.Color.Transparent;

        public StackLayoutWithBorderRenderer() { }

        protected override void OnElementChanged(ElementChangedEventArgs<StackLayout> e)
        {
            base.OnElementChanged(e);

            var layout = (StackLayoutWithBorder)Element;
            _cornerRadius = global::Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, layout.CornerRadius, Context.Resources.DisplayMetrics);
            _borderColor = layout.OutlineColor.ToAndroid();
            // The doubled width is used as the inset on every side. BorderWidth 1 gives a 2 px
            // ring, because it is not converted from dp.
            _borderWidth = layout.BorderWidth * 2;

            Invalidate();
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            // Rectangles are rebuilt only when the size changes, but the paths are rebuilt on
            // every call. For example, w=200, h=100 and a width of 2 give an inner RectF(2, 2,
            // 198, 98).
            if ((w != oldw) || (h != oldh))
            {
                _bounds = new RectF(0f, 0f, w, h);
                _borderBounds = new RectF(_borderWidth, _borderWidth, w - _borderWidth, h - _borderWidth);
            }

            _path = new Path();
            _path.Reset();
            // Both paths use the same corner radius, so the inner corners are not reduced by the
            // inset.
            _path.AddRoundRect(_bounds, _cornerRadius, _cornerRadius, Path.Direction.Cw);
            _path.Close();

            _borderPath = new Path();
            _borderPath.Reset();
            _borderPath.AddRoundRect(_borderBounds, _cornerRadius, _cornerRadius, Path.Direction.Cw);
            _borderPath.Close();
        }

        public override void Draw(Canvas canvas)
        {
            // Nothing is drawn, children included, until OnSizeChanged has built the paths.
            if (_path == null)
            {
                return;
            }

            Paint paint = new Paint
            {
                Color = _borderColor,
                StrokeWidth = _borderWidth,
                AntiAlias = true,
                StrokeCap = Paint.Cap.Round,
                StrokeJoin = Paint.Join.Round
            };

            // The second clip intersects with the first. Restore removes both, so neither affects
            // later drawing on this canvas.
            canvas.Save();
            canvas.ClipPath(_path);
            canvas.DrawPath(_path, paint);
            canvas.ClipPath(_borderPath);
            base.Draw(canvas);
            canvas.Restore();
        }
    }
}
