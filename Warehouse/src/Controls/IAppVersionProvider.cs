/*
 * Supplies the app version as a read-only string; each implementation decides its format.
 */
#nullable enable

namespace Warehouse.Controls;

public interface IAppVersionProvider
{
    string AppVersion { get; }
}
