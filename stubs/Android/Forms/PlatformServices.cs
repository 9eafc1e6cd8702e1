// Stand-in for Xamarin.Forms.Platform.Android's platform services: the UI thread, timers, ticker, named sizes,
// theme, device info and system styles that Xamarin.Forms asks the platform for.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content.Res;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Answers Xamarin.Forms' platform queries by sending main-thread work, timers and animation
    /// ticks through the single UiThread queue, and reads screen metrics, night mode and system
    /// label styles from Android resources.
    /// </summary>
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !UiThread.Instance.IsCurrent;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme =>
            (Resources.System.Configuration.UiMode & UiMode.NightMask) == UiMode.NightYes ? OSAppTheme.Dark : OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => UiThread.Instance.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => UiThread.Instance.Post(__ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        // Android's sizes in scaled pixels.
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
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Unlike the real Android platform services, which hand back the app's isolated store,
        /// this stub throws NotSupportedException.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The phone has no isolated storage.");

        // The stand-in phone has no browser to open.
        public void OpenUriAction(Uri uri)
        {
        }

        public void QuitApplication() => (Forms.Context as Activity)?.Finish();

        // Nothing is measured natively: there are no renderers.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    // Animation frames about 60 times a second, delivered on the UI thread.
    internal sealed class AndroidTicker : Ticker
    {
        Timer _timer;

        protected override void EnableTimer() =>
            _timer = new Timer(_ => UiThread.Instance.Post(__ => SendSignals(), null), null, 16, 16);

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    internal sealed class AndroidDeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        readonly global::Android.Content.Context _context;

        public AndroidDeviceInfo(global::Android.Content.Context context)
        {
            _context = context;
            CurrentOrientation = PixelScreenSize.Width > PixelScreenSize.Height ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize
        {
            get
            {
                var metrics = _context.Resources.DisplayMetrics;
                return new Size(metrics.WidthPixels, metrics.HeightPixels);
            }
        }

        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

        public override double ScalingFactor => _context.Resources.DisplayMetrics.Density;
    }

    // Android's device styles (Device.Styles.*), sized with the named sizes above.
    internal sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            foreach (var (key, size) in new[]
            {
                (Device.Styles.TitleStyleKey, NamedSize.Large), (Device.Styles.SubtitleStyleKey, NamedSize.Medium),
                (Device.Styles.BodyStyleKey, NamedSize.Default), (Device.Styles.CaptionStyleKey, NamedSize.Small),
                (Device.Styles.ListItemTextStyleKey, NamedSize.Default), (Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small)
            })
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
                dictionary[key] = style;
            }
            return dictionary;
        }
    }
}
