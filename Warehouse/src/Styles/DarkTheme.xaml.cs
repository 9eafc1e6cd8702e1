/*
 * Backs a resource dictionary whose XAML is compiled at build time; constructing it loads the
 * declared resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
