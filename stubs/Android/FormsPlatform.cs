// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, FormsAppCompatActivity and the renderer
// base classes. In place of Android's views it runs the Forms pages itself: the main thread's queue,
// the page on top with its Appearing, the exported renderers, and alerts, which the phone answers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using ActivityListener = System.Diagnostics.ActivityListener;
using ActivitySource = System.Diagnostics.ActivitySource;
using ActivityContext = System.Diagnostics.ActivityContext;
using ActivitySamplingResult = System.Diagnostics.ActivitySamplingResult;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            MainThread.Attach();
            Device.PlatformServices = new AndroidPlatformServices();
            DependencyService.Register<SystemResourcesProvider>();
            // Finds the [assembly: ExportRenderer] and [assembly: Dependency] types of the loaded assemblies.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// This stub returns an empty dictionary, so the system style keys that the Android
            /// platform supplies, such as those behind Device.Styles, are not found.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != MainThread.Thread;
            /// <summary>
            /// This stub always reports Light, whatever the device theme; Android reports the
            /// system's own light or dark setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);
            public Ticker CreateTicker() => new MainThreadTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            /// <summary>
            /// Every NamedSize gives 14 here, while Android gives different sizes for Micro, Small,
            /// Medium and Large.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();
            /// <summary>
            /// The URI is only printed here; Android opens it in the browser or in another app.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] {uri}");
            public void QuitApplication() => (Context as Activity)?.Finish();
            /// <summary>
            /// This stub always returns a zero size, where Android measures the native view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => MainThread.Post(() =>
                {
                    if (callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        timer.Dispose();
                }), null, interval, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>The app's cache folder, where Forms keeps downloaded images.</summary>
        class AppStorage : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Path.GetTempPath(), "forms-cache", path);
            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTime(Full(path)));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        class MainThreadTicker : Ticker
        {
            Timer timer;
            protected override void EnableTimer() =>
                timer = new Timer(_ => MainThread.Post(() => SendSignals()), null, 0, 16);
            protected override void DisableTimer() => timer?.Dispose();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Android's main looper: actions posted from any thread run one at a time on the thread that
    /// attached, and awaits there resume on it.
    /// </summary>
    public static class MainThread
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static int httpInFlight;

        public static Thread Thread { get; private set; }

        static MainThread()
        {
            // Requests the app has sent and not yet had answered keep the phone from being idle.
            ActivitySource.AddActivityListener(new ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref System.Diagnostics.ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllData,
                ActivityStarted = _ => Interlocked.Increment(ref httpInFlight),
                ActivityStopped = _ => Interlocked.Decrement(ref httpInFlight)
            });
        }

        public static void Attach()
        {
            Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperContext());
        }

        public static void Post(Action action) => queue.Add(action);

        /// <summary>Runs one posted action, waiting up to the timeout for one.</summary>
        public static bool RunOne(int millisecondsTimeout)
        {
            if (!queue.TryTake(out var action, millisecondsTimeout))
                return false;
            action();
            return true;
        }

        /// <summary>
        /// Runs posted actions until nothing is queued, no request is open and the thread pool has
        /// been quiet for a while.
        /// </summary>
        public static void RunUntilIdle()
        {
            for (var quiet = 0; quiet < 4;)
            {
                var completed = ThreadPool.CompletedWorkItemCount;
                if (RunOne(25) || httpInFlight > 0 || ThreadPool.PendingWorkItemCount > 0 || completed != ThreadPool.CompletedWorkItemCount)
                    quiet = 0;
                else
                    quiet++;
            }
        }

        sealed class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    /// <summary>
    /// What the screen holds: the page on top, which gets Appearing and the renderers of its
    /// elements, and the alert waiting for an answer.
    /// </summary>
    public static class Screen
    {
        static readonly ConditionalWeakTable<Element, IVisualElementRenderer> renderers = new ConditionalWeakTable<Element, IVisualElementRenderer>();

        public const double Width = 360, Height = 640;

        public static Page TopPage { get; private set; }

        public static AlertArguments PendingAlert { get; private set; }

        internal static void Load(Application application)
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(application, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"[alert] {alert.Title}: {alert.Message}" + (alert.Accept == null ? "" : $" ({alert.Accept}/{alert.Cancel})"));
                // An alert with no accept button is answered false at once in this stub, while
                // Android keeps it on screen until the user taps its button; an alert with both
                // buttons waits in PendingAlert until Answer is called.
                if (alert.Accept == null)
                    alert.SetResult(false);
                else
                    PendingAlert = alert;
            });
            application.MainPage.IsPlatformEnabled = true;
            application.MainPage.Layout(new Rectangle(0, 0, Width, Height));
        }

        public static void Answer(bool accept)
        {
            var alert = PendingAlert;
            PendingAlert = null;
            alert?.SetResult(accept);
        }

        /// <summary>Brings the page on top up to date; true when it changed.</summary>
        public static bool Show()
        {
            var top = Top(Application.Current?.MainPage);
            if (top == TopPage)
                return false;
            TopPage?.SendDisappearing();
            TopPage = top;
            top.IsPlatformEnabled = true;
            top.Layout(new Rectangle(0, 0, Width, Height));
            top.SendAppearing();
            CreateRenderers(top);
            return true;
        }

        static Page Top(Page page) => page switch
        {
            MasterDetailPage root => Top(root.IsPresented ? root.Master : root.Detail),
            NavigationPage navigation => Top(navigation.CurrentPage),
            _ => page
        };

        static void CreateRenderers(Element element)
        {
            var rendererType = Registrar.Registered.GetHandlerType(element.GetType());
            if (rendererType != null && element is VisualElement visual && !renderers.TryGetValue(element, out _))
            {
                var renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType, true);
                renderers.Add(element, renderer);
                renderer.SetElement(visual);
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                CreateRenderers(child);
        }
    }

    public class FormsAppCompatActivity : Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        Application application;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Screen.Load(application);
        }

        protected override void OnStart() => application?.SendStart();

        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() == true)
                return;
            base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        void SetElement(VisualElement element);
    }

    public class ViewRenderer<TView, TNativeView> : IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        protected void SetNativeControl(TNativeView control) => Control = control;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TView)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            // The label's text is copied once, when the control is made; Android's LabelRenderer
            // also follows later text changes and applies the label's font, color and formatting.
            if (Control == null)
                SetNativeControl(new TextView(Forms.Context) { Text = e.NewElement.Text });
        }
    }
}
