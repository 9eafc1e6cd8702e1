using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{

    public partial class EditLinePopup : PopupPage
    {
        public EditLinePopup()
        {
            InitializeComponent();
        }

        void ClosePopup(object sender, EventArgs e)
        {
            // True animates the close; this pops whichever popup is topmost.
            PopupNavigation.Instance.PopAsync(true);
        }
    }

}
