// Stand-in for FreshMvvm's FreshPageModelResolver and PageExtensions: finds a page model's page by name and binds them.
using System;
using Xamarin.Forms;

namespace FreshMvvm
{
    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>() where T : FreshBasePageModel
        {
            return ResolvePageModel(typeof(T), null);
        }

        /// <summary>
        /// The page of X.ViewModels.Y.ZViewModel (or ...PageModels...ZPageModel) is X.Pages.Y.ZPage in
        /// the same assembly. The model gets its core methods (which work through the page), then Init(data), then becomes
        /// the page's binding context.
        /// </summary>
        internal static Page ResolvePageModel(Type pageModelType, object initData)
        {
            string pageName = pageModelType.FullName.Replace("PageModel", "Page").Replace("ViewModel", "Page");
            Type pageType = pageModelType.Assembly.GetType(pageName)
                ?? throw new InvalidOperationException($"No page {pageName} for {pageModelType.FullName}");

            var page = (Page)Activator.CreateInstance(pageType);
            var pageModel = (FreshBasePageModel)Activator.CreateInstance(pageModelType);

            pageModel.CoreMethods = new PageModelCoreMethods(page, pageModel);
            PageExtensions.SetModel(page, pageModel);
            pageModel.Init(initData);
            page.BindingContext = pageModel;
            pageModel.WireEvents(page);
            return page;
        }
    }

    public static class PageExtensions
    {
        private static readonly BindableProperty ModelProperty =
            BindableProperty.CreateAttached("FreshPageModel", typeof(FreshBasePageModel), typeof(PageExtensions), null);

        public static FreshBasePageModel GetModel(this Page page)
        {
            return (FreshBasePageModel)page.GetValue(ModelProperty);
        }

        internal static void SetModel(Page page, FreshBasePageModel pageModel)
        {
            page.SetValue(ModelProperty, pageModel);
        }
    }
}
