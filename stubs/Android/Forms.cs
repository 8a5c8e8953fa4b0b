// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android and
// Xamarin.Forms.Maps.Android): Forms.Init gives Forms its platform on the main Looper, the
// activity shows the application's pages and alerts, and the image handlers load bitmaps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Log = Android.Util.Log;

namespace Xamarin
{
    public static class FormsMaps
    {
        /// <summary>
        /// The map renderer is not rebuilt, so there is nothing to set up.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// The platform services run on Looper.MainLooper, so Instrumentation must have prepared
        /// the main looper before this is called.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices(Looper.MainLooper);
            Device.Info = new AndroidDeviceInfo(activity.Resources.DisplayMetrics);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Shows the application's MainPage as Android's renderers do (Appearing to the page and the
    /// pages it shows), takes Back, and prints each alert, leaving it open until it is answered.
    /// </summary>
    public class FormsApplicationActivity : Activity
    {
        readonly List<AlertArguments> _openAlerts = new List<AlertArguments>();
        Application _application;

        public IReadOnlyList<AlertArguments> OpenAlerts => _openAlerts;

        public void LoadApplication(Application application)
        {
            _application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => ShowAlert(alert));
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(application.MainPage);
            };
            Show(application.MainPage);
        }

        public override void OnBackPressed()
        {
            if (_application?.MainPage?.SendBackButtonPressed() == true)
                return;
            base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            base.OnDestroy();
        }

        void ShowAlert(AlertArguments alert)
        {
            _openAlerts.Add(alert);
            alert.Result.Task.ContinueWith(_ => _openAlerts.Remove(alert), TaskContinuationOptions.ExecuteSynchronously);
            Log.Info("Alert", $"{alert.Title}: {alert.Message} [{alert.Accept}] [{alert.Cancel}]");
        }

        static void Show(Page page)
        {
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            Log.Info("Platform", $"{page.GetType().Name} shown");
            page.SendAppearing();
            switch (page)
            {
                case FlyoutPage flyoutPage:
                    Show(flyoutPage.Flyout);
                    Show(flyoutPage.Detail);
                    break;
                case NavigationPage navigationPage:
                    Show(navigationPage.CurrentPage);
                    break;
                case TabbedPage tabbedPage:
                    foreach (var child in tabbedPage.Children)
                        child.IsPlatformEnabled = true;
                    Show(tabbedPage.CurrentPage);
                    break;
            }
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color((byte)(255 * self.R), (byte)(255 * self.G), (byte)(255 * self.B), (byte)(255 * self.A));
    }

    public interface IImageSourceHandler
    {
        Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default);
    }

    /// <summary>
    /// Loads a drawable by file name from the app's Resources/drawable; null when there is none.
    /// </summary>
    public sealed class FileImageSourceHandler : IImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            var path = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "drawable", ((FileImageSource)imagesource).File);
            if (!File.Exists(path))
                return Task.FromResult<Bitmap>(null);
            using (var stream = File.OpenRead(path))
                return Task.FromResult(Bitmap.Decode(stream));
        }
    }

    public sealed class StreamImagesourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            var stream = await ((StreamImageSource)imagesource).Stream(cancelationToken).ConfigureAwait(false);
            return stream == null ? null : Bitmap.Decode(stream);
        }
    }

    public sealed class ImageLoaderSourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            using (var stream = await Device.PlatformServices.GetStreamAsync(((UriImageSource)imagesource).Uri, cancelationToken).ConfigureAwait(false))
                return Bitmap.Decode(stream);
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient s_client = new HttpClient();
        readonly Looper _looper;

        public AndroidPlatformServices(Looper looper)
        {
            _looper = looper;
        }

        public bool IsInvokeRequired => !_looper.IsCurrentThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub, unlike Android, which reports Dark when the device is in
        /// night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _looper.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                    _looper.PostDelayed(Tick, interval);
            }
            _looper.PostDelayed(Tick, interval);
        }

        public Ticker CreateTicker() => new LooperTicker(_looper);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 96;
                case NamedSize.Body:
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default in this stub.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => s_client.GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws in this stub, unlike Android, which gives the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Android would start the activity that handles the URI; here it is printed.
        /// </summary>
        public void OpenUriAction(Uri uri) => Log.Info("ActivityManager", $"open {uri}");

        public void QuitApplication()
        {
        }

        /// <summary>
        /// Every view measures as zero in this stub, unlike Android, which measures the native
        /// view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    class LooperTicker : Ticker
    {
        readonly Looper _looper;
        Timer _timer;

        public LooperTicker(Looper looper)
        {
            _looper = looper;
        }

        protected override void EnableTimer() => _timer = new Timer(_ => _looper.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        readonly DisplayMetrics _metrics;

        public AndroidDeviceInfo(DisplayMetrics metrics)
        {
            _metrics = metrics;
        }

        public override Size PixelScreenSize => new Size(_metrics.WidthPixels, _metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(_metrics.WidthPixels / _metrics.Density, _metrics.HeightPixels / _metrics.Density);

        public override double ScalingFactor => _metrics.Density;
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
