/*
 * Android effect, exported as ZalraLin.NoShiftEffect, that finds the bottom navigation view inside
 * the attached container and makes it always show item labels.
 */
using Android.Views;
using Google.Android.Material.BottomNavigation;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ResolutionGroupName("ZalraLin")]
[assembly: Xamarin.Forms.ExportEffect(typeof(ZalraLin.Droid.Effects.NoShiftEffect), "NoShiftEffect")]
namespace ZalraLin.Droid.Effects
{
	/// <summary>
	/// Removes shifting icons on bottom TabbedPage
	/// </summary>
	public class NoShiftEffect : PlatformEffect
	{
		protected override void OnAttached()
		{
			// It expects the navigation view to be the second child of the container's first
			// child. Any other layout makes the effect do nothing.
			if (!(Container.GetChildAt(0) is ViewGroup bottomTabLayout))
			{
				return;
			}

			if (!(bottomTabLayout.GetChildAt(1) is BottomNavigationView bottomView))
			{
				return;
			}

			bottomView.LabelVisibilityMode = LabelVisibilityMode.LabelVisibilityLabeled;
		}

		protected override void OnDetached()
		{
		}
	}
}
