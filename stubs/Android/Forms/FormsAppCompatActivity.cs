// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: starts the Xamarin.Forms application, sends it
// start/sleep/resume, keeps the modal stack, tells pages when they appear and disappear, and handles Back.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Drives the real Xamarin.Forms application without renderers. Pages are marked
    /// platform-enabled and told they appear or disappear by comparing the chain of shown pages
    /// before and after each change, rather than when views are attached. Start is sent once after
    /// each OnCreate, sleep on each stop and resume on each restart.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        readonly List<Page> _modals = new List<Page>();
        readonly List<Page> _visible = new List<Page>();
        Application _application;
        bool _started;

        protected FormsAppCompatActivity()
        {
        }

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Application.ClearCurrent();
            _started = false;
        }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            application.NavigationProxy.Inner = new ModalNavigation(this);
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    _modals.Clear();
                    UpdateVisiblePages();
                }
            };
            UpdateVisiblePages();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_started)
            {
                _started = true;
                _application?.SendStart();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            _application?.SendSleep();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            _application?.SendResume();
        }

        public override void OnBackPressed()
        {
            if (!SendBackButtonPressed())
            {
                base.OnBackPressed();
            }
        }

        // As the Android platform does: the top page first, then the top modal page is popped.
        bool SendBackButtonPressed()
        {
            var top = _modals.LastOrDefault() ?? _application?.MainPage;
            if (top == null)
            {
                return false;
            }
            if (top.SendBackButtonPressed())
            {
                return true;
            }
            if (_modals.Count > 0)
            {
                _application.NavigationProxy.PopModalAsync();
                return true;
            }
            return false;
        }

        // The pages on screen: the top page and, through navigation, tabbed and flyout pages, the page it shows. The
        // pages shown are taken after the Disappearing handlers have run, as one of them may navigate.
        void UpdateVisiblePages()
        {
            foreach (var page in _visible.Except(Chain()).Reverse().ToList())
            {
                _visible.Remove(page);
                page.PropertyChanged -= OnVisiblePageChanged;
                page.SendDisappearing();
            }
            var chain = Chain();
            var shown = chain.Except(_visible).ToList();
            _visible.Clear();
            _visible.AddRange(chain);
            foreach (var page in shown)
            {
                page.PropertyChanged += OnVisiblePageChanged;
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
        }

        List<Page> Chain()
        {
            var chain = new List<Page>();
            for (var page = _modals.LastOrDefault() ?? _application?.MainPage; page != null;
                page = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage)
            {
                chain.Add(page);
            }
            return chain;
        }

        void OnVisiblePageChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage" || e.PropertyName == nameof(FlyoutPage.Detail))
            {
                UpdateVisiblePages();
            }
        }

        // The application's modal navigation, which Xamarin.Forms hands to the platform.
        sealed class ModalNavigation : INavigation
        {
            readonly FormsAppCompatActivity _activity;

            public ModalNavigation(FormsAppCompatActivity activity)
            {
                _activity = activity;
            }

            public IReadOnlyList<Page> ModalStack => _activity._modals.ToList();

            public IReadOnlyList<Page> NavigationStack => new List<Page>();

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            /// <summary>
            /// The animated flag is ignored: the page is stacked and has been sent Appearing before
            /// a completed task is returned, unlike the Android platform, which animates when
            /// asked.
            /// </summary>
            public Task PushModalAsync(Page page, bool animated)
            {
                _activity._modals.Add(page);
                _activity.UpdateVisiblePages();
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                var page = _activity._modals.LastOrDefault() ?? throw new InvalidOperationException("There is no modal page to pop.");
                _activity._modals.Remove(page);
                _activity.UpdateVisiblePages();
                return Task.FromResult(page);
            }

            public void InsertPageBefore(Page page, Page before) => throw NotSupported();

            public Task<Page> PopAsync() => throw NotSupported();

            public Task<Page> PopAsync(bool animated) => throw NotSupported();

            public Task PopToRootAsync() => throw NotSupported();

            public Task PopToRootAsync(bool animated) => throw NotSupported();

            public Task PushAsync(Page page) => throw NotSupported();

            public Task PushAsync(Page page, bool animated) => throw NotSupported();

            public void RemovePage(Page page) => throw NotSupported();

            static Exception NotSupported() => new InvalidOperationException("Not supported globally on Android, please use a NavigationPage.");
        }
    }
}
