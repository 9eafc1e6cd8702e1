using Xamarin.Forms;

namespace Warehouse.Controls
{
    /// <summary>
    /// A button without background, border or shadow; its look comes from the FlatButton styles
    /// of the theme (an implicit one plus "plain", "plain-fa", "fa" and "warning").
    /// </summary>
    public class FlatButton : Button
    {
    }
}
