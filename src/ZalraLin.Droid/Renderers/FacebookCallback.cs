/*
 * Adapts the Facebook SDK's IFacebookCallback to three settable delegates. Each callback forwards
 * to its delegate, or does nothing if that delegate is null.
 */
using System;

using Android.Runtime;

using Xamarin.Facebook;

namespace ZalraLin.Droid.Renderers
{
    /// <summary>
    /// Custom Facebook callback
    /// </summary>
    public class FacebookCallback<TResult> : Java.Lang.Object, IFacebookCallback where TResult : Java.Lang.Object
    {
        public Action HandleCancel { get; set; }

        public Action<FacebookException> HandleError { get; set; }

        public Action<TResult> HandleSuccess { get; set; }

        public void OnCancel() => HandleCancel?.Invoke();

        public void OnError(FacebookException error) => HandleError?.Invoke(error);

        /// <summary>
        /// JavaCast converts the Java result to TResult before HandleSuccess receives it.
        /// </summary>
        public void OnSuccess(Java.Lang.Object result) => HandleSuccess?.Invoke(result.JavaCast<TResult>());
    }
}
