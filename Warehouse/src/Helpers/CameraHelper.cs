/*
 * Reports camera access: subclasses say whether a camera exists, and CheckCameraAccess requests
 * permission only when its status is unknown or denied.
 */
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace Warehouse.Helpers
{
	public abstract class CameraHelper
	{
		public abstract bool IsCameraAvailable();

		public async Task<bool> CheckCameraAccess()
		{
			if (!IsCameraAvailable())
			{
				return false;
			}
			var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
			if (status == PermissionStatus.Unknown || status == PermissionStatus.Denied)
			{
				status = await Permissions.RequestAsync<Permissions.Camera>();
			}
			return !(status == PermissionStatus.Denied || status == PermissionStatus.Disabled);
		}

	}
}
