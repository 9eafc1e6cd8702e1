/*
 * Lists which assignment detail a subtitle label can show.
 */
using Warehouse.Models.DocumentHeaders;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    public enum SubtitleValue
    {
        AssignedTo,
        AssignedOn
    }
}
