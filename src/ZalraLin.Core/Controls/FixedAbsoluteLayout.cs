/*
 * Lays out children of an AbsoluteLayout in an area one unit wider and taller than given.
 */
namespace ZalraLin.Core.Controls
{
    using Xamarin.Forms;

    public class FixedAbsoluteLayout : AbsoluteLayout
    {
        protected override void LayoutChildren(
            double x,
            double y,
            double width,
            double height)
        {
            // The origin is unchanged, so a 100 by 50 area is laid out as 101 by 51.
            base.LayoutChildren(x, y, width + 1, height + 1);
        }
    }
}
