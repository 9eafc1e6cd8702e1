/*
 * Code-behind for a XAML view, whose only logic builds its compiled layout on construction.
 */
using Acr.UserDialogs;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodeCameraOverlay : ContentView
    {
        public BarcodeCameraOverlay()
        {
            // Named XAML elements are null until this call builds the layout.
            InitializeComponent();
            
        }
    }
}
