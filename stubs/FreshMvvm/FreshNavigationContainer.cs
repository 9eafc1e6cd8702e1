// Stand-in for FreshMvvm's FreshNavigationContainer and IFreshNavigationService: a NavigationPage that tells page models when their page is popped.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FreshMvvm
{
    /// <summary>A container that CoreMethods.PushNewNavigationServiceModal shows; the app uses none of its members.</summary>
    public interface IFreshNavigationService
    {
    }

    public class FreshNavigationContainer : NavigationPage, IFreshNavigationService
    {
        public FreshNavigationContainer(Page page)
            : this(page, "MainNavigationContainer")
        {
        }

        /// <summary>Nothing looks a container up by its name, so the name is not kept.</summary>
        public FreshNavigationContainer(Page page, string navigationPageName)
            : base(page)
        {
            Popped += (sender, e) => NotifyPopped(new[] { e.Page });
            PoppedToRoot += (sender, e) => NotifyPopped(((PoppedToRootEventArgs)e).PoppedPages);
        }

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
