/*
 * Builds a content view whose center column widens by 50 for each enabled setting, questionnaires
 * or license plates.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Warehouse.ViewModels.Common;

namespace Warehouse.Pages.Common
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentActions : ContentView
	{
		public DocumentActions ()
		{
			InitializeComponent();

			int colWidth = 0;
			colWidth += (AppSettings.QuestionnairesEnabled == true ? 50 : 0);
			colWidth += (AppSettings.LicensePlatesEnabled == true ? 50 : 0);
			// The width is set after InitializeComponent, which creates CenterColumn; neither
			// setting gives 0 and both give 100.
			CenterColumn.Width = colWidth;
		}
	}
}
