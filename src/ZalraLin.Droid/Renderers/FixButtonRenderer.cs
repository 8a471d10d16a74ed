/*
 * ButtonRenderer subclass that adds no behaviour. It only supplies a parameterless constructor and
 * a Context constructor.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace ZalraLin.Droid.Renderers
{
    public class FixButtonRenderer : ButtonRenderer
    {
        public FixButtonRenderer() : base() { }

        public FixButtonRenderer(Context context) : base(context) { }
    }
}
