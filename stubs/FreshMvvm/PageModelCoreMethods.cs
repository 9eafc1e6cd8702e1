// Stand-in for FreshMvvm's IPageModelCoreMethods: a page model's navigation and dialogs, done through its own page.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IPageModelCoreMethods
    {
        Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);
        Task DisplayAlert(string title, string message, string cancel);
        Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel;
        Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel;
        Task PopPageModel(bool modal = false, bool animate = true);
        Task PopPageModel(object data, bool modal = false, bool animate = true);
        Task PopToRoot(bool animate);
        Task PushNewNavigationServiceModal(IFreshNavigationService newNavigationService, FreshBasePageModel[] basePageModels, bool animate = true);
        Task PopModalNavigationService(bool animate = true);
        void RemoveFromNavigation();
    }

    internal class PageModelCoreMethods : IPageModelCoreMethods
    {
        private readonly Page _page;
        private readonly FreshBasePageModel _pageModel;

        public PageModelCoreMethods(Page page, FreshBasePageModel pageModel)
        {
            _page = page;
            _pageModel = pageModel;
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return _page.DisplayActionSheet(title, cancel, destruction, buttons);
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return _page.DisplayAlert(title, message, cancel);
        }

        public Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel
        {
            return PushPageModel<T>(null, false, animate);
        }

        public async Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            // The new page comes from the stub's resolver and is pushed on this page's own
            // Navigation. FreshMvvm itself resolves the model from its IoC container and pushes
            // through the navigation service registered under the model's navigation service name.
            Page page = FreshPageModelResolver.ResolvePageModel(typeof(T), data);
            page.GetModel().PreviousPageModel = _pageModel;
            if (modal)
                await _page.Navigation.PushModalAsync(page, animate);
            else
                await _page.Navigation.PushAsync(page, animate);
        }

        public async Task PopPageModel(bool modal = false, bool animate = true)
        {
            if (modal)
                FreshNavigationContainer.NotifyPopped(new[] { await _page.Navigation.PopModalAsync(animate) });
            else
                await _page.Navigation.PopAsync(animate);
        }

        /// <summary>The page is popped first, then the model that pushed it gets the data.</summary>
        public async Task PopPageModel(object data, bool modal = false, bool animate = true)
        {
            await PopPageModel(modal, animate);
            _pageModel.PreviousPageModel?.ReverseInit(data);
        }

        public Task PopToRoot(bool animate)
        {
            return _page.Navigation.PopToRootAsync(animate);
        }

        public Task PushNewNavigationServiceModal(IFreshNavigationService newNavigationService, FreshBasePageModel[] basePageModels, bool animate = true)
        {
            foreach (var pageModel in basePageModels)
                pageModel.PreviousPageModel = _pageModel;
            return _page.Navigation.PushModalAsync((Page)newNavigationService, animate);
        }

        public async Task PopModalNavigationService(bool animate = true)
        {
            FreshNavigationContainer.NotifyPopped(new[] { await _page.Navigation.PopModalAsync(animate) });
        }

        public void RemoveFromNavigation()
        {
            _page.Navigation.RemovePage(_page);
            _pageModel.RaisePageWasPopped();
        }
    }
}
