/*
 * Shows a popup whose bindings come from an IEditLineViewModel, and on close dismisses it and
 * broadcasts a Cancel message.
 */
using System;
using Warehouse.Models.Globals;
using Warehouse.ViewModels.Common;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditLinePopup : PopupPage
    {
        public EditLinePopup(IEditLineViewModel viewModel)
        {
            // Set before InitializeComponent so the XAML bindings find the view model when they
            // are created.
            BindingContext = viewModel;
            InitializeComponent();
        }

        private void ClosePopup(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
            // Subscribers must listen for this sender type with the message key "Cancel", which is
            // what nameof yields.
            MessagingCenter.Send(MessagingCenterMessages.EditLineMessages.Cancel, nameof(MessagingCenterMessages.EditLineMessages.Cancel));
        }
    }
}
