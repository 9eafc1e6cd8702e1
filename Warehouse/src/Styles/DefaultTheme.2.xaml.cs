using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Styles
{
    public partial class DefaultTheme : ResourceDictionary
    {

    }
}
