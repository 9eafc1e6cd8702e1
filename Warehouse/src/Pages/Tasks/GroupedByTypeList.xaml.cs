/*
 * A content view that only builds its declared layout.
 */
using Xamarin.Forms;

namespace Warehouse.Pages.Tasks
{
    public partial class GroupedByTypeList : ContentView
    {
        /// <summary>
        /// Sets no BindingContext, so it takes its parent's.
        /// </summary>
        public GroupedByTypeList()
        {
            InitializeComponent();
        }
    }
}
