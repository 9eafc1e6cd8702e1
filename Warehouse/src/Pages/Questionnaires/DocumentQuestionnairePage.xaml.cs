/*
 * Page code-behind that builds its XAML layout, then calls SetupIPhoneXBorders with false.
 */
using Warehouse.Controls;
using Warehouse.Helpers;
using Warehouse.ViewModels.Questionnaires;
using Xamarin.Forms;

namespace Warehouse.Pages.Questionnaires
{
    public partial class DocumentQuestionnairePage : ContentPage
    {
        public DocumentQuestionnairePage()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so it acts on the fully built page.
            this.SetupIPhoneXBorders(false);
        }
    }
}
