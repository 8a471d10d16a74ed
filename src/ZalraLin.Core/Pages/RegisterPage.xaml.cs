/*
 * Builds the registration page from compiled XAML, bound to RegisterViewModel, then focuses the
 * name entry.
 */
using ZalraLin.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace ZalraLin.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : BaseContentPage<RegisterViewModel>
	{
		public RegisterPage ()
		{
			InitializeComponent ();

            // Must follow InitializeComponent, which creates the NameEntry field from the XAML.
            NameEntry.FocusEntry();
		}
	}
}
