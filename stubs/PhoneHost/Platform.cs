// Stands in for the phone's platform layer (the Xamarin.Forms Android/iOS platform services):
// one UI thread, timers, device info, named sizes and resource loading, with no renderer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    /// <summary>The phone's single UI thread: a queue of work run in order, also the thread's SynchronizationContext.</summary>
    public sealed class UiThread : SynchronizationContext, IDisposable
    {
        readonly BlockingCollection<(SendOrPostCallback, object, bool)> _queue = new BlockingCollection<(SendOrPostCallback, object, bool)>();
        readonly Thread _thread;
        int _pending;
        int _quiet;

        /// <summary>Exceptions thrown by UI work (the app would crash on a phone); shown on the next screen.</summary>
        public readonly ConcurrentQueue<Exception> Errors = new ConcurrentQueue<Exception>();

        /// <summary>Raised on the UI thread after each work item that left the queue empty.</summary>
        public event Action Drained;

        public UiThread()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "PhoneHost UI" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        /// <summary>Work queued or running (not counting animation ticks).</summary>
        public int Pending => Volatile.Read(ref _pending) - Volatile.Read(ref _quiet);

        /// <summary>Counts every post; the idle wait sees activity by its change.</summary>
        public long Posts;

        public override void Post(SendOrPostCallback d, object state) => Post(d, state, false);

        /// <summary>Queues work; quiet work (animation ticks) does not keep the phone from being idle.</summary>
        public void Post(SendOrPostCallback d, object state, bool quiet)
        {
            Interlocked.Increment(ref _pending);
            if (quiet)
            {
                Interlocked.Increment(ref _quiet);
            }
            else
            {
                Interlocked.Increment(ref Posts);
            }
            try
            {
                _queue.Add((d, state, quiet));
            }
            catch (InvalidOperationException)
            {
                Done(quiet);
            }
        }

        int Done(bool quiet)
        {
            if (quiet)
            {
                Interlocked.Decrement(ref _quiet);
            }
            return Interlocked.Decrement(ref _pending);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs a function on the UI thread and waits for it (exceptions are rethrown here).</summary>
        public T Invoke<T>(Func<T> f)
        {
            if (IsCurrent)
            {
                return f();
            }
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        result = f();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                done.Wait();
            }
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        public void Invoke(Action a) => Invoke<object>(() => { a(); return null; });

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (d, state, quiet) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    Errors.Enqueue(e);
                }
                if (Done(quiet) == 0)
                {
                    try
                    {
                        Drained?.Invoke();
                    }
                    catch (Exception e)
                    {
                        Errors.Enqueue(e);
                    }
                }
            }
        }

        public void Dispose()
        {
            _queue.CompleteAdding();
            if (!IsCurrent)
            {
                _thread.Join(5000);
            }
        }
    }

    /// <summary>Counts HttpClient requests in flight, process-wide, from the HttpClient diagnostic events.</summary>
    public sealed class HttpTracker : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static HttpTracker s_instance;
        int _inFlight;

        /// <summary>Counts starts and stops; the idle wait sees activity by its change.</summary>
        public long Events;

        public static HttpTracker Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new HttpTracker();
                    DiagnosticListener.AllListeners.Subscribe(s_instance);
                }
                return s_instance;
            }
        }

        public int InFlight => Volatile.Read(ref _inFlight);

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, (name, a, b) => true);
            }
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref _inFlight);
                Interlocked.Increment(ref Events);
            }
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Decrement(ref _inFlight);
                Interlocked.Increment(ref Events);
            }
        }

        void IObserver<DiagnosticListener>.OnCompleted() { }
        void IObserver<DiagnosticListener>.OnError(Exception error) { }
        void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
        void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }
    }

    /// <summary>A Device.StartTimer timer, running on the real clock; its callback runs on the UI thread.</summary>
    sealed class PhoneTimer
    {
        public DateTime Due;
        public int Fired;
        public Timer Timer;
    }

    /// <summary>The animation ticker: signals the UI thread every 16 ms while animations run.</summary>
    sealed class PhoneTicker : Ticker
    {
        Timer _timer;
        int _signalQueued;
        public DateTime RunningSince = DateTime.MaxValue;

        protected override void EnableTimer()
        {
            RunningSince = DateTime.UtcNow;
            var ui = PlatformServices.Current?.Ui;
            _timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref _signalQueued, 1) == 0)
                {
                    ui?.Post(__ =>
                    {
                        Volatile.Write(ref _signalQueued, 0);
                        SendSignals();
                    }, null, true);
                }
            }, null, 16, 16);
        }

        public void Halt() => DisableTimer();

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
            RunningSince = DateTime.MaxValue;
        }
    }

    sealed class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed sizes for one 1080x1920 screen at scale 3, unlike Xamarin.Forms on Android, which
        /// reads them from the device's display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Always an empty dictionary in this stub, whereas the Android platform fills it with its
        /// system styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Xamarin.Forms' platform services for the phone; it serves the phone that runs now.</summary>
    public sealed class PlatformServices : IPlatformServices
    {
        static readonly object s_lock = new object();
        static bool s_setUp;
        readonly List<PhoneTimer> _timers = new List<PhoneTimer>();

        /// <summary>The platform of the phone that runs now.</summary>
        public static PlatformServices Current { get; private set; }

        public UiThread Ui { get; }

        internal PhoneTicker Ticker;

        PlatformServices(UiThread ui)
        {
            Ui = ui;
        }

        /// <summary>Sets up Xamarin.Forms for a new phone on the given UI thread (once per process for the global parts).</summary>
        public static PlatformServices Start(UiThread ui)
        {
            lock (s_lock)
            {
                var services = new PlatformServices(ui);
                Current = services;
                Device.PlatformServices = services;
                if (!s_setUp)
                {
                    s_setUp = true;
                    _ = HttpTracker.Instance;
                    Device.Info = new PhoneDeviceInfo();
                    Device.SetIdiom(TargetIdiom.Phone);
                    DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                }
                return services;
            }
        }

        /// <summary>Stops this phone's timers.</summary>
        public void Stop()
        {
            lock (_timers)
            {
                foreach (var t in _timers)
                {
                    t.Timer.Dispose();
                }
                _timers.Clear();
            }
            Ticker?.Halt();
        }

        /// <summary>True when a timer (not yet repeating) is due within the window.</summary>
        public bool TimerDueWithin(TimeSpan window)
        {
            var limit = DateTime.UtcNow + window;
            lock (_timers)
            {
                return _timers.Any(t => t.Fired == 0 && t.Due <= limit);
            }
        }

        public bool AnimationsRunningSince(TimeSpan window) =>
            Ticker != null && Ticker.RunningSince != DateTime.MaxValue && DateTime.UtcNow - Ticker.RunningSince < window;

        public bool IsInvokeRequired => !Ui.IsCurrent;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here; the Android platform reports the device's current theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Ui.Post(_ => action(), null);

        public Ticker CreateTicker() => Ticker = new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// useOldSizes is ignored in this stub, while Android uses it to choose between its older
        /// and newer size tables.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            if (uri.IsFile)
            {
                return File.OpenRead(uri.LocalPath);
            }
            using (var client = new HttpClient())
            {
                var bytes = await client.GetByteArrayAsync(uri, cancellationToken).ConfigureAwait(false);
                return new MemoryStream(bytes);
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        /// <summary>
        /// Only logs the address; the Android platform hands it to another app to open.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.Out.WriteLine($"[browser] {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var timer = new PhoneTimer { Due = DateTime.UtcNow + interval };
            timer.Timer = new Timer(_ => Ui.Post(__ =>
            {
                bool again;
                try
                {
                    again = callback();
                }
                catch
                {
                    Forget(timer);
                    throw;
                }
                timer.Fired++;
                if (again)
                {
                    timer.Due = DateTime.UtcNow + interval;
                    timer.Timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    Forget(timer);
                }
            }, null));
            lock (_timers)
            {
                _timers.Add(timer);
            }
            timer.Timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        void Forget(PhoneTimer timer)
        {
            timer.Timer.Dispose();
            lock (_timers)
            {
                _timers.Remove(timer);
            }
        }

        /// <summary>
        /// Only logs; the Android platform closes the activity.
        /// </summary>
        public void QuitApplication() => Console.Out.WriteLine("[app] quit");

        /// <summary>
        /// Every view measures 20 high and as wide as the width constraint (100 when unbounded),
        /// rather than being measured by its native control as on Android.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(widthConstraint > 0 && !double.IsInfinity(widthConstraint) ? widthConstraint : 100, 20));
    }

    /// <summary>
    /// The app's isolated storage (Xamarin.Forms keeps its web image cache there): a folder in the
    /// phone's folder (PHONE_HOME, which Phone.PrepareHome has set). No renderer loads the images,
    /// so the screen shows them by address.
    /// </summary>
    sealed class AppStorage : IIsolatedStorageFile
    {
        static string PathOf(string path) => Path.Combine(Environment.GetEnvironmentVariable("PHONE_HOME"), "isolated", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(PathOf(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(PathOf(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(PathOf(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(PathOf(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(PathOf(path), mode, access, share));
    }
}
