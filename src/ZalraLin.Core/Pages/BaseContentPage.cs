/*
 * Generic content page base over AmpContentPage for a TViewModel; it adds no behaviour of its own.
 */
using Amp.Forms.Pages;

namespace ZalraLin.Core.Pages
{
    public class BaseContentPage<TViewModel> : AmpContentPage<TViewModel>
    {
        protected BaseContentPage()
        {

        }
    }
}
