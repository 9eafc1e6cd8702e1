using System;
using Warehouse.Models;

#nullable enable

namespace Warehouse.Controls.BarcodeScanner
{
    /// <summary>
    /// Abstraction for a barcode scanner control.
    /// </summary>
    public interface IBarcodeScanner
    {
        /// <summary>
        /// Gets and sets if the scanner is active
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// Occurs when a barcode has been scanned successfully
        /// </summary>
        event EventHandler BarcodeScanned;

        /// <summary>
        /// Starts the scanner if the native control supports it
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the scanner if the native control supports it
        /// </summary>
        void Stop();
    }
}
