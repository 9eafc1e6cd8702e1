/*
 * Gives each document kind, screen and data entity a single-character glyph string, so pages and
 * menus can refer to an icon by name instead of by raw code. Each value is one character, written
 * as a Unicode escape except QuestionnaireHeaders. Where two constants hold the same string, the
 * same glyph is shown for both.
 */
namespace Warehouse.Helpers
{
    public static class WarehouseIcons
    {
        public const string Tasks = "\uf4d0";
        public const string SalesOrders = "\uf4a0";
        public const string SalesReturns = "\uf7a9";
        public const string PurchaseOrders = "\uf4de";
        public const string PurchaseReturns = "\uf47b";
        public const string OutboundTransfers = "\uf4dc";
        public const string InboundTransfers = "\uf495";
        public const string Receipts = "\uf494";
        public const string Shipments = "\uf0d1";
        public const string PutAways = "\uf483";
        public const string Picks = "\uf475";
        public const string MovementActivities = "\uf362";
        public const string AdHocMovements = "\uf074";
        public const string Inventory = "\uF480";
        public const string Info = "\uf489";
        public const string Modified = "\uF044";
        public const string Bins = "\uE246";
        public const string Barcode = "\uf02a";
        public const string Items = "\ue3c3";
        public const string ItemVariants = "\uf53f";
        public const string LicensePlates = "\uf466";
        /// <summary>
        /// Holds the same escape as Receipts, so locations and receipts render the identical glyph.
        /// </summary>
        public const string Locations = "\uf494";
        /// <summary>
        /// Written as a literal character rather than an escape like its neighbours, so the source
        /// file's encoding must keep it intact.
        /// </summary>
        public const string QuestionnaireHeaders = "🖹";
        public const string QuestionnaireLines = "\uf2fd";
    }
}
