// Stands in for Google.Android.Material and Plugin.CurrentActivity (not served here): the bottom navigation view and the current activity.
using Android.App;
using Android.Content;
using Android.Views;

namespace Google.Android.Material.BottomNavigation
{
    public enum LabelVisibilityMode
    {
        LabelVisibilityAuto = -1,
        LabelVisibilitySelected = 0,
        LabelVisibilityLabeled = 1,
        LabelVisibilityUnlabeled = 2
    }

    public class BottomNavigationView : ViewGroup
    {
        public BottomNavigationView(Context context) : base(context)
        {
        }

        public LabelVisibilityMode LabelVisibilityMode { get; set; } = LabelVisibilityMode.LabelVisibilityAuto;
    }
}

namespace Plugin.CurrentActivity
{
    public sealed class CrossCurrentActivity
    {
        Application _application;

        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        // Known once Init has hooked the application's activity callbacks.
        public Activity Activity => _application != null && _application == Application.Context ? Phone.Activity : null;

        public void Init(Application application) => _application = application;
    }
}
