using Xamarin.Forms;

namespace Warehouse.Controls
{
    /// <summary>
    /// The toolbar button that opens and closes a page's side menu; the page handles Activated.
    /// </summary>
    public class MenuToolbarItem : ToolbarItem
    {
        public MenuToolbarItem()
        {
            Text = "Menu";
            IconImageSource = new FontImageSource
            {
                FontFamily = "FontAwesomeLight",
                Glyph = "\uf0c9",
                Size = 20,
                Color = Color.White
            };
        }
    }
}
