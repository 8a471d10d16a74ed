using Android.Content;
using Android.Graphics;

using ZalraLin.Droid.Renderers;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ZalraLin.Droid.Renderers
{
    public class FixButtonRenderer : ButtonRenderer
    {
        public FixButtonRenderer() : base() { }

        public FixButtonRenderer(Context context) : base(context) { }
    }
}
