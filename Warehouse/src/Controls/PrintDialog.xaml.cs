/*
 * Popup page whose content and layout are defined in its paired XAML markup.
 */
using Rg.Plugins.Popup.Pages;

namespace Warehouse.Controls
{
    public partial class PrintDialog : PopupPage
    {
        public PrintDialog()
        {
            // Builds the XAML-defined controls before any of them are used.
            InitializeComponent();
        }
    }
}
