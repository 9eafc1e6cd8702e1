/*
 * Event data that carries a scanned barcode string and its type, both settable after construction.
 */
using System;

namespace Warehouse.Controls.BarcodeScanner
{
	public class BarcodeEventArgs : EventArgs
	{
		public string Barcode { get; set; }

		public string Type { get; set; }

		public BarcodeEventArgs(string barcode, string type)
		{
			Barcode = barcode;
			Type = type;
		}
	}
}
