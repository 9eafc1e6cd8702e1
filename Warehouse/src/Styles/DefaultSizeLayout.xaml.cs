/*
 * Backs another build-time compiled XAML resource dictionary; its constructor calls
 * InitializeComponent to load the entries declared in markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultSizeLayout : ResourceDictionary
    {
        public DefaultSizeLayout()
        {
            InitializeComponent();
        }
    }
}
