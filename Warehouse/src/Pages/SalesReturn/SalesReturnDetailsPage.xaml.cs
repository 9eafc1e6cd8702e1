/*
 * Sets up a Xamarin.Forms details page that has a right-side document menu, toggled by a button,
 * and reapplies the iPhone X border setup whenever the quantity panel is shown or hidden.
 */
namespace Warehouse.Pages.SalesReturn
{
	[Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class SalesReturnDetailsPage : SlideOverKit.MenuContainerPage
	{
		public SalesReturnDetailsPage()
		{
			this.InitializeComponent();
			global::Warehouse.Helpers.ContentPageExtension.SetupIPhoneXBorders(this, false);
			global::Warehouse.Helpers.MenuContainerPageExtension.SetupRightSideMenu<global::Warehouse.Pages.Common.DocumentSideMenu>(this);
			// The panel raises this for every property change, and the handler below acts only on
			// IsVisible changes.
			this.QuantityPanel.PropertyChanged += OnQuantityPanelPropertyChanged;
		}
		
		public void OnShowMenuButtonClicked(object sender, global::System.EventArgs args)
		{
			// The menu's current state decides the action, so one button both opens and closes it.
			if (this.SlideMenu.IsShown)
			   this.HideMenu();
			else
			   this.ShowMenu();
		}
		
		private void OnQuantityPanelPropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs evt)
		{
			if (evt.PropertyName == Xamarin.Forms.VisualElement.IsVisibleProperty.PropertyName)
				global::Warehouse.Helpers.ContentPageExtension.SetupIPhoneXBorders(this, false);
		}
	}
}
