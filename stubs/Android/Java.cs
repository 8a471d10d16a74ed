// Stands in for Mono.Android (not served here): Java objects, Android.Runtime, Bundle and Android.Net.Uri, without a Java VM.
using System;

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        public Object()
        {
        }

        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }
}

namespace Android.Runtime
{
    public interface IJavaObject
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            // Only a managed type test here; Mono.Android's JavaCast checks the Java object's
            // class and can return a new TResult wrapper for it.
            return instance == null ? null : instance as TResult
                ?? throw new InvalidCastException($"Unable to convert instance of type '{instance.GetType()}' to type '{typeof(TResult)}'.");
        }
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        readonly string _text;

        Uri(string text) => _text = text;

        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public override string ToString() => _text;
    }
}
