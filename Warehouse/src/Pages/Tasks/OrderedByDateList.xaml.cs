/*
 * Xamarin.Forms content view whose constructor just builds the layout its XAML defines.
 */
using Xamarin.Forms;

namespace Warehouse.Pages.Tasks
{
    public partial class OrderedByDateList : ContentView
    {
        public OrderedByDateList()
        {
            InitializeComponent();
        }
    }
}
