/*
 * Code-behind for a XAML page that builds its markup-defined layout and, on iOS, keeps content
 * within the safe area.
 */
using System.Diagnostics.CodeAnalysis;
using Warehouse.Controls;
using Warehouse.ViewModels.Info;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ZXing.Common;

namespace Warehouse.Pages.Info
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses",
        Justification = "Used in XAML")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemInfoPage
    {
        public ItemInfoPage()
        {
            // Creates the elements declared in the XAML, so it must run before any of them are
            // used.
            InitializeComponent();

            // Insets content away from iOS screen edges and notches; other platforms ignore this
            // setting.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
