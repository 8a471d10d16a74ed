using Amp.Core;
using ZalraLin.Core.Cells;
using ZalraLin.Core.Constants;
using ZalraLin.Core.Controls;
using ZalraLin.Core.Effects;
using ZalraLin.Core.Grids;
using ZalraLin.Core.Handlers;
using ZalraLin.Core.Services;
using ZalraLin.Core.Services.Impl;
using ZalraLin.Core.Views;
using ZalraLin.Localization;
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
