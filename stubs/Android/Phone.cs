// Stands in for the Android phone (not served here): the main-thread loop, app start and stop, what the screen shows and what the app opens.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    public static class Phone
    {
        const int MainThreadTimeoutMs = 30000;

        static readonly List<Intent> Intents = new List<Intent>();
        static readonly List<System.Uri> Uris = new List<System.Uri>();
        static MainLoop _loop;
        static Exception _crash;
        static volatile string _screen = Nothing;

        internal const string Nothing = "(nothing shown)";

        // One line per screen change ("screen: …"), opened intent ("intent: …") or URI ("uri: …") and main-thread crash.
        public static Action<string> Printer { get; set; } = Console.WriteLine;

        public static string Screen => _screen;

        public static IReadOnlyList<Intent> StartedIntents
        {
            get
            {
                lock (Intents)
                {
                    return Intents.ToArray();
                }
            }
        }

        public static IReadOnlyList<System.Uri> OpenedUris
        {
            get
            {
                lock (Uris)
                {
                    return Uris.ToArray();
                }
            }
        }

        internal static Assembly Apk { get; private set; }
        internal static Activity Activity { get; private set; }
        internal static string PackageName { get; private set; }
        internal static bool IsMainThread => _loop?.IsCurrent ?? false;

        // Launches the apk as the launcher does: its [Application] class, then its MainLauncher activity (OnCreate, OnStart, OnResume).
        public static void Start(Assembly apk)
        {
            if (_loop != null)
            {
                throw new InvalidOperationException("The phone is already running an app; stop it first.");
            }
            Apk = apk;
            // A real phone always has a locale: where the process has none (the invariant culture), the app runs in en-US.
            if (CultureInfo.CurrentCulture.Equals(CultureInfo.InvariantCulture))
            {
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            }
            var manifest = apk.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("AndroidManifest.xml", StringComparison.Ordinal));
            using (var stream = manifest == null ? null : apk.GetManifestResourceStream(manifest))
            {
                // Without an embedded manifest, the package name falls back to the lowercased
                // assembly name, while a real apk always takes it from its manifest.
                PackageName = (stream == null ? null : (string)XDocument.Load(stream).Root.Attribute("package")) ?? apk.GetName().Name.ToLowerInvariant();
            }
            lock (Intents)
            {
                Intents.Clear();
            }
            lock (Uris)
            {
                Uris.Clear();
            }
            _crash = null;
            _loop = new MainLoop();
            try
            {
                Run(Launch);
            }
            catch
            {
                Quit();
                throw;
            }
        }

        // Closes the app as the system does (OnPause, OnStop with the Forms app's sleep, OnDestroy) and ends its main thread.
        public static void Stop()
        {
            if (_loop == null)
            {
                return;
            }
            try
            {
                Run(() => Activity?.Close());
            }
            finally
            {
                Quit();
            }
        }

        public static void Run(Action action) => Run<object>(() =>
        {
            action();
            return null;
        });

        public static T Run<T>(Func<T> func)
        {
            var loop = _loop ?? throw new InvalidOperationException("The phone is not running an app.");
            ThrowIfCrashed();
            if (loop.IsCurrent)
            {
                return func();
            }
            T result = default;
            ExceptionDispatchInfo error = null;
            var done = new ManualResetEventSlim();
            loop.Post(_ =>
            {
                try
                {
                    result = func();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
                finally
                {
                    done.Set();
                }
            }, null);
            if (!done.Wait(MainThreadTimeoutMs))
            {
                throw new TimeoutException($"The main thread did not answer within {MainThreadTimeoutMs} ms; the screen shows {Screen}.");
            }
            error?.Throw();
            ThrowIfCrashed();
            return result;
        }

        public static void WaitUntil(Func<bool> condition, int timeoutMs = 15000)
        {
            if (IsMainThread)
            {
                throw new InvalidOperationException("WaitUntil would block the main thread it waits for.");
            }
            var watch = Stopwatch.StartNew();
            while (!Run(condition))
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                {
                    throw new TimeoutException($"The condition was still false after {timeoutMs} ms; the screen shows {Screen}.");
                }
                Thread.Sleep(20);
            }
        }

        // The renderer the device created for an element shown on screen (null when none is registered for its type).
        public static object RendererFor(Xamarin.Forms.Element element) => (Activity as FormsAppCompatActivity)?.Keeper?.RendererFor(element);

        internal static void Post(Action action) => _loop?.Post(_ => action(), null);

        internal static void Print(string line) => Printer?.Invoke(line);

        internal static void ShowScreen(string screen)
        {
            if (screen != _screen)
            {
                _screen = screen;
                Print("screen: " + screen);
            }
        }

        internal static void StartActivity(Intent intent)
        {
            lock (Intents)
            {
                Intents.Add(intent);
            }
            Print("intent: " + intent);
        }

        internal static void OpenUri(System.Uri uri)
        {
            lock (Uris)
            {
                Uris.Add(uri);
            }
            Print("uri: " + uri);
        }

        internal static void Crash(Exception e)
        {
            Interlocked.CompareExchange(ref _crash, e, null);
            Print($"crash: {e.GetType().Name}: {e.Message}");
        }

        static void ThrowIfCrashed()
        {
            var crash = Interlocked.Exchange(ref _crash, null);
            if (crash != null)
            {
                throw new InvalidOperationException($"The app crashed on the main thread: {crash.GetType().Name}: {crash.Message}", crash);
            }
        }

        static void Launch()
        {
            var types = Apk.GetTypes();
            var applicationType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.IsDefined(typeof(ApplicationAttribute), false));
            var application = applicationType == null
                ? new Application()
                : (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            Application.Context = application;
            application.OnCreate();
            var activityType = types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && (t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher ?? false))
                ?? throw new InvalidOperationException($"{Apk.GetName().Name} has no [Activity(MainLauncher = true)].");
            Activity = (Activity)Activator.CreateInstance(activityType);
            Activity.Launch();
        }

        static void Quit()
        {
            _loop.Quit();
            _loop = null;
            Activity = null;
            Xamarin.Forms.Forms.Context = null;
            Xamarin.FormsMaps.IsInitialized = false;
            Xamarin.Forms.MessagingCenter.Clear();
            _screen = Nothing;
        }

        // The main thread: runs posted work one item at a time; it is the SynchronizationContext of the UI code, so awaits come back to it.
        sealed class MainLoop : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
            readonly Thread _thread;

            public MainLoop()
            {
                _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                _thread.Start();
            }

            public bool IsCurrent => Thread.CurrentThread == _thread;

            public override SynchronizationContext CreateCopy() => this;

            public override void Post(SendOrPostCallback d, object state)
            {
                try
                {
                    _queue.Add((d, state));
                }
                catch (InvalidOperationException)
                {
                    // The app was stopped: like a killed process, it runs nothing more.
                }
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsCurrent)
                {
                    d(state);
                }
                else
                {
                    Run(() => d(state));
                }
            }

            public void Quit()
            {
                _queue.CompleteAdding();
                if (!IsCurrent)
                {
                    _thread.Join(MainThreadTimeoutMs);
                }
            }

            void Loop()
            {
                SetSynchronizationContext(this);
                foreach (var (callback, state) in _queue.GetConsumingEnumerable())
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception e)
                    {
                        // An uncaught exception does not end the loop as it would end a real app's
                        // process. Only the first one is kept until the next Run rethrows it, and
                        // later callbacks still run.
                        Crash(e);
                    }
                }
            }
        }
    }
}
