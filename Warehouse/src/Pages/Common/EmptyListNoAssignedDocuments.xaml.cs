/*
 * Shows an empty-list message beneath an animation row, and fits the animation row's height to the
 * parent's height each time the view is sized. The message is a bindable string that defaults to a
 * resource text.
 */
using System;
using Warehouse.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptyListNoAssignedDocuments : ContentView
    {
        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create(nameof(Message), typeof(string), typeof(EmptyList), WarehouseStrings.EmptyListNoAssignedDocuments, BindingMode.TwoWay);

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set
            {
                // The ordinal comparison skips SetValue and the extra change notification when the
                // text is unchanged.
                if (string.Equals(Message, value, StringComparison.Ordinal))
                    return;

                SetValue(MessageProperty, value);
                OnPropertyChanged(nameof(Message));
            }
        }

        public EmptyListNoAssignedDocuments()
        {
            InitializeComponent();

            // Binding to itself lets the XAML bind directly to Message.
            BindingContext = this;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            var lottieHeight = LottieRow.Height.Value;
            var textHeigh = TextRow.Height.Value;
            var offset = 18;
            var contentRequireHeigh = lottieHeight + textHeigh + offset;

            // -1 marks a missing or non-visual parent, and that value skips both branches below.
            var parentHeight = -1.0;
            if (Parent != null)
                if (Parent is Xamarin.Forms.VisualElement parentView)
                    parentHeight = parentView.Height;

            // Example: rows of 200 and 50 need 268. In a 168-high parent, the animation row
            // shrinks to 168-18-50 = 100, clamped at 0.
            if (parentHeight != -1 && parentHeight < contentRequireHeigh && lottieHeight > 0)
            {
                lottieHeight = parentHeight - offset - textHeigh;
                LottieRow.Height = lottieHeight > 0 ? lottieHeight : 0;
            }
            else if (contentRequireHeigh < parentHeight)
                LottieRow.Height = 200;

            base.OnSizeAllocated(width, height);
        }
    }
}
