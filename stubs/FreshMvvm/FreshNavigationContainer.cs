// Stand-in for FreshMvvm's FreshNavigationContainer and IFreshNavigationService: a named NavigationPage that tells page models when their page is popped.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IFreshNavigationService
    {
        string NavigationServiceName { get; }
    }

    public class FreshNavigationContainer : NavigationPage, IFreshNavigationService
    {
        public FreshNavigationContainer(Page page)
            : this(page, "MainNavigationContainer")
        {
        }

        public FreshNavigationContainer(Page page, string navigationPageName)
            : base(page)
        {
            NavigationServiceName = navigationPageName;
            Popped += (sender, e) => NotifyPopped(new[] { e.Page });
            PoppedToRoot += (sender, e) => NotifyPopped(((PoppedToRootEventArgs)e).PoppedPages);
        }

        public string NavigationServiceName { get; }

        /// <summary>Tells the models of every page in this container that their page is gone.</summary>
        internal void NotifyAllPopped()
        {
            NotifyPopped(new List<Page>(Navigation.NavigationStack));
        }

        internal static void NotifyPopped(IEnumerable<Page> pages)
        {
            foreach (var page in pages)
            {
                if (page == null)
                    continue;
                if (page is FreshNavigationContainer container)
                    container.NotifyAllPopped();
                else
                    page.GetModel()?.RaisePageWasPopped();
            }
        }
    }
}
