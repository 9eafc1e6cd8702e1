/*
 * A reusable view for document lines that exposes one two-way bindable flag, ShowSublineBinCode,
 * which defaults to false.
 */
using FreshMvvm;
using Warehouse.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentLines : ContentView
	{
		/// <summary>
		/// This is registered under the name ShowSublineBinCode, so XAML and bindings use that name
		/// rather than the field's name.
		/// </summary>
		public static readonly BindableProperty ShowSublineBinCodeCodeProperty =
			BindableProperty.Create(nameof(ShowSublineBinCode), typeof(bool), typeof(DocumentLines), false, BindingMode.TwoWay);

		public bool ShowSublineBinCode
		{
			get => (bool)GetValue(ShowSublineBinCodeCodeProperty);
			set
			{
				// Bindings call SetValue directly, so this early return only applies when code
				// assigns the property.
				if (ShowSublineBinCode == value)
					return;
				
				SetValue(ShowSublineBinCodeCodeProperty, value);
				OnPropertyChanged(nameof(ShowSublineBinCode));
			}
		}

		public DocumentLines ()
		{
			InitializeComponent ();
		}
	}
}
