using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
    // One line of the camping's sites: a title and its number, side by side.
    public class SitesControl : LabelWithTitle
    {
        /// <summary>
        /// Uses the headline styles instead of the base defaults.
        /// </summary>
        public SitesControl() : base("GreyHeadlineLabel", "GreenHeadlineLabel")
        {
            Orientation = StackOrientation.Horizontal;
        }
    }
}
