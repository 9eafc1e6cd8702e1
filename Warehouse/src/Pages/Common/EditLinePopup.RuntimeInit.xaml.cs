/*
 * Builds this popup's controls at run time by parsing the XAML markup tied to its class.
 */
using Rg.Plugins.Popup.Pages;
using Warehouse.ViewModels.Common;
using Warehouse.ViewModels.Questionnaires;
using Xamarin.Forms;

namespace Warehouse.Pages.Common
{
    public partial class EditLinePopup : PopupPage
    {
        #region Runtime init methods
        private void __InitComponentRuntime()
        {
            // The type argument tells Xamarin.Forms which class's XAML to load.
            this.LoadFromXaml(typeof(Warehouse.Pages.Common.EditLinePopup));
        }
        #endregion
    }
}
