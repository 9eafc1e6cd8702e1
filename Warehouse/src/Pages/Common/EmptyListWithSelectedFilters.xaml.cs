/*
 * Shows an animation row above a message for lists emptied by active filters, shrinking the
 * animation row when the parent is shorter than the content needs. The view is its own binding
 * context, so the XAML can bind to Message directly.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Warehouse.Resources;

namespace Warehouse.Pages.Common
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmptyListWithSelectedFilters : ContentView
	{
		public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string),
			typeof(EmptyList), WarehouseStrings.NoItemsWithSelectedFilter, BindingMode.OneWay);

		public EmptyListWithSelectedFilters()
		{
			InitializeComponent();
			BindingContext = this;
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			double lottieHeight = LottieRow.Height.Value;
			double labelHeight = TextRow.Height.Value;
			double paddingHeight = 18;
			double expectedHeight = lottieHeight + labelHeight + paddingHeight;

			double parentHeight = -1;
			if (Parent != null)
			{
				if (Parent is VisualElement parentElement)
				{
					parentHeight = parentElement.Height;
				}
			}

			// For example, with a parent of 150, a label of 40 and padding of 18, the animation
			// row becomes 92. A negative result is clamped to 0, and an unknown parent height of
			// -1 leaves the row unchanged.
			if (parentHeight != -1 && parentHeight < expectedHeight && lottieHeight > 0)
			{
				lottieHeight = parentHeight - paddingHeight - labelHeight;
				LottieRow.Height = lottieHeight > 0 ? lottieHeight : 0;
			}
			else if (expectedHeight < parentHeight)
			{
				LottieRow.Height = 200;
			}

			base.OnSizeAllocated(width, height);
		}

		public string Message
		{
			get => (string)GetValue(MessageProperty);
			set
			{
				// Equal values return early, so no change notification is raised.
				if (string.Equals(Message, value))
				{
					return;
				}

				SetValue(MessageProperty, value);
				OnPropertyChanged();
			}
		}
	}
}
