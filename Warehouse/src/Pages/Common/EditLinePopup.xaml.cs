/*
 * Shows a popup page whose XAML bindings resolve against an optional view model passed to its
 * constructor; a close handler removes the topmost popup from the popup navigation stack.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Warehouse.ViewModels.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditLinePopup : PopupPage
    {
        /// <summary>
        /// Leaves BindingContext unset, so bindings resolve only once a context is assigned.
        /// </summary>
        public EditLinePopup()
        {
            InitializeComponent();
        }

        public EditLinePopup(IEditLineViewModel viewModel)
        {
            // Assigning before InitializeComponent lets bindings see the view model when the XAML
            // loads.
            BindingContext = viewModel;
            InitializeComponent();
        }

        void ClosePopup(object sender, EventArgs e)
        {
            // True animates the close; this pops whichever popup is topmost.
            PopupNavigation.Instance.PopAsync(true);
        }
    }

}
