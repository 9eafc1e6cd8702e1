// Stand-in for the Rg.Plugins.Popup package's popup navigation: the stack of open popups, which appear and disappear
// (page lifecycle events) as they are pushed and removed, on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        sealed class PopupNavigationImpl : IPopupNavigation
        {
            readonly List<PopupPage> _stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack
            {
                get
                {
                    lock (_stack)
                    {
                        return _stack.ToList();
                    }
                }
            }

            // The phone draws no frames, so the popup's animation settings change nothing here.
            public Task PushAsync(PopupPage page, bool animate = true) => OnUiThread(() =>
            {
                lock (_stack)
                {
                    if (_stack.Contains(page))
                    {
                        throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                    }
                    _stack.Add(page);
                }
                // The stub gives the page a parent, enables it and raises Appearing itself, while
                // the real package hands the popup to a native renderer that adds it to the
                // window.
                page.Parent ??= Application.Current;
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            });

            public Task PopAsync(bool animate = true)
            {
                var page = PopupStack.LastOrDefault();
                return page == null
                    ? Task.FromException(new IndexOutOfRangeException("No Page in PopupStack"))
                    : RemovePageAsync(page, animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                foreach (var page in PopupStack.Reverse())
                {
                    await RemovePageAsync(page, animate);
                }
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true) => OnUiThread(() =>
            {
                lock (_stack)
                {
                    if (!_stack.Remove(page))
                    {
                        throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                    }
                }
                // Only Disappearing is raised here, while the real package also takes the popup's
                // native view off the window.
                page.SendDisappearing();
            });

            static Task OnUiThread(Action action)
            {
                if (Device.IsInvokeRequired)
                {
                    return Device.InvokeOnMainThreadAsync(action);
                }
                try
                {
                    action();
                    return Task.CompletedTask;
                }
                catch (Exception e)
                {
                    return Task.FromException(e);
                }
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) =>
            Services.PopupNavigation.Instance.PushAsync(page, animate);

        public static Task RemovePopupPageAsync(this INavigation sender, PopupPage page, bool animate = true) =>
            Services.PopupNavigation.Instance.RemovePageAsync(page, animate);
    }
}
