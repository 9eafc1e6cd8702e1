// Stand-in for the Rg.Plugins.Popup package's Android entry point: Init and the Back key for open popups.
using System.Linq;
using Android.Content;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        // Popups need no native host on the stand-in phone.
        public static void Init(Context context)
        {
        }

        /// <summary>Back closes the top popup unless the popup handles it; with no popup open, the handler runs.</summary>
        public static bool SendBackPressed(System.Action backPressedHandler = null)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (stack.Count > 0)
            {
                var page = stack[stack.Count - 1];
                if (!page.SendBackButtonPressed())
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (PopupNavigation.Instance.PopupStack.Contains(page))
                        {
                            PopupNavigation.Instance.RemovePageAsync(page);
                        }
                    });
                }
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}
