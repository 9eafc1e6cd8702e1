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
            // before. The numbers stored in IntDocType must stay in step with the WarehouseDocType
            // members named beside them, or lines will read back as the wrong type. A line kind
            // added later needs its own loop here.
            foreach (InboundTransferLine line in migration.NewRealm.All<InboundTransferLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = 10; // InboundTransfer;
            }
            foreach (MovementLine line in migration.NewRealm.All<MovementLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = 4; // Movement;
            }
            foreach (OutboundTransferLine line in migration.NewRealm.All<OutboundTransferLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = 9; // OutboundTransfer;
            }
            foreach (PickLine line in migration.NewRealm.All<PickLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = 3; // Pick;
            }
            foreach (PurchaseOrderLine line in migration.NewRealm.All<PurchaseOrderLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = 7; // PurchaseOrder;
            }
            foreach (PurchaseReturnLine line in migration.NewRealm.All<PurchaseReturnLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = 8; // PurchaseReturn;
            }
            foreach (PutAwayLine line in migration.NewRealm.All<PutAwayLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = 2; // PutAway;
            }
            foreach (ReceiptLine line in migration.NewRealm.All<ReceiptLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = 0; // Receipt;
            }
            foreach (SalesOrderLine line in migration.NewRealm.All<SalesOrderLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = 5; // SalesOrder;
            }
            foreach (SalesReturnLine line in migration.NewRealm.All<SalesReturnLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = 6; // SalesReturn;
            }
            foreach (ShipmentLine line in migration.NewRealm.All<ShipmentLine>())
            {
                line.MaxQuantity = line.QtyOutstanding;
                line.IntDocType = 1; // Shipment;
            }
        }
    }
}
