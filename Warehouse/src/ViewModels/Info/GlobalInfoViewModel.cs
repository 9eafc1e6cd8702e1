/*
 * Routes each scanned barcode from the general info screen to the right page. A barcode that
 * resolves to a bin opens that bin's stock contents. A barcode that BarcodeHelper accepts as an
 * item opens item info. Anything else shows an unknown-barcode message and plays an error sound.
 * The constructor sets the scan prompt and wires both commands; the search command opens the item
 * search page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers.Commands;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Helpers;
using Warehouse.Models;
using Xamarin.Forms;

namespace Warehouse.ViewModels.Info
{
    public class GlobalInfoViewModel : WarehouseBaseViewModel
    {
        private ICommand _barcodeCommand;
        public ICommand BarcodeCommand
        {
            get => _barcodeCommand;
            set
            {
                // Setting the same command instance again returns early, so bindings are not
                // notified for a no-op change.
                if (Equals(_barcodeCommand, value))
                {
                    return;
                }
                _barcodeCommand = value;
                RaisePropertyChanged(nameof(BarcodeCommand));
            }
        }

        private ICommand _searchItemCommand;
        public ICommand SearchItemCommand
        {
            get => _searchItemCommand;
            set
            {
                if (Equals(_searchItemCommand, value))
                {
                    return;
                }
                _searchItemCommand = value;
                RaisePropertyChanged(nameof(SearchItemCommand));
            }
        }

        private string _message;

        public string Message
        {
            get => _message;
            set
            {
                // An ordinal comparison means only an exact character change raises
                // PropertyChanged.
                if (string.Equals(_message, value, StringComparison.Ordinal))
                {
                    return;
                }
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public GlobalInfoViewModel()
        {
            // The message starts as the scan prompt and in this class is replaced only by the
            // unknown-barcode text.
            Message = Resources.WarehouseStrings.ScanForInfo;

            // The scanner control passes the scanned Barcode as the command parameter.
            BarcodeCommand = new AsyncCommand<Barcode>(
                async (barcode) => await OnBarcodeReceived(barcode));

            SearchItemCommand = new AsyncCommand(
                async () => await GoToSearchItemView());
        }

        public async Task OnBarcodeReceived(Barcode barcode)
        {
            // Bin lookup runs first, so a barcode that resolves to a bin is never tried as an
            // item.
            var bin = BarcodeHelper.GetBin(barcode);

            if (bin != null)
            {
                await GoToBinContents(bin);
            }
            else if (await BarcodeHelper.UpdateItemValues(barcode, true))
            {
                // Reached only when UpdateItemValues reports true for this barcode.
                await GoToItemInfo(barcode);
            }
            else
            {
                // Produces the unknown-barcode text, a line break, then the raw scanned value,
                // e.g. "…\n12345".
                Message = Resources.WarehouseStrings.UnknownBarcode + '\n' + barcode.Value;
                DependencyService.Get<ISoundHelper>().Error();
            }
        }

        private async Task GoToItemInfo(Barcode barcode)
        {
            await GoToPage<ItemInfoViewModel>(barcode.ItemNo);
        }

        private async Task GoToSearchItemView()
        {
            await GoToPage<ItemSearchViewModel>();
        }

        private async Task GoToBinContents(Bin bin)
        {
            if (bin != null)
            {
                await GoToPage<StockInfoViewModel>(bin);
            }
        }
    }
}
