// Stands in for the Android phone (not served here): launches ZalraLin.Droid and prints what its screen shows until Ctrl+C or the end of stdin.
using System;
using System.Threading;
using Android.App;
using Xamarin.Facebook;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var option = Array.IndexOf(args, "--facebook-token");
            if (option >= 0 && option + 1 < args.Length)
            {
                FacebookAccount.SignedInToken = args[option + 1];
            }

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            new Thread(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }
                stop.Set();
            }) { IsBackground = true }.Start();

            Console.WriteLine("Starting ZalraLin on the phone (Ctrl+C or end of input stops it).");
            Phone.Start(typeof(ZalraLin.Droid.MainActivity).Assembly);
            stop.Wait();
            Phone.Stop();
            Console.WriteLine("Stopped.");
            return 0;
        }
    }
}
