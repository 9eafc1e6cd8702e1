/*
 * Shows a message under a Lottie row and fits that row's height to the parent's height whenever a
 * size is allocated. Message is a bindable property defaulting to a resource string, and the view
 * binds to itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics.CodeAnalysis;

namespace Warehouse.Pages.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptyListScanToStart : ContentView
    {
        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create(
                "Message",
                typeof(string),
                typeof(EmptyList),
                Warehouse.Resources.WarehouseStrings.EmptyListScanItemToStart,
                BindingMode.OneWay);
        
        public string Message
        {
            get => (string) GetValue(MessageProperty);
            set
            {
                // Equal values return early, so no property change is raised. Otherwise the
                // argument-less OnPropertyChanged reports "Message" through its caller-name
                // parameter.
                if (string.Equals(Message, value))
                    return;
                SetValue(MessageProperty, value);
                base.OnPropertyChanged();
            }
        }

        public EmptyListScanToStart()
        {
            InitializeComponent();
            // Self binding lets the XAML bindings read Message from this view.
            BindingContext = this;
        }

        [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
        protected override void OnSizeAllocated(double width, double height)
        {
            // Both row heights are taken as plain numbers, whatever their GridLength unit.
            var lottieHeight = LottieRow.Height.Value;
            var textHeight = TextRow.Height.Value;
            var spacer = 18;
            
            var minNeededHeight = lottieHeight + textHeight + spacer;
            // A value of -1 means no height is known, because the parent is not a VisualElement.
            var givenHeight = -1d;

            if (this.Parent != null && this.Parent is VisualElement visualElement)
            {
                givenHeight = visualElement.Height;
            }
            
            //We assume that the Lottie needs to be shortened
            if (givenHeight != -1 && givenHeight < minNeededHeight && lottieHeight > 0)
            {
                //Shortening of the lottie row needed
                lottieHeight = givenHeight - spacer - textHeight;
                // With a parent height of 150, a text row of 40 and the spacer of 18, the Lottie
                // row gets 92. With a parent height of 50 the result is -8, so the row is set to
                // 0.
                if (lottieHeight > 0)
                {
                    LottieRow.Height = lottieHeight;
                }
                else
                {
                    LottieRow.Height = 0;
                }
            }
            
            //We assume, that the Lottie can be bigger
            else if (minNeededHeight < givenHeight)
            {
                //Make the height of the Lottie bigger
                LottieRow.Height = 200;
            }
            base.OnSizeAllocated(width, height);
        }
    }
}
