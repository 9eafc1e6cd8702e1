/*
 * Resource dictionary whose entries, declared in paired XAML markup, load at construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Styles
{
    public partial class DefaultTheme : ResourceDictionary
    {
        public DefaultTheme()
        {
            // Without this call, the XAML-declared entries are never added.
            InitializeComponent();
        }
    }
}
