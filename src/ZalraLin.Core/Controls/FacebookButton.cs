/*
 * Declares a Button subclass with an empty constructor and no members of its own.
 */
using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
    public class FacebookButton : Button
    {
        public FacebookButton()
        {
        }
    }
}
