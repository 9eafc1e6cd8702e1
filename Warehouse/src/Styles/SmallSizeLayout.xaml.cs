/*
 * Resource dictionary whose constructor loads the resources declared in its XAML through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Styles
{
    public partial class SmallSizeLayout : ResourceDictionary
    {
        public SmallSizeLayout()
        {
            InitializeComponent();
        }
    }
}
