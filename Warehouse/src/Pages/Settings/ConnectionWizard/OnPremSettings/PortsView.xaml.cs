/*
 * Code-behind for a XAML view whose markup is compiled at build time; its constructor only loads
 * that layout.
 */
using System.Diagnostics.CodeAnalysis;
using Warehouse.Controls;
using Warehouse.ViewModels.Settings.ConnectionWizard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Settings.ConnectionWizard.OnPremSettings
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ExcludeFromCodeCoverage]
    public partial class PortsView
    {
        public PortsView()
        {
            // Builds the controls declared in the XAML; named elements stay null until this call
            // has run.
            InitializeComponent();
        }
    }
}
