/*
 * Runs round trips against the read-buffer service using fixed sample values. One test creates,
 * updates, reads and deletes a single record. The other does the same for two records through the
 * bulk calls and finds them again with a document-number filter. Each step reassigns its variable
 * from the service's reply, so every later call works on what the server returned, including Key
 * and ServerEntryNo. Nothing is checked or asserted, so a test only shows that the awaited calls
 * complete.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using Newtonsoft.Json;

using Warehouse.Services.Nav.Soap.Base;

namespace Warehouse.Services.Nav.Soap.WhsReadBuffer
{
    public class ServiceTester
    {
        public async Task RunSingleRecordTest()
        {
            var service = new WHSReadBufferService();
            // Key and ServerEntryNo are left unset, so the record starts with IsInNAV false until
            // Create returns the server's copy.
            var item = new WHSReadBuffer
            {
                BinCode = "U1",
                DocNo = "FAKE",
                ItemNo = "1000",
                LineNo = 1000,
                LotNo = "LotNo",
                LocationCode = "BLANCO",
                PackageNo = 23,
                Quantity = 1234.23M,
                SerialNo = "SerialNo",
                Type = WHSRBDocumentType.Activity,
                UnitOfMeasureCode = "UD",
                ActivityType = WHSRBActivityType.Pick,
                UserId = "USUARIO",
                VariantCode = "VCODE"
            };

            // Creamos

            var newItem = await service.Create(item);

            // Modificamos

            newItem.DocNo = "UPDATED DOC";
            // Reassigning newItem matters because Read uses the returned ServerEntryNo and Delete
            // uses the Key that Read returned, not values from the local object.
            newItem = await service.Update(newItem);

            // Read

            newItem = await service.Read(newItem.ServerEntryNo);

            // Deletion

            await service.Delete(newItem.Key);
        }

        /// <summary>
        /// Both sample records share DocNo FAKE, which is the value the later filter looks for.
        /// </summary>
        public async Task RunMultipleRecordTest()
        {
            var service = new WHSReadBufferService();
            var items = new List<WHSReadBuffer>
            {
                new WHSReadBuffer
                {
                    BinCode = "U1",
                    DocNo = "FAKE",
                    ItemNo = "1000",
                    LineNo = 1000,
                    LotNo = "LotNo",
                    LocationCode = "BLANCO",
                    PackageNo = 23,
                    Quantity = 1234.23M,
                    SerialNo = "SerialNo",
                    Type = WHSRBDocumentType.Activity,
                    UnitOfMeasureCode = "UD",
                    ActivityType = WHSRBActivityType.Pick,
                    UserId = "USUARIO",
                    VariantCode = "VCODE"
                },
                new WHSReadBuffer
                {
                     BinCode = "U1",
                     DocNo = "FAKE",
                     ItemNo = "1110",
                     LineNo = 2000,
                     LotNo = "LotNo2",
                     LocationCode = "BLANCO",
                     PackageNo = 23,
                     Quantity = 500,
                     SerialNo = "SerialNo2",
                     Type = WHSRBDocumentType.Activity,
                     UnitOfMeasureCode = "UD",
                     ActivityType = WHSRBActivityType.Pick,
                     UserId = "USUARIO",
                     VariantCode = "VCODE"
                }
            };

            // Creamos

            items = await service.CreateMultiple(items);

            // Modificamos

            foreach (var item in items)
                item.LotNo = "EditedLotNo";

            // items now holds the server's reply rather than the locally edited objects.
            items = await service.UpdateMultiple(items);

            // Leemos

            var filters = new List<NavFilter>
            {
                new NavFilter
                {
                    // The filter compares the Doc_No field with FAKE. The single-record test
                    // renames its record to UPDATED DOC, so that record is not matched.
                    Field = "Doc_No",
                    Criteria = "FAKE"
                }
            };

            // The other two arguments are passed as 0 and null. items is replaced by whatever the
            // filter returns, so the delete loop removes every match, which can be more than the
            // two records created here.
            items = await service.ReadMultiple(filters, 0, null);

            // Eliminamos

            foreach (var item in items)
                await service.Delete(item.Key);
        }
    }
}
