/*
 * Pairs a RemoteServerTypeId with a display name.
 */
namespace Warehouse.Models
{
    public class RemoteServerType
    {
        public RemoteServerTypeId Id { get; set; }
        public string Name { get; set; }
    }
}
