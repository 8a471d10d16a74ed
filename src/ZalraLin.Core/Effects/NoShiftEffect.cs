/*
 * Links shared controls to the platform effect registered as "ZalraLin.NoShiftEffect".
 */
using Xamarin.Forms;

namespace ZalraLin.Core.Effects
{
    public class NoShiftEffect : RoutingEffect
    {
        public NoShiftEffect() : base("ZalraLin.NoShiftEffect")
        {
        }
    }
}
