/*
 * Prints a document header or a single line through the services helper, either at once when the
 * options ask for auto-print or after the user confirms in a popup. The show-dialog methods wrap
 * the options in DialogPrintingOptions, wire its cancel and print commands to the popup and push
 * it; the print command closes the popup and runs the shared print path. That path first sends the
 * header's pending changes to the server, then requests the print with the chosen quantity and
 * option, showing a loading indicator throughout and turning any exception into an alert.
 */
using Acr.UserDialogs;
using System.Threading.Tasks;
using Warehouse.Controls;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Resources;
using Warehouse.Services.Nav;
using Xamarin.Forms;

namespace Warehouse.Helpers
{
    public class PrintHelper
    {
        /// <summary>
        /// Captured when the instance is built, which for Current happens when the class is first
        /// used, so App.ServicesHelper must already be set by then; a later replacement is not seen
        /// here.
        /// </summary>
        private readonly ServicesHelper _services = App.ServicesHelper;

        public static PrintHelper Current = new PrintHelper();

        public async Task ShowPrintDialog(IDocumentHeader header, HeaderPrintingOptions options)
        {
            // A null header shows nothing and prints nothing.
            if (header == null)
            {
                return;
            }

            var dialogOptions = new DialogPrintingOptions(header, options);

            // Auto-print skips the popup entirely.
            if (dialogOptions.AutoPrint)
            {
                await PrintAsync(header, dialogOptions);
                return;
            }

            var popup = new PrintDialog();

            dialogOptions.CancelCommand = new Command(() =>
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(popup);
            });

            dialogOptions.PrintCommand = new Command(() =>
            {
                // Not awaited, so the command returns at once while printing continues; errors are
                // still caught and shown inside PrintAsync.
                PrintAsync(header, dialogOptions, popup);
            });

            // Bound once the commands are set: the options raise no change notifications.
            popup.BindingContext = dialogOptions;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
        }

        public async Task ShowPrintDialog(IDocumentHeader header, IDocumentLine line, LinePrintingOptions options)
        {
            // Only the line is checked here; the header is still used later to send pending
            // changes.
            if (line == null)
            {
                return;
            }

            var dialogOptions = new DialogPrintingOptions(line, options);

            if (dialogOptions.AutoPrint)
            {
                await PrintAsync(header, line, dialogOptions);
                return;
            }

            var popup = new PrintDialog();

            dialogOptions.CancelCommand = new Command(() =>
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(popup);
            });

            dialogOptions.PrintCommand = new Command(() =>
            {
                PrintAsync(header, line, dialogOptions, popup);
            });

            // Bound once the commands are set: the options raise no change notifications.
            popup.BindingContext = dialogOptions;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Overload without a popup, used by the auto-print path and by callers that print
        /// directly.
        /// </summary>
        public async Task PrintAsync(IDocumentHeader header, DialogPrintingOptions options)
        {
            await PrintAsync(header, options, null);
        }

        private async Task PrintAsync(IDocumentHeader header, DialogPrintingOptions options, PrintDialog popup)
        {
            UserDialogs.Instance.ShowLoading(WarehouseStrings.Printing);
            try
            {
                if (popup != null)
                {
                    // Removal is not awaited, so the print request proceeds while the popup
                    // closes.
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(popup);
                }

                // If sending the changes throws, no print request is made and the exception
                // message is shown as an alert.
                await header.SendChangesToServer();
                await _services.PrintDocumentHeader(header, options.Quantity, options.SelectedOption);
                UserDialogs.Instance.HideLoading();
            }
            catch (System.Exception ex)
            {
                // The indicator is hidden on both paths so a failure never leaves it on screen.
                UserDialogs.Instance.HideLoading();
                await AlertHelper.ShowAlertAsync(ex.Message);
            }
        }

        public async Task PrintAsync(IDocumentHeader header, IDocumentLine line, DialogPrintingOptions options)
        {
            await PrintAsync(header, line, options, null);
        }

        private async Task PrintAsync(IDocumentHeader header, IDocumentLine line, DialogPrintingOptions options, PrintDialog popup)
        {
            UserDialogs.Instance.ShowLoading(WarehouseStrings.Printing);
            try
            {
                if (popup != null)
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(popup);
                }

                // A line print still sends the header's pending changes, not only the line's.
                await header.SendChangesToServer();
                await _services.PrintDocumentLine(line, options.Quantity, options.SelectedOption);
                UserDialogs.Instance.HideLoading();
            }
            catch (System.Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                await AlertHelper.ShowAlertAsync(ex.Message);
            }
        }
    }
}
