using Realms;
using Warehouse.Models.DocumentLines;

namespace Warehouse.Models
{
    /// <summary>
    ///     Collection of methods which help us to migrate our Realm to the newer version.
    ///     https://github.com/realm/realm-dotnet/blob/master/Realm/Realm/Migrations.md
    /// </summary>
    public class RealmMigrationHelper
    {
        /// <summary>
        /// oldSchemaVersion is the version the file was last written with; each step is guarded by
        /// its own threshold.
        /// </summary>
        public void RunMigration(Migration migration, ulong oldSchemaVersion)
        {
            // Only files older than schema 192 are refilled; newer ones are left untouched.
            if (oldSchemaVersion < 192)
                AddNewMaxQuantityAndIntType(migration);
        }

        /// <summary>
        /// MaxQuantity was filled incorrectly for DocLines on imports. I couldn't find appriopriate way to fill the DB on imports, thus only way is to reload them
        /// Equal to 'QtyOutstanding' for now
        /// </summary>
        /// <param name="migration"></param>
        private void AddNewMaxQuantityAndIntType(Migration migration)
        {
            // Writes go through NewRealm, so every stored line of each kind is updated under the
            // new schema. MaxQuantity is reset to QtyOutstanding for all of them, whatever it held
            // before. IntDocType stores the number of each kind's WarehouseDocType member, so lines
            // read back as their own type. A line kind
            // added later needs its own loop here.
            foreach (InboundTransferLine line in migration.NewRealm.All<InboundTransferLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = (int)WarehouseDocType.InboundTransfer;
            }
            foreach (MovementLine line in migration.NewRealm.All<MovementLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = (int)WarehouseDocType.Movement;
            }
            foreach (OutboundTransferLine line in migration.NewRealm.All<OutboundTransferLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = (int)WarehouseDocType.OutboundTransfer;
            }
            foreach (PickLine line in migration.NewRealm.All<PickLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = (int)WarehouseDocType.Pick;
            }
            foreach (PurchaseOrderLine line in migration.NewRealm.All<PurchaseOrderLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = (int)WarehouseDocType.PurchaseOrder;
            }
            foreach (PurchaseReturnLine line in migration.NewRealm.All<PurchaseReturnLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = (int)WarehouseDocType.PurchaseReturn;
            }
            foreach (PutAwayLine line in migration.NewRealm.All<PutAwayLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = (int)WarehouseDocType.PutAway;
            }
            foreach (ReceiptLine line in migration.NewRealm.All<ReceiptLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = (int)WarehouseDocType.Receipt;
            }
            foreach (SalesOrderLine line in migration.NewRealm.All<SalesOrderLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = (int)WarehouseDocType.SalesOrder;
            }
            foreach (SalesReturnLine line in migration.NewRealm.All<SalesReturnLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = (int)WarehouseDocType.SalesReturn;
            }
            foreach (ShipmentLine line in migration.NewRealm.All<ShipmentLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = (int)WarehouseDocType.Shipment;
            }
        }
    }
}
