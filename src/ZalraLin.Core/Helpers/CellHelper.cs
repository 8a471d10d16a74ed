using System;
using Amp.Forms.Ioc;
using Xamarin.Essentials;
using ZalraLin.Core.Services;

namespace ZalraLin.Core.Helpers
{
    public static class CellHelper
    {
        // Height of a label of at most two lines across the screen less the horizontal margin.
        public static double GetLabelHeightRequest(string text, double horizontalMargin, double lineHeight, bool isHeadline)
        {
            // Pixels over density give layout units, e.g. 1080 / 3 = 360, minus a margin of 30
            // leaves 330.
            var width = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density - horizontalMargin;
            var lines = AppContainer.Resolve<IPlatformHelperService>().GetNumberOfLinesForLabel(text, (float)width, isHeadline);
            // Capped at two lines, so three lines at a lineHeight of 20 still give 40.
            return Math.Min(lines, 2) * lineHeight;
        }
    }
}
