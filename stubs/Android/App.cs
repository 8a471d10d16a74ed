// Stands in for Mono.Android (not served here): Android.App, Android.Content and Android.Util as the device runs them (see Phone).
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
        public string Label { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Application : Context
    {
        public Application()
        {
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public static Context Context { get; internal set; }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        public string Title { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        internal void Launch()
        {
            OnCreate(null);
            OnStart();
            OnResume();
        }

        internal void Close()
        {
            OnPause();
            OnStop();
            OnDestroy();
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public abstract class Service : Context
    {
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";

        protected Context()
        {
        }

        protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public string PackageName => App.Phone.PackageName;

        public Resources Resources => Resources.Device;

        /// <summary>
        /// Only the layout inflater is served; Android returns its other system services by name,
        /// where this stub gives null.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == LayoutInflaterService ? new LayoutInflater(this) : null;

        public void StartActivity(Intent intent) => App.Phone.StartActivity(intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public string Package { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public override string ToString() => $"{Action} {Data}" + (Package == null ? "" : $" (package {Package})");
    }

    public class ActivityNotFoundException : Exception
    {
    }
}

namespace Android.Content.Res
{
    public sealed class Resources : Java.Lang.Object
    {
        internal static readonly Resources Device = new Resources();

        Resources()
        {
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
    }
}

namespace Android.Util
{
    public sealed class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// A fixed density; on Android it is read from the device's screen and differs between
        /// devices.
        /// </summary>
        public float Density { get; } = 2.625f;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            // Sp is scaled by Density alone here, whereas Android scales it by scaledDensity,
            // which also carries the user's font size setting.
            return unit == ComplexUnitType.Px ? value : value * metrics.Density;
        }
    }
}
