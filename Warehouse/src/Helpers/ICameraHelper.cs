/*
 * Defines a platform check for whether a camera is available and can be accessed.
 */
namespace Warehouse.Helpers
{
    using System.Threading.Tasks;

    public interface ICameraHelper
    {
        Task<bool> CheckCameraAccess();
        bool IsCameraAvailable();
    }
}
