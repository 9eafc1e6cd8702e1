/*
 * Defines what a platform must supply for ADAL sign-in: platform parameters and cookie clearing.
 */
using Microsoft.IdentityModel.Clients.ActiveDirectory;

namespace Warehouse.Helpers
{
    public interface IADALAuthenticator
    {
        PlatformParameters GetPlatformParameters();
        void ClearCookies();
    }
}
