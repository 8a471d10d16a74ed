/*
 * Android IPlatformHelperService. OpenInAppStore opens this app's Play Store listing from the
 * application context. GetNumberOfLinesForLabel throws NotSupportedException.
 */
using System;

using Android.Content;
using ZalraLin.Core.Services;

namespace ZalraLin.Droid.PlatformImplementation
{
    public class PlatformHelperService : IPlatformHelperService
    {
        public int GetNumberOfLinesForLabel(string text, float width, bool isHeadline) => throw new NotSupportedException();

        public void OpenInAppStore()
        {
            Context currentContext = global::Android.App.Application.Context;

            try
            {
                // The market URI is limited to the Play Store app package. NewTask is set because
                // the application context is not an activity.
                Intent intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("market://details?id=" + currentContext.PackageName));
                intent.SetPackage("com.android.vending");
                intent.SetFlags(ActivityFlags.NewTask);
                currentContext.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                // This runs when no activity handles the market intent. It opens the same listing
                // as an https URL, with no package restriction.
                Intent intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + currentContext.PackageName));
                currentContext.StartActivity(intent);
            }
        }
    }
}
