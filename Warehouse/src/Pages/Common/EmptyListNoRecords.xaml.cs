/*
 * A Xamarin.Forms view that shows a message, by default a resource string, beneath an animation
 * row. It binds to itself so the XAML can use Message, and on each size allocation it shrinks the
 * animation row to fit a short parent or resets it to 200 when there is room.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptyListNoRecords : ContentView
    {
        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create(nameof(Message), typeof(string), typeof(EmptyList),
                Warehouse.Resources.WarehouseStrings.EmptyList, defaultBindingMode: BindingMode.OneWay);
        
        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set
            {
                // Skips unchanged values so no redundant change notification is raised.
                if (string.Equals(Message, value, System.StringComparison.Ordinal)) return;
                SetValue(MessageProperty, value);
                OnPropertyChanged();
            }
        }

        public EmptyListNoRecords()
        {
            InitializeComponent();
            // Lets the XAML bind directly to this view's Message property.
            BindingContext = this;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            double lottieHeight = LottieRow.Height.Value;
            double textHeight = TextRow.Height.Value;
            double spacing = 18;
            double contentHeight = lottieHeight + textHeight + spacing;

            // -1 means no visual parent height is known, which disables both resizing branches.
            double availableHeight = -1;

            if (Parent != null)
            {
                if (Parent is VisualElement visualParent)
                {
                    availableHeight = visualParent.Height;
                }
            }

            // Example: parent 300, text 100, animation 200 gives content 318, so the animation
            // becomes 300 - 18 - 100 = 182.
            if (availableHeight != -1 && availableHeight < contentHeight && lottieHeight > 0)
            {
                lottieHeight = (availableHeight - spacing - textHeight);
                LottieRow.Height = lottieHeight > 0 ? lottieHeight : 0;
            }
            else if(contentHeight < availableHeight)
            {
                // When the content fits, the animation row goes back to 200.
                LottieRow.Height = 200;
            }

            base.OnSizeAllocated(width, height);
        }
    }
}
