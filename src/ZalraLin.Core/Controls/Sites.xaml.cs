/*
 * A StackLayout whose children come from its paired XAML markup.
 */
using Xamarin.Forms;

namespace ZalraLin.Core.Controls
{
	public partial class Sites : StackLayout
	{
		
		public Sites()
		{
			InitializeComponent();
		}
	}
}
