/*
 * A label with a bindable CurvedCornerRadius that defaults to 12.0; this class only stores the
 * value.
 */
using Xamarin.Forms;

namespace Warehouse.Controls
{
    public class RoundedLabel : Label
    {
        public static readonly BindableProperty CurvedCornerRadiusProperty =
            BindableProperty.Create("CurvedCornerRadius", typeof(double), typeof(RoundedLabel), defaultValue: 12.0);

        public double CurvedCornerRadius
        {
            get { return (double)GetValue(CurvedCornerRadiusProperty); }
            set
            {
                // Equal values return early, so no change notification is raised.
                if (CurvedCornerRadius == value)
                    return;

                SetValue(CurvedCornerRadiusProperty, value);
                OnPropertyChanged();
            }
        }
    }
}
