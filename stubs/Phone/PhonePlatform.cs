// Part of the phone stand-in: the platform services that a phone's Xamarin.Forms platform would
// give the app. One main thread drains a queue that BeginInvokeOnMainThread feeds; animations
// finish at once; nothing is drawn.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace NorraRia.Phone
{
    public class MainQueue : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _actions = new BlockingCollection<Action>();
        private int _httpInFlight;

        public MainQueue()
        {
            ThreadId = Environment.CurrentManagedThreadId;
            DiagnosticListener.AllListeners.Subscribe(new HttpCounter(this));
        }

        public int ThreadId { get; }

        public void Enqueue(Action action) => _actions.Add(action);

        public override void Post(SendOrPostCallback callback, object state) => Enqueue(() => callback(state));

        public override void Send(SendOrPostCallback callback, object state)
        {
            if (Environment.CurrentManagedThreadId == ThreadId)
                callback(state);
            else
                Enqueue(() => callback(state));
        }

        /// <summary>
        /// Runs the queued actions until nothing has been queued, no HTTP call has been under way and
        /// no background work has been waiting, for the quiet time.
        /// </summary>
        public void Drain(TimeSpan quiet, Action afterEach) => Pump(quiet, true, afterEach);

        /// <summary>
        /// Runs the queued actions for the given time.
        /// </summary>
        public void RunFor(TimeSpan time, Action afterEach) => Pump(time, false, afterEach);

        private void Pump(TimeSpan time, bool untilQuiet, Action afterEach)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < time)
            {
                if (_actions.TryTake(out var action, 20))
                {
                    Run(action);
                    afterEach();
                    if (untilQuiet)
                        clock.Restart();
                }
                else if (untilQuiet && (Volatile.Read(ref _httpInFlight) > 0 || ThreadPool.PendingWorkItemCount > 0))
                {
                    clock.Restart();
                }
            }
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// Counts the HTTP requests under way, from the events that HttpClient reports.
        /// </summary>
        private class HttpCounter : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            private readonly MainQueue _queue;

            public HttpCounter(MainQueue queue) => _queue = queue;

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this, name => name == "System.Net.Http.HttpRequestOut" || name.StartsWith("System.Net.Http.HttpRequestOut."));
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref _queue._httpInFlight);
                else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                    Interlocked.Decrement(ref _queue._httpInFlight);
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }

    public class PhonePlatformServices : IPlatformServices
    {
        private readonly MainQueue _queue;

        public PhonePlatformServices(MainQueue queue) => _queue = queue;

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != _queue.ThreadId;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// The theme is fixed at light instead of following the system setting, so the app never
        /// sees dark mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _queue.Enqueue(action);

        public Ticker CreateTicker() => new PhoneTicker(_queue);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Medium => 16,
            NamedSize.Large => 20,
            NamedSize.Title => 24,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            await new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Isolated storage is not offered here and every call throws NotSupportedException,
        /// whereas a device platform returns a store.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// The URI is only printed. No browser or other app is launched as it would be on a device.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[launcher] {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _queue.Enqueue(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Every view measures 100 by 20, whatever its content and constraints, where a real
        /// renderer measures its native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 20));
    }

    /// <summary>
    /// Animations finish at once: each tick sends the end of every running animation.
    /// </summary>
    public class PhoneTicker : Ticker
    {
        private readonly MainQueue _queue;
        private bool _enabled;

        public PhoneTicker(MainQueue queue) => _queue = queue;

        protected override void EnableTimer()
        {
            _enabled = true;
            _queue.Enqueue(Tick);
        }

        protected override void DisableTimer() => _enabled = false;

        private void Tick()
        {
            if (!_enabled)
                return;
            SendFinish();
            if (_enabled)
                _queue.Enqueue(Tick);
        }
    }

    public class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    public class PhoneSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// The dictionary is empty, so the device styles that a real platform supplies are not
        /// there.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
