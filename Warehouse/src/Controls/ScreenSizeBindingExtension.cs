/*
 * A XAML markup extension that picks one of three values by App.CurrentAppLayout when the markup
 * is evaluated. Small and Tablet fall back to Default when they are unset.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Controls
{
    /// <summary>
    /// This lets the default value be written as element content.
    /// </summary>
    [ContentProperty(nameof(Default))]
    public class ScreenSizeBindingExtension : IMarkupExtension
    {
        public object Default { get; set; }
        private object small;
        public object Small
        {
            get => small ?? Default;
            set => small = value;
        }
        private object tablet;
        public object Tablet
        {
            get => tablet ?? Default;
            set => tablet = value;
        }

        public object ProvideValue(IServiceProvider serviceProvider) {
            switch(App.CurrentAppLayout)
            {
                case AppLayout.Default:
                    return Default;
                case AppLayout.Small:
                    return Small;
                case AppLayout.Tablet:
                    return Tablet;
                // Any layout other than the three listed returns Default.
                default:
                    return Default;
            }
        }
    }
}
