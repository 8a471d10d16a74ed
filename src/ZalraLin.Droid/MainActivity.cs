/*
 * Starts the Android app: initializes Essentials, Forms and maps, creates the Facebook callback
 * manager, builds the container with the core and Android modules, then loads App. The container
 * has to exist before App loads, since pages such as RootPage resolve their view models from it.
 */
using Amp.Forms.Ioc;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Essentials;
using Xamarin.Facebook;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZalraLin.Core;

namespace ZalraLin.Droid
{
    [Activity(Label = "ZalraLin", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        public static ICallbackManager CallbackManager { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            Xamarin.FormsMaps.Init(this, savedInstanceState);
            CallbackManager = CallbackManagerFactory.Create();

            AppContainer.Build(FileSystem.AppDataDirectory, CoreModule.InitCoreModule, AndroidModule.Bootstrap);
            LoadApplication(new App());
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Every activity result goes to the Facebook callback manager after the base handling,
            // whatever its request code.
            CallbackManager.OnActivityResult(requestCode, (int)resultCode, data);
        }
    }
}
