// Stands in for the phone (the Android/iOS platform and renderer that run a Xamarin.Forms app):
// runs the app on one UI thread with stand-in platform services, shows its screens as text and
// takes taps, typing, picks, scans, the back button, pull-to-refresh and the passing of time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    /// <summary>An open alert or action sheet.</summary>
    sealed class AlertState
    {
        public AlertArguments Alert;
        public ActionSheetArguments Sheet;

        public void Show(Screen s)
        {
            if (Alert != null)
            {
                if (!string.IsNullOrEmpty(Alert.Title))
                {
                    s.Add(Alert.Title, null, Alert.Title);
                }
                if (!string.IsNullOrEmpty(Alert.Message))
                {
                    s.Add(Alert.Message, null, Alert.Message);
                }
                Button(s, Alert.Cancel, () => Alert.SetResult(false));
                Button(s, Alert.Accept, () => Alert.SetResult(true));
            }
            else
            {
                if (!string.IsNullOrEmpty(Sheet.Title))
                {
                    s.Add(Sheet.Title, null, Sheet.Title);
                }
                foreach (var b in Sheet.Buttons ?? Enumerable.Empty<string>())
                {
                    var text = b;
                    Button(s, text, () => Sheet.SetResult(text));
                }
                Button(s, Sheet.Destruction, () => Sheet.SetResult(Sheet.Destruction));
                Button(s, Sheet.Cancel, () => Sheet.SetResult(Sheet.Cancel));
            }
        }

        static void Button(Screen s, string text, Action press)
        {
            if (text != null)
            {
                s.Add($"<{text}>", null, text).Select = press;
            }
        }

        public void Cancel()
        {
            if (Alert != null)
            {
                Alert.SetResult(false);
            }
            else
            {
                Sheet.SetResult(Sheet.Cancel);
            }
        }
    }

    /// <summary>The phone: start an app on it, read its screen, and use it.</summary>
    public sealed class Phone : IDisposable
    {
        static Phone s_current;
        readonly UiThread _ui;
        readonly PlatformServices _platform;
        readonly List<AlertState> _alerts = new List<AlertState>();
        readonly ConcurrentQueue<string> _toasts = new ConcurrentQueue<string>();
        readonly List<Page> _shown = new List<Page>();
        readonly object _subscriber = new object();
        Action _unhookToasts;
        bool _disposed;

        /// <summary>How long the phone waits for the app to settle before it shows the screen anyway.</summary>
        static readonly TimeSpan IdleCap = TimeSpan.FromSeconds(20);

        /// <summary>How long nothing must happen (no UI work, no HTTP, no timer due) to call the app idle.</summary>
        static readonly TimeSpan SettleWindow = TimeSpan.FromMilliseconds(300);

        Phone(UiThread ui, PlatformServices platform)
        {
            _ui = ui;
            _platform = platform;
        }

        /// <summary>The running app.</summary>
        public Application App { get; private set; }

        /// <summary>The page on the screen under any popup: the current page of its innermost container.</summary>
        public Page CurrentPage => _ui.Invoke(() => PhoneHost.Screen.Chain(PhoneHost.Screen.BasePage(App.MainPage, out _)).Last());

        internal AlertState Alert
        {
            get
            {
                lock (_alerts)
                {
                    return _alerts.FirstOrDefault();
                }
            }
        }

        /// <summary>The phone's folder (PHONE_HOME, default .phone), created; LocalApplicationData points at it.</summary>
        public static string PrepareHome()
        {
            var home = Environment.GetEnvironmentVariable("PHONE_HOME");
            if (string.IsNullOrEmpty(home))
            {
                home = ".phone";
            }
            home = Path.GetFullPath(home);
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("PHONE_HOME", home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            return home;
        }

        /// <summary>Starts the platform, creates the app on the UI thread and waits until it is idle.</summary>
        public static Phone Start(Func<Application> createApp)
        {
            s_current?.Dispose();
            PrepareHome();
            var ui = new UiThread();
            var phone = new Phone(ui, PlatformServices.Start(ui));
            s_current = phone;
            ui.Drained += phone.OnDrained;
            try
            {
                ui.Invoke(() =>
                {
                    MessagingCenter.Subscribe<Page, AlertArguments>(phone._subscriber, Page.AlertSignalName, (page, args) => phone.Open(new AlertState { Alert = args }));
                    MessagingCenter.Subscribe<Page, ActionSheetArguments>(phone._subscriber, Page.ActionSheetSignalName, (page, args) => phone.Open(new AlertState { Sheet = args }));
                    phone._unhookToasts = StandIns.HookToasts(text => phone._toasts.Enqueue(text));
                    phone.App = createApp();
                    Application.Current = phone.App;
                    typeof(Application).GetMethod("SendStart", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(phone.App, null);
                });
            }
            catch
            {
                phone.Dispose();
                throw;
            }
            ui.Post(_ => { }, null);
            phone.WaitIdle();
            return phone;
        }

        void Open(AlertState alert)
        {
            lock (_alerts)
            {
                _alerts.Add(alert);
            }
            var task = alert.Alert != null ? (System.Threading.Tasks.Task)alert.Alert.Result.Task : alert.Sheet.Result.Task;
            task.ContinueWith(_ =>
            {
                lock (_alerts)
                {
                    _alerts.Remove(alert);
                }
            }, System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously);
        }

        static readonly PropertyInfo s_isPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        /// <summary>The pages on the screen now: the page under the popups with the current page of each container, then the popups.</summary>
        List<Page> VisiblePages()
        {
            var main = App?.MainPage;
            if (main == null)
            {
                return new List<Page>();
            }
            var pages = PhoneHost.Screen.Chain(PhoneHost.Screen.BasePage(main, out var popups));
            pages.AddRange(popups);
            return pages;
        }

        /// <summary>After UI work: the pages now on the screen get the platform and Appearing, those gone Disappearing.</summary>
        void OnDrained()
        {
            if (_disposed)
            {
                return;
            }
            var pages = VisiblePages();
            foreach (var gone in _shown.Where(p => !pages.Contains(p)).ToList())
            {
                gone.SendDisappearing();
            }
            foreach (var p in pages)
            {
                if (!p.IsPlatformEnabled)
                {
                    s_isPlatformEnabled?.SetValue(p, true);
                }
                p.SendAppearing();
            }
            _shown.Clear();
            _shown.AddRange(pages);
        }

        /// <summary>Waits until the UI queue is empty, no HTTP request is in flight and no timer is about due; false when capped.</summary>
        public bool WaitIdle()
        {
            var start = DateTime.UtcNow;
            var quietSince = start;
            long last = -1;
            while (DateTime.UtcNow - start < IdleCap)
            {
                var now = DateTime.UtcNow;
                var signature = Interlocked.Read(ref _ui.Posts) + Interlocked.Read(ref HttpTracker.Instance.Events);
                var busy = _ui.Pending > 0
                    || HttpTracker.Instance.InFlight > 0
                    || _platform.TimerDueWithin(SettleWindow + SettleWindow)
                    || _platform.AnimationsRunningSince(TimeSpan.FromSeconds(3))
                    || ThreadPool.PendingWorkItemCount > 0;
                if (busy || signature != last)
                {
                    last = signature;
                    quietSince = now;
                }
                else if (now - quietSince >= SettleWindow)
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }

        string Run(Func<Screen, string> command)
        {
            string note = null;
            try
            {
                note = _ui.Invoke(() => command(PhoneHost.Screen.Read(this)));
            }
            catch (Exception e)
            {
                note = $"[error] {e.GetType().Name}: {e.Message}";
            }
            var idle = WaitIdle();
            return (note != null ? note + "\n" : "") + (idle ? "" : $"[not idle after {IdleCap.TotalSeconds:0} s]\n") + Screen();
        }

        /// <summary>The screen as text: the page, popup, alert, then toasts raised since the last call, the loading indicator and errors.</summary>
        public string Screen()
        {
            var posts = Interlocked.Read(ref _ui.Posts);
            var text = new StringBuilder(_ui.Invoke(() => PhoneHost.Screen.Read(this).Text()));
            // Reading makes the list items a renderer would have made; when they post UI work (a
            // card picking its layout), let it run and read again.
            for (var i = 0; i < 2 && Interlocked.Read(ref _ui.Posts) > posts + 1 && WaitIdle(); i++)
            {
                posts = Interlocked.Read(ref _ui.Posts);
                text = new StringBuilder(_ui.Invoke(() => PhoneHost.Screen.Read(this).Text()));
            }
            while (_toasts.TryDequeue(out var toast))
            {
                text.Append("[toast] ").Append(toast).Append('\n');
            }
            var loading = _ui.Invoke(StandIns.LoadingTitle);
            if (loading != null)
            {
                text.Append("[loading] ").Append(loading).Append('\n');
            }
            while (_ui.Errors.TryDequeue(out var error))
            {
                text.Append("[error] ").Append(error.GetType().Name).Append(": ").Append(error.Message).Append('\n');
                Console.Error.WriteLine(error);
            }
            return text.ToString();
        }

        /// <summary>Taps the first visible element whose text, AutomationId or image name is TEXT.</summary>
        public string Tap(string text) => Run(s => Tapper.Tap(s, text));

        /// <summary>Types TEXT into the entry named FIELD (AutomationId, placeholder or #N) and raises Completed.</summary>
        public string Type(string field, string text) => Run(s => Tapper.Type(s, field + " " + text));

        internal string TypeLine(string rest) => Run(s => Tapper.Type(s, rest));

        /// <summary>Selects item N of the visible list (or option N of the picker).</summary>
        public string Pick(int n) => Run(s => Tapper.Pick(s, n));

        /// <summary>Scrolls the visible lists to their end (lists that load more on the way do so).</summary>
        public string Scroll() => Run(Tapper.Scroll);

        /// <summary>The camera scanner reads CODE.</summary>
        public string Scan(string code) => Run(s => StandIns.Scan(s, code) ? null : "[scan] no scanner on the screen");

        /// <summary>The phone's back button: closes the alert, else the top popup, else the top modal page or navigation page.</summary>
        public string Back() => Run(s =>
        {
            var alert = Alert;
            if (alert != null)
            {
                alert.Cancel();
                return null;
            }
            var main = App?.MainPage;
            if (main == null)
            {
                return "[back] no page";
            }
            var modals = main.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                var top = modals[modals.Count - 1];
                if (StandIns.IsPopup(top))
                {
                    StandIns.PopupBack(top);
                }
                else if (!top.SendBackButtonPressed())
                {
                    _ = main.Navigation.PopModalAsync();
                }
                return null;
            }
            return main.SendBackButtonPressed() ? null : "[back] the app would close";
        });

        /// <summary>Pulls the shown page down: the first visible RefreshView starts refreshing, as its renderer does.</summary>
        public string Pull() => Run(s =>
        {
            foreach (var line in s.Lines.Where(l => l.Layer == s.TopLayer))
            {
                for (var e = line.Element; e != null; e = e.Parent)
                {
                    if (e is RefreshView refresh && refresh.IsEnabled)
                    {
                        ((IElementController)refresh).SetValueFromRenderer(RefreshView.IsRefreshingProperty, true);
                        return null;
                    }
                }
            }
            return "[pull] nothing to refresh";
        });

        /// <summary>The user leaves the app for the phone's home screen and comes back: the app sleeps, then resumes.</summary>
        public string Away() => Run(s =>
        {
            App.SendSleep();
            App.SendResume();
            return null;
        });

        /// <summary>Taps outside the top popup.</summary>
        public string TapOutside() => Run(s =>
        {
            var top = App?.MainPage?.Navigation.ModalStack.LastOrDefault();
            if (top == null || !StandIns.IsPopup(top))
            {
                return "[outside] no popup";
            }
            StandIns.PopupBackground(top);
            return null;
        });

        /// <summary>Lets S seconds pass on the clock (timers and delays fire), then waits until idle.</summary>
        public string Wait(double seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            return Run(s => null);
        }

        /// <summary>Ends the UI thread and the app's timers.</summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            _platform.Stop();
            try
            {
                _ui.Invoke(() =>
                {
                    _unhookToasts?.Invoke();
                    MessagingCenter.Unsubscribe<Page, AlertArguments>(_subscriber, Page.AlertSignalName);
                    MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(_subscriber, Page.ActionSheetSignalName);
                    Application.Current = null;
                });
            }
            finally
            {
                _ui.Dispose();
                if (s_current == this)
                {
                    s_current = null;
                }
            }
        }
    }
}
