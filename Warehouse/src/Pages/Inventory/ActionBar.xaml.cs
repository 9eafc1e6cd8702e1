/*
 * Content view defined in XAML; its constructor only builds that markup.
 */
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Inventory
{
    public partial class ActionBar : Xamarin.Forms.ContentView
    {
        public ActionBar()
        {
            InitializeComponent();
        }
    }
}
