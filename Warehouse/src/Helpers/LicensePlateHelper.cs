/*
 * Looks up license plate contents and license plates, and picks the default Take/Place action
 * label for a warehouse document type. Contents come from the local Realm as BinContent rows
 * matched on license plate id, and the item-level lookup builds on the plate-level query. A plate
 * that is in an empty bin, or has a null or empty id, yields an empty in-memory query.
 * FindLicensePlate checks the local Realm first and asks the services helper to download the plate
 * only when it is not stored locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using Realms;
using Warehouse.Models;
using Warehouse.Models.LicensePlates;

namespace Warehouse.Helpers
{
    public class LicensePlateHelper
    {
        /// <summary>
        /// Opened once per helper instance; a Realm instance is tied to the thread that opened it,
        /// so the helper's queries belong on that thread.
        /// </summary>
        private readonly Realm _realm = Realm.GetInstance(App.RealmConfig);

        public IQueryable<BinContent> GetLicensePlateContentsQuery(LicensePlate licensePlate)
        {
            // A plate in an empty bin is treated as holding nothing, without querying Realm.
            if (licensePlate.InEmptyBin)
            {
                // An empty in-memory list is returned as IQueryable so callers can keep chaining
                // Where and ToList exactly as on a Realm query.
                return new List<BinContent>().AsQueryable();
            }

            return GetLicensePlateContentsQuery(licensePlate.Id);
        }

        public IQueryable<BinContent> GetLicensePlateContentsQuery(string licensePlateId)
        {
            if (string.IsNullOrEmpty(licensePlateId))
            {
                return new List<BinContent>().AsQueryable();
            }

            // The query is lazy, so it reflects the database at the time it is enumerated.
            return _realm.All<BinContent>().Where(bc => bc.LicensePlateId == licensePlateId);
        }

        public List<BinContent> GetLicensePlateContentsForItem(LicensePlate licensePlate, string itemNo)
        {
            // ToList takes a snapshot; for plate "LP1" holding three rows, two of item "A", asking
            // for "A" returns those two.
            return GetLicensePlateContentsQuery(licensePlate).Where(bc => bc.ItemNo == itemNo).ToList();
        }

        public static string GetDefaultActionForDocType(WarehouseDocType docType)
        {
            // Shipment, SalesOrder, PurchaseReturn and OutboundTransfer map to Take; the seven
            // other listed types map to Place.
            switch (docType)
            {
                case WarehouseDocType.Shipment:
                    return App.OptionLabels.Take;
                case WarehouseDocType.PutAway:
                    return App.OptionLabels.Place;
                case WarehouseDocType.Pick:
                    return App.OptionLabels.Place;
                case WarehouseDocType.Movement:
                    return App.OptionLabels.Place;
                case WarehouseDocType.SalesOrder:
                    return App.OptionLabels.Take;
                case WarehouseDocType.SalesReturn:
                    return App.OptionLabels.Place;
                case WarehouseDocType.PurchaseOrder:
                    return App.OptionLabels.Place;
                case WarehouseDocType.PurchaseReturn:
                    return App.OptionLabels.Take;
                case WarehouseDocType.OutboundTransfer:
                    return App.OptionLabels.Take;
                case WarehouseDocType.InboundTransfer:
                    return App.OptionLabels.Place;
                case WarehouseDocType.Receipt:
                    return App.OptionLabels.Place;
                default:
                    // Any type not listed above, including enum values added later, throws instead
                    // of falling back to a default.
                    throw new NotImplementedException("This document has not been configured to handle license plates");
            }
        }

        public async Task<LicensePlate> FindLicensePlate(string id)
        {
            // Find looks up by primary key and returns null when the plate is not stored locally.
            var licensePlate = _realm.Find<LicensePlate>(id);

            if (licensePlate != null)
            {
                return licensePlate;
            }

            // Reached only on a local miss; the downloaded result is returned as it is.
            licensePlate = await App.ServicesHelper.DownloadLicensePlate(id);

            return licensePlate;
        }
    }
}
