/*
 * Derives from Entry unchanged, adding no properties or behavior.
 */
using Xamarin.Forms;
namespace Warehouse.Controls
{
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry()
        {
        }
    }
}
