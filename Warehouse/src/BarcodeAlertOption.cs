#nullable enable

namespace Warehouse;

/// <summary>
/// Different ways to handle an alert on a barcode scan. 
/// </summary>
public enum BarcodeAlertOption
{
    /// <summary>
    /// Makes a beep-sound
    /// </summary>
    Beep,

    /// <summary>
    /// Vibrates the device
    /// </summary>
    Vibrate,

    /// <summary>
    /// Beeps and vibrates
    /// </summary>
    Both
}
