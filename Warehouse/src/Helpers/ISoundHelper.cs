/*
 * Defines a platform sound hook with separate error and warning cues.
 */
namespace Warehouse.Helpers
{
    public interface ISoundHelper
    {
        void Error();
        void Warning();
    }
}
