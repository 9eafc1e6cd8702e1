using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using System.Collections.Generic;
using Xamarin.Forms;
using Warehouse.ViewModels;
using Warehouse.ViewModels.Receipt;

namespace Warehouse
{
    /// <summary>
    /// Contains a few methods to facilitate AppShell and AppLayout using the xamarin designer data source (optional).
    /// </summary>
    public class DesignData
    {
        /// <summary>
        /// Sample data for Receipt Details
        /// </summary>
        public static DocumentDetailsBaseViewModel<ReceiptHeader, Models.DocumentLines.ReceiptLine> DocumentDetailsViewModel
        {
            // This is designer sample data. The empty initializer leaves the view model at its
            // default state.
            get
            {
                return
                    new ReceiptDetailsViewModel
                    {
                    };
            }
        }

        public static List<Models.DocumentLines.IDocumentLine> DocumentLines
        {
            get
            {
                // Each access builds a new empty list, so designer bindings show no lines and no
                // list is shared between reads.
                var list = new List<Models.DocumentLines.IDocumentLine>(
                    new System.Collections.Generic.List<Models.DocumentLines.IDocumentLine>
                    {
                    }
                );
                return list;
            }
        }
    }
}
