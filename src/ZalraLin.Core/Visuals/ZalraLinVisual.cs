/*
 * Empty marker type implementing IVisual for use as a Xamarin.Forms Visual.
 */
using Xamarin.Forms;

namespace ZalraLin.Core.Visuals
{
    public class ZalraLinVisual : IVisual
    {
        public ZalraLinVisual()
        {
        }
    }
}
