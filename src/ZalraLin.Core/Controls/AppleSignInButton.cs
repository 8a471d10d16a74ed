/*
 * Subclasses Button without adding members or behavior; the constructor is empty.
 */
using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
    public class AppleSignInButton : Button
    {
        public AppleSignInButton()
        {
        }
    }
}
