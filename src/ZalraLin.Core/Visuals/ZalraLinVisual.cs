using Amp.Core;
using ZalraLin.Core.Cells;
using ZalraLin.Core.Controls;
using ZalraLin.Core.Effects;
using ZalraLin.Core.Handlers;
using ZalraLin.Core.Services;
using ZalraLin.Core.Services.Impl;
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
