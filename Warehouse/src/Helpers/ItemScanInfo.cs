/*
 * Holds one scan: the barcode read, its matched Item and when it was read.
 */
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Models;

namespace Warehouse.Helpers
{
    class ItemScanInfo
    {
        public Barcode Barcode { get; set; }
        public Item Item { get; set; }

        public System.DateTime ReadOn { get; set; }
    }
}
