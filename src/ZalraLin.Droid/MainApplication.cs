/*
 * Android Application subclass that, after the base startup, registers itself with the
 * CurrentActivity plugin so the plugin can track the foreground activity.
 */
using System;

using Android.App;
using Android.Runtime;

namespace ZalraLin.Droid
{
	[Application(Debuggable = false)]
	public class MainApplication : Application
	{
		public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();
			Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this);
		}
	}
}
