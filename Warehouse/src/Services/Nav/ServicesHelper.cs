/*
 * Moves warehouse data between the local Realm database and the server. Upload methods wrap
 * locally edited records in SOAP buffer records and send them. Each upload first asks the server
 * whether an entry already exists, then creates or updates it, and then writes the server entry
 * number back and clears Modified. Confirm, lock, unlock and print requests go to the management
 * service, with the app's document types turned into numeric codes by the static mapping methods.
 * Download methods run OData sync helpers that tag each fetched record with a sync id, then remove
 * local records from other syncs unless they are Modified. The instance's Realm, its two download
 * semaphores and a static cache of sync helpers are the shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Realms;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Nav.Base;
using Warehouse.Services.Nav.OData;
using Warehouse.Services.Nav.OData.Models;
using Warehouse.Services.Nav.OData.Models.LicensePlates;
using Warehouse.Services.Nav.OData.Models.Purchases;
using Warehouse.Services.Nav.OData.Models.Questionnaires;
using Warehouse.Services.Nav.OData.Models.Sales;
using Warehouse.Services.Nav.OData.Models.Transfers;
using Warehouse.Services.Nav.OData.Models.Warehouse;
using Warehouse.Services.Nav.Soap;
using Warehouse.Services.Nav.Soap.WhsInventoryBuffer;
using Warehouse.Services.Nav.Soap.WhsLicensePlateBuffer;
using Warehouse.Services.Nav.Soap.WhsManagement;
using Warehouse.Services.Nav.Soap.WhsQuestionnnaireAnswers;
using Warehouse.Services.Nav.Soap.WhsReadBuffer;
using Warehouse.Services.Nav.Soap.WhsReclassBuffer;
using Warehouse.Services.Sync;

namespace Warehouse.Services.Nav
{
    /// <summary>
    /// Each instance opens its own Realm when it is constructed and creates its own semaphores, so
    /// the download locks only serialise calls made through the same instance. The sync helper
    /// cache is static and shared by every instance.
    /// </summary>
    public class ServicesHelper
    {
        /// <summary>
        /// These values cross to the management service as plain integers through the (int) casts
        /// below, so their numbering has to match the numbering the server expects for the document
        /// subtype.
        /// </summary>
        public enum SalesPurchaseType
        {
            Quote = 0,
            Order = 1,
            Invoice = 2,
            CreditMemo = 3,
            BlanketOrder = 4,
            ReturnOrder = 5
        }

        /// <summary>
        /// Sent as the integer Type argument in confirm, lock and print requests; GetBcDocType
        /// chooses the value from the app's own WarehouseDocType.
        /// </summary>
        public enum DocType
        {
            Receipt = 0,
            Shipment = 1,
            Activity = 2,
            SalesHeader = 3,
            PurchaseHeader = 4,
            OutboundTransfer = 5,
            InboundTransfer = 6
        }

        /// <summary>
        /// Undefined (0) is what GetBcDocActivityType returns for every document that is not an
        /// activity, so non-activity requests still carry a value in this slot.
        /// </summary>
        public enum ActivityType
        {
            Undefined = 0,
            PutAway = 1,
            Pick = 2,
            Movement = 3,
            InvtPutAway = 4,
            InvtPick = 5,
            InvtMovement = 6
        }

        #region CONNECTION SETTINGS

        /// <summary>
        /// Reads through to AppSettings on every access, so a change of connection or user is seen
        /// at once by the UserId filters built below.
        /// </summary>
        public ConnectionSettings ConnectionSettings => AppSettings.ConnectionSettings;

        #endregion

        #region MODIFY DATA

        /// <summary>
        /// Uploads one document line to the read buffer. Only entries that claim to exist on the
        /// server are read back, to get their current Key. A missing Key, whether the line is new
        /// or its server entry is gone, leads to a create; otherwise the line is updated. The
        /// server's reply supplies the entry number that is stored locally.
        /// </summary>
        public async Task<WHSReadBuffer> Send(IDocumentLine line)
        {
            var whsline = new WHSReadBuffer(line);
            var svc = new WHSReadBufferService();

            // The Key is never taken from the local line; it is fetched fresh, so an entry removed
            // on the server simply comes back with no Key and is recreated.
            if (whsline.IsInNAV)
            {
                var read = await svc.Read(whsline.ServerEntryNo);
                if (read != null)
                    whsline.Key = read.Key;
            }

            if (string.IsNullOrEmpty(whsline.Key))
            {
                // Zeroing the entry number lets the server assign a new one. For example, a line
                // with ServerEntryNo 57 whose read returns null is created with 0 and then stores
                // whatever number the server returns.
                whsline.ServerEntryNo = 0;
                whsline = await svc.Create(whsline);
            }
            else
                whsline = await svc.Update(whsline);

            // The write-back happens only after the server call returned. If Create or Update
            // throws, Modified stays true and the line remains pending for the next upload.
            _realm.Write(() =>
            {
                line.ServerEntryNo = whsline.ServerEntryNo;
                line.Modified = false;
            });

            return whsline;
        }

        /// <summary>
        /// Batch upload of document lines. New container lines (IsContainer with LineNo 0) are held
        /// back and sent to the license plate buffer at the end. Every other line goes to the read
        /// buffer, with updates sent in one call and creates in another. The replies are matched
        /// back to local lines by Id.
        /// </summary>
        public async Task Send(IEnumerable<IDocumentLine> lines)
        {
            // Null or empty input returns at once, so neither the read buffer service nor the
            // license plate buffer service is called.
            if (lines == null || lines.Count() == 0)
                return;

            // A container line that already has a LineNo above 0 is treated as an ordinary read
            // buffer line; only containers with LineNo 0 take the license plate route.
            var linesList = lines.Where(ln => !ln.IsContainer || ln.LineNo > 0).ToList();

            var newContainerLines = lines.Where(ln => ln.IsContainer && ln.LineNo == 0).ToList();

            var bufferLines = linesList.Select(ln => new WHSReadBuffer(ln)).ToList();

            var svc = new WHSReadBufferService();

            var modified = bufferLines.Where(ln => ln.IsInNAV).ToList();
            var newlines = bufferLines.Where(ln => !ln.IsInNAV).ToList();

            var result = new List<WHSReadBuffer>();

            if (modified.Any())
            {
                foreach (var whsline in modified)
                {
                    // Reads run one after another, so a batch of n already-sent lines costs n
                    // round trips before the update call.
                    var read = await svc.Read(whsline.ServerEntryNo);

                    if (read != null)
                        whsline.Key = read.Key;
                }

                // The ToList copy is iterated so that lines can be removed from modified inside
                // the loop; lines whose server entry vanished move to the create list with entry
                // number 0.
                foreach (var mod in modified.Where(mod => string.IsNullOrEmpty(mod.Key)).ToList())
                {
                    modified.Remove(mod);
                    mod.ServerEntryNo = 0;
                    newlines.Add(mod);
                }

                // result is replaced by the update reply, which is why the create reply is
                // appended afterwards and not before this assignment.
                result = await svc.UpdateMultiple(modified);
            }

            if (newlines.Any())
            {
                var newlineNos = await svc.CreateMultiple(newlines);

                result.AddRange(newlineNos);
            }

            _realm.Write(() =>
            {
                foreach (var whsline in result)
                {
                    // The local Id is upper-cased before it is compared with EntryNoGuid, so a
                    // local id in lower case still matches the server's upper-case form of the
                    // same GUID.
                    var realmLine = lines.FirstOrDefault(ln => ln.Id.ToUpper() == whsline.EntryNoGuid);
                    realmLine.ServerEntryNo = whsline.ServerEntryNo;
                    realmLine.Modified = false;
                }
            });

            // New container lines are sent only after the ordinary lines have been uploaded and
            // their write-back has committed.
            if (newContainerLines.Count > 0)
            {
                await SendNewContainerLines(newContainerLines);
            }
        }

        /// <summary>
        /// Same read, create-or-update and write-back sequence as the batch upload above, aimed at
        /// the license plate buffer service; the caller passes only container lines whose LineNo is
        /// 0.
        /// </summary>
        private async Task SendNewContainerLines(List<IDocumentLine> lines)
        {
            if (lines == null || lines.Count == 0)
                return;

            var bufferLines = lines.Select(ln => new WHSLicensePlateBuffer(ln)).ToList();

            var svc = new WHSLicensePlateBufferService();

            // Even with LineNo 0, a container line can already carry a server entry from an
            // earlier upload, so it may still take the update path.
            var modified = bufferLines.Where(ln => ln.IsInNAV).ToList();
            var newlines = bufferLines.Where(ln => !ln.IsInNAV).ToList();

            var result = new List<WHSLicensePlateBuffer>();

            if (modified.Any())
            {
                foreach (var whsline in modified)
                {
                    var read = await svc.Read(whsline.ServerEntryNo);

                    if (read != null)
                        whsline.Key = read.Key;
                }

                foreach (var mod in modified.Where(mod => string.IsNullOrEmpty(mod.Key)).ToList())
                {
                    modified.Remove(mod);
                    mod.ServerEntryNo = 0;
                    newlines.Add(mod);
                }

                result = await svc.UpdateMultiple(modified);
            }

            if (newlines.Any())
            {
                var newlineNos = await svc.CreateMultiple(newlines);

                result.AddRange(newlineNos);
            }

            _realm.Write(() =>
            {
                foreach (var whsline in result)
                {
                    var realmLine = lines.FirstOrDefault(ln => ln.Id.ToUpper() == whsline.EntryNoGuid);
                    realmLine.ServerEntryNo = whsline.ServerEntryNo;
                    realmLine.Modified = false;
                }
            });
        }

        /// <summary>
        /// Uploads one questionnaire answer in the same way as a single document line. The Key is
        /// read fresh, a missing Key means a create with entry number 0, and the returned entry
        /// number is stored while Modified is cleared.
        /// </summary>
        public async Task<WHSQuestionnaireAnswer> Send(QuestionnaireAnswer line)
        {
            var whsAnswer = new WHSQuestionnaireAnswer(line);
            var svc = new WHSQuestionnaireAnswerService();

            if (whsAnswer.IsInNAV)
            {
                var read = await svc.Read(whsAnswer.ServerEntryNo);
                if (read != null)
                    whsAnswer.Key = read.Key;
            }

            if (string.IsNullOrEmpty(whsAnswer.Key))
            {
                whsAnswer.ServerEntryNo = 0;
                whsAnswer = await svc.Create(whsAnswer);
            }
            else
                whsAnswer = await svc.Update(whsAnswer);

            _realm.Write(() =>
            {
                line.ServerEntryNo = whsAnswer.ServerEntryNo;
                line.Modified = false;
            });

            return whsAnswer;
        }

        /// <summary>
        /// Batch upload of questionnaire answers that returns the combined server replies, with
        /// updates first and creates after. Unlike the document-line batch there is no null or
        /// empty guard. The input sequence is enumerated several times, once when it is wrapped and
        /// once for each reply that is matched back.
        /// </summary>
        public async Task<List<WHSQuestionnaireAnswer>> Send(IEnumerable<QuestionnaireAnswer> lines)
        {
            var bufferLines = lines.Select(ln => new WHSQuestionnaireAnswer (ln)).ToList();

            var svc = new WHSQuestionnaireAnswerService();

            var modified = bufferLines.Where(ln => ln.IsInNAV).ToList();
            var newlines = bufferLines.Where(ln => !ln.IsInNAV).ToList();

            var result = new List<WHSQuestionnaireAnswer>();

            if (modified.Any())
            {
                foreach (var whsAnswer in modified)
                {
                    var read = await svc.Read(whsAnswer.ServerEntryNo);

                    if (read != null)
                        whsAnswer.Key = read.Key;
                }

                // Answers whose server entry could not be read are moved to the create list with
                // entry number 0 before the update call is made.
                foreach (var mod in modified.Where(mod => string.IsNullOrEmpty(mod.Key)).ToList())
                {
                    modified.Remove(mod);
                    mod.ServerEntryNo = 0;
                    newlines.Add(mod);
                }

                result = await svc.UpdateMultiple(modified);
            }

            if (newlines.Any())
            {
                var newlineNos = await svc.CreateMultiple(newlines);

                result.AddRange(newlineNos);
            }

            _realm.Write(() =>
            {
                foreach (var whsAnswer in result)
                {
                    // Replies are matched to local answers by upper-cased Id against EntryNoGuid,
                    // as for document lines.
                    var realmLine = lines.FirstOrDefault(ln => ln.Id.ToUpper() == whsAnswer.EntryNoGuid);
                    realmLine.ServerEntryNo = whsAnswer.ServerEntryNo;
                    realmLine.Modified = false;
                }
            });

            return result;
        }

        /// <summary>
        /// Uploads one ad hoc movement to the reclass buffer. The service's return value is not
        /// kept: the entry number written back comes from the whsline object that was passed to
        /// Create or Update. The write goes through a Realm obtained from App.RealmConfig at that
        /// moment rather than through _realm.
        /// </summary>
        public async Task<WHSReclassBuffer> Send(AdHocMovement line)
        {
            var whsline = new WHSReclassBuffer(line);
            var svc = new WHSReclassBufferService();

            if (whsline.IsInNAV)
            {
                var read = await svc.Read(whsline.ServerEntryNo);
                if (read != null)
                    whsline.Key = read.Key;
            }

            if (string.IsNullOrEmpty(whsline.Key))
            {
                whsline.ServerEntryNo = 0;
                await svc.Create(whsline);
            }
            else
                await svc.Update(whsline);

            var realm = Realm.GetInstance(App.RealmConfig);

            realm.Write(() =>
            {
                line.ServerEntryNo = whsline.ServerEntryNo;
                line.Modified = false;
            });

            return whsline;
        }

        /// <summary>
        /// Batch version for ad hoc movements, with the same split into updates and creates as the
        /// document-line batch. It returns the server replies and writes their entry numbers back
        /// through a freshly obtained Realm.
        /// </summary>
        public async Task<List<WHSReclassBuffer>> Send(IEnumerable<AdHocMovement> lines)
        {
            var svc = new WHSReclassBufferService();

            var bufferLines = lines.Select(ln => new WHSReclassBuffer(ln)).ToList();

            var modified = bufferLines.Where(ln => ln.IsInNAV).ToList();
            var newlines = bufferLines.Where(ln => !ln.IsInNAV).ToList();

            var result = new List<WHSReclassBuffer>();

            if (modified.Any())
            {
                foreach (var whsline in modified)
                {
                    var read = await svc.Read(whsline.ServerEntryNo);

                    if (read != null)
                        whsline.Key = read.Key;
                }

                // Entries missing on the server move to the create list with entry number 0, so
                // they get a new number from CreateMultiple.
                foreach (var mod in modified.Where(mod => string.IsNullOrEmpty(mod.Key)).ToList())
                {
                    modified.Remove(mod);
                    mod.ServerEntryNo = 0;
                    newlines.Add(mod);
                }

                result = await svc.UpdateMultiple(modified);
            }

            if (newlines.Any())
            {
                var newlineNos = await svc.CreateMultiple(newlines);

                result.AddRange(newlineNos);
            }

            var realm = Realm.GetInstance(App.RealmConfig);

            realm.Write(() =>
            {
                foreach (var whsline in result)
                {
                    var realmLine = lines.FirstOrDefault(ln => ln.Id.ToUpper() == whsline.EntryNoGuid);
                    realmLine.ServerEntryNo = whsline.ServerEntryNo;
                    realmLine.Modified = false;
                }
            });

            return result;
        }

        /// <summary>
        /// Uploads one inventory line to the inventory buffer. Like the ad hoc movement version, it
        /// writes back the entry number held by its own whsline object, not an object returned by
        /// the service.
        /// </summary>
        public async Task<WHSInventoryBuffer> Send(InventoryLine line)
        {
            var whsline = new WHSInventoryBuffer(line);
            var svc = new WHSInventoryBufferService();

            if (whsline.IsInNAV)
            {
                var read = await svc.Read(whsline.ServerEntryNo);
                if (read != null)
                    whsline.Key = read.Key;
            }

            if (string.IsNullOrEmpty(whsline.Key))
            {
                whsline.ServerEntryNo = 0;
                await svc.Create(whsline);
            }
            else
                await svc.Update(whsline);

            var realm = Realm.GetInstance(App.RealmConfig);

            realm.Write(() =>
            {
                line.ServerEntryNo = whsline.ServerEntryNo;
                line.Modified = false;
            });

            return whsline;
        }

        /// <summary>
        /// Batch upload of inventory lines with the same split into updates and creates. The
        /// returned list holds the update replies followed by the create replies, and each is
        /// matched to its local line by upper-cased Id.
        /// </summary>
        public async Task<List<WHSInventoryBuffer>> Send(IEnumerable<InventoryLine> lines)
        {
            var svc = new WHSInventoryBufferService();

            var bufferLines = lines.Select(ln => new WHSInventoryBuffer(ln)).ToList();

            var modified = bufferLines.Where(ln => ln.IsInNAV).ToList();
            var newlines = bufferLines.Where(ln => !ln.IsInNAV).ToList();

            var result = new List<WHSInventoryBuffer>();

            if (modified.Any())
            {
                foreach (var whsline in modified)
                {
                    var read = await svc.Read(whsline.ServerEntryNo);

                    if (read != null)
                        whsline.Key = read.Key;
                }

                foreach (var mod in modified.Where(mod => string.IsNullOrEmpty(mod.Key)).ToList())
                {
                    modified.Remove(mod);
                    mod.ServerEntryNo = 0;
                    newlines.Add(mod);
                }

                result = await svc.UpdateMultiple(modified);
            }

            if (newlines.Any())
            {
                var newlineNos = await svc.CreateMultiple(newlines);

                result.AddRange(newlineNos);
            }

            var realm = Realm.GetInstance(App.RealmConfig);

            realm.Write(() =>
            {
                foreach (var whsline in result)
                {
                    var realmLine = lines.FirstOrDefault(ln => ln.Id.ToUpper() == whsline.EntryNoGuid);
                    realmLine.ServerEntryNo = whsline.ServerEntryNo;
                    realmLine.Modified = false;
                }
            });

            return result;
        }

        /// <summary>
        /// Asks the management service to process a document's read buffer. Basic documents (sales,
        /// purchase and transfer headers, see IsBasicDocument) send type, subtype and location. All
        /// others send type and activity type. For example, a SalesReturn goes as Type 3 with
        /// Subtype 5, and a Pick goes as Type 2 with ActivityType 2.
        /// </summary>
        public async Task Confirm(IDocumentHeader header)
        {
            var svc = new WHSManagementService();

            if (IsBasicDocument(header))
            {
                // The location sent is the app's active location, not the header's LocationCode.
                var request = new ProcessBasicReadBuffer_Request()
                {
                    Type = (int) GetBcDocType(header.DocType),
                    No = header.No,
                    Subtype = (int) GetBcDocSubtype(header.DocType),
                    LocationCode = AppSettings.ActiveLocationCode
                };

                await svc.ProcessBasicReadBuffer(request);
            }
            else
            {
                var request = new ProcessReadBuffer_Request()
                {
                    Type = (int) GetBcDocType(header.DocType),
                    No = header.No,
                    ActivityType = (int) GetBcDocActivityType(header.DocType)
                };

                await svc.ProcessReadBuffer(request);
            }
        }

        /// <summary>
        /// Processes the reclass buffer for the active location only; no document or user is named
        /// in the request.
        /// </summary>
        public async Task ConfirmAdHocMovements()
        {
            var svc = new WHSManagementService();

            var request = new ProcessReadReclassBuffer_Request()
            {
                LocationCode = AppSettings.ActiveLocationCode
            };

            await svc.ProcessReadReclassBuffer(request);
        }

        /// <summary>
        /// Uses the same basic/non-basic split as Confirm. The only difference from Unlock is that
        /// 0 is passed in the slot where Unlock passes 1.
        /// </summary>
        public async Task Lock<T>(T header)
            where T : IDocumentHeader
        {
            var svc = new WHSManagementService();

            if (IsBasicDocument(header))
                await svc.LockUnlockBasicDocument((int) GetBcDocType(header.DocType), header.No,
                    (int) GetBcDocSubtype(header.DocType), 0, AppSettings.ActiveLocationCode);
            else
                await svc.LockUnlockDocument((int) GetBcDocType(header.DocType), header.No,
                    (int) GetBcDocActivityType(header.DocType), 0);
        }

        /// <summary>
        /// Mirror of Lock that passes 1 in the same argument position.
        /// </summary>
        public async Task Unlock<T>(T header)
            where T : IDocumentHeader
        {
            var svc = new WHSManagementService();

            if (IsBasicDocument(header))
                await svc.LockUnlockBasicDocument((int) GetBcDocType(header.DocType), header.No,
                    (int) GetBcDocSubtype(header.DocType), 1, AppSettings.ActiveLocationCode);
            else
                await svc.LockUnlockDocument((int) GetBcDocType(header.DocType), header.No,
                    (int) GetBcDocActivityType(header.DocType), 1);
        }

        /// <summary>
        /// Deleting needs the server Key, so the entry is read first; an entry number the server no
        /// longer knows is skipped without an error.
        /// </summary>
        public async Task DeleteReadBuffer(int entryNo)
        {
            var svc = new WHSReadBufferService();

            var read = await svc.Read(entryNo);

            if (read != null)
                await svc.Delete(read.Key);
        }

        public async Task DeleteLicensePlateBuffer(int entryNo)
        {
            var svc = new WHSLicensePlateBufferService();

            var read = await svc.Read(entryNo);

            if (read != null)
                await svc.Delete(read.Key);
        }

        /// <summary>
        /// All deletes are started before any is awaited, so they run at the same time.
        /// Task.WhenAll waits for every one, and if any of them fails the returned task faults
        /// after all have finished.
        /// </summary>
        public async Task DeleteReadBuffer(IEnumerable<int> entryNos)
        {
            var tasks = new List<Task>();

            foreach (var entryNo in entryNos)
            {
                tasks.Add(DeleteReadBuffer(entryNo));
            }

            await Task.WhenAll(tasks);
        }

        public async Task DeleteLicensePlateBuffer(IEnumerable<int> entryNos)
        {
            var tasks = new List<Task>();

            foreach (var entryNo in entryNos)
            {
                tasks.Add(DeleteLicensePlateBuffer(entryNo));
            }

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Reclass buffer counterpart of DeleteReadBuffer: read for the Key, then delete, and do
        /// nothing when the entry is not found.
        /// </summary>
        public async Task DeleteReclassBuffer(int entryNo)
        {
            var svc = new WHSReclassBufferService();

            var read = await svc.Read(entryNo);

            if (read != null)
                await svc.Delete(read.Key);
        }

        /// <summary>
        /// Starts every reclass delete at once and waits for all of them together.
        /// </summary>
        public async Task DeleteReclassBuffer(IEnumerable<int> entryNos)
        {
            var tasks = new List<Task>();

            foreach (var entryNo in entryNos)
            {
                tasks.Add(DeleteReclassBuffer(entryNo));
            }

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Inventory buffer counterpart of DeleteReadBuffer, with the same read-then-delete
        /// sequence.
        /// </summary>
        public async Task DeleteInventoryBuffer(int entryNo)
        {
            var svc = new WHSInventoryBufferService();

            var read = await svc.Read(entryNo);

            if (read != null)
                await svc.Delete(read.Key);
        }

        /// <summary>
        /// Starts every inventory delete at once and waits for all of them together.
        /// </summary>
        public async Task DeleteInventoryBuffer(IEnumerable<int> entryNos)
        {
            var tasks = new List<Task>();

            foreach (var entryNo in entryNos)
            {
                tasks.Add(DeleteInventoryBuffer(entryNo));
            }

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// An empty or null reply gives a default PrintingOptions; any other reply is parsed as
        /// JSON with Newtonsoft.Json and throws if it cannot be parsed.
        /// </summary>
        public async Task<PrintingOptions> GetPrintingOptions()
        {
            var svc = new WHSManagementService();

            var options = await svc.GetPrintingOptions();

            return string.IsNullOrEmpty(options)
                ? new PrintingOptions()
                : Newtonsoft.Json.JsonConvert.DeserializeObject<PrintingOptions>(options);
        }

        /// <summary>
        /// All three codes are always sent. The ones that do not apply fall to the mappers'
        /// defaults, Quote (0) for the subtype and Undefined (0) for the activity type.
        /// </summary>
        public async Task PrintDocumentHeader(IDocumentHeader header, int copies, string option)
        {
            var svc = new WHSManagementService();

            await svc.PrintDocumentHeader(
                (int) GetBcDocType(header.DocType),
                (int) GetBcDocSubtype(header.DocType),
                (int) GetBcDocActivityType(header.DocType),
                header.No,
                option,
                copies);
        }

        /// <summary>
        /// Line-level print sends the same three codes as the header print, plus the document
        /// number and the line's LineNo.
        /// </summary>
        public async Task PrintDocumentLine(IDocumentLine line, int copies, string option)
        {
            var svc = new WHSManagementService();

            await svc.PrintDocumentLine(
                (int) GetBcDocType(line.DocType),
                (int) GetBcDocSubtype(line.DocType),
                (int) GetBcDocActivityType(line.DocType),
                line.No,
                line.LineNo,
                option,
                copies);
        }

        public async Task<OptionLabels> GetOptionLabels()
        {
            var svc = new WHSManagementService();

            var labels = await svc.GetOptionLabels();

            // The server sends the labels as one string separated by semicolons; fewer than six
            // parts throw, and with Nav2013 fewer than eight parts throw.
            var labelsList = labels.Split(';');

            // Place and Take are read from the reply only when the connection is set to Nav2013;
            // for any other version they are the fixed words "Place" and "Take".
            return new OptionLabels()
            {
                Pick = labelsList[0],
                PutAway = labelsList[1],
                Movement = labelsList[2],
                Activity = labelsList[3],
                Receipt = labelsList[4],
                Shipment = labelsList[5],
                Place = AppSettings.ConnectionSettings.NavVersion == NavVersionId.Nav2013
                    ? labelsList[6]
                    : "Place",
                Take = AppSettings.ConnectionSettings.NavVersion == NavVersionId.Nav2013
                    ? labelsList[7]
                    : "Take"
            };
        }

        /// <summary>
        /// Any failure, including a failure while constructing the service, gives the fixed
        /// fallback value 40000 instead of an exception.
        /// </summary>
        public async Task<int> GetServerCompatibilityVersion()
        {
            try
            {
                var svc = new WHSManagementService();

                return await svc.GetServerCompatibilityVersion();
            }
            catch
            {
                return 40000;
            }
        }

        /// <summary>
        /// Returns null both for an empty reply and for any error, so callers must handle a null
        /// feature set.
        /// </summary>
        public async Task<AvailableFeatures> GetAvailableFeatures()
        {
            try
            {
                var svc = new WHSManagementService();

                var features = await svc.GetAvailableFeatures();

                return string.IsNullOrEmpty(features)
                    ? null
                    : Newtonsoft.Json.JsonConvert.DeserializeObject<AvailableFeatures>(features);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The compatibility request is started before the features request is awaited, so the two
        /// calls overlap. Both methods catch their own errors, so only UpdateAvailableFeatures can
        /// make this method throw.
        /// </summary>
        public async Task UpdateSettingsFromServer()
        {
            var getCompatVersionTask = GetServerCompatibilityVersion();

            var availableFeatures = await GetAvailableFeatures();

            var compatVersion = await getCompatVersionTask;

            AppSettings.UpdateAvailableFeatures(availableFeatures, compatVersion);
        }

        /// <summary>
        /// Maps the app's document type to the numeric type the server uses. Every value not listed
        /// throws, and that includes calls made through Confirm, Lock, Unlock, printing and
        /// IsBasicDocument.
        /// </summary>
        public static DocType GetBcDocType(WarehouseDocType value)
        {
            switch (value)
            {
                case WarehouseDocType.Receipt:
                    return DocType.Receipt;

                case WarehouseDocType.Shipment:
                    return DocType.Shipment;

                case WarehouseDocType.PutAway:
                case WarehouseDocType.Pick:
                case WarehouseDocType.Movement:
                    return DocType.Activity;

                case WarehouseDocType.SalesOrder:
                case WarehouseDocType.SalesReturn:
                    return DocType.SalesHeader;

                case WarehouseDocType.PurchaseOrder:
                case WarehouseDocType.PurchaseReturn:
                    return DocType.PurchaseHeader;
                
                case WarehouseDocType.InboundTransfer:
                    return DocType.InboundTransfer;
                    
                case WarehouseDocType.OutboundTransfer:
                    return DocType.OutboundTransfer;

                // Inventory activities share DocType.Activity with warehouse activities;
                // GetBcDocActivityType is what tells them apart.
                case WarehouseDocType.InvtPick:
                case WarehouseDocType.InvtPutAway:
                case WarehouseDocType.InvtMovement:
                    return DocType.Activity;

                default:
                    throw new Exception("Unknown BC Document");
            }
        }

        /// <summary>
        /// Only the six activity kinds get a specific value; every other document type returns
        /// Undefined rather than throwing.
        /// </summary>
        public static ActivityType GetBcDocActivityType(WarehouseDocType value)
        {
            switch (value)
            {
                case WarehouseDocType.PutAway:
                    return ActivityType.PutAway;

                case WarehouseDocType.Pick:
                    return ActivityType.Pick;

                case WarehouseDocType.Movement:
                    return ActivityType.Movement;

                case WarehouseDocType.InvtPutAway:
                    return ActivityType.InvtPutAway;

                case WarehouseDocType.InvtPick:
                    return ActivityType.InvtPick;

                case WarehouseDocType.InvtMovement:
                    return ActivityType.InvtMovement;

                default:
                    return ActivityType.Undefined;
            }
        }

        /// <summary>
        /// Sales and purchase orders both map to Order, and both returns map to ReturnOrder;
        /// whether it is sales or purchase is carried by GetBcDocType. Anything else returns Quote
        /// (0).
        /// </summary>
        public static SalesPurchaseType GetBcDocSubtype(WarehouseDocType value)
        {
            switch (value)
            {
                case WarehouseDocType.SalesOrder:
                    return SalesPurchaseType.Order;

                case WarehouseDocType.SalesReturn:
                    return SalesPurchaseType.ReturnOrder;

                case WarehouseDocType.PurchaseOrder:
                    return SalesPurchaseType.Order;

                case WarehouseDocType.PurchaseReturn:
                    return SalesPurchaseType.ReturnOrder;

                default:
                    return SalesPurchaseType.Quote;
            }
        }

        /// <summary>
        /// Returns true for sales, purchase and both transfer types, which choose the "basic"
        /// service calls that also carry a subtype and a location. Receipts, shipments and all
        /// activities return false.
        /// </summary>
        public bool IsBasicDocument(IDocumentHeader header)
        {
            switch (GetBcDocType(header.DocType))
            {
                case DocType.SalesHeader:
                    return true;

                case DocType.PurchaseHeader:
                    return true;

                case DocType.InboundTransfer:
                    return true;

                case DocType.OutboundTransfer:
                    return true;

                default:
                    return false;
            }
        }

        #endregion

        #region DOWNLOAD DATA

        #region SYNC

        /// <summary>
        /// One helper is kept per local model type for the life of the process, so state kept on a
        /// helper, such as IsDownloadingRelatedData, is shared by every ServicesHelper instance.
        /// </summary>
        private static Dictionary<Type, SyncHelper> SyncHelpers { get; set; } = new Dictionary<Type, SyncHelper>();

        /// <summary>
        /// Opened when the instance is built, so the instance should be used on the thread that
        /// created it, which is how Realm instances are bound.
        /// </summary>
        private readonly Realm _realm = Realm.GetInstance(App.RealmConfig);

        /// <summary>
        /// The initial count of 1 lets one bin contents download run at a time on this instance;
        /// later callers wait asynchronously.
        /// </summary>
        private readonly SemaphoreSlim _binContentsDownloadLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Same single-slot gate for the assigned inventory download.
        /// </summary>
        private readonly SemaphoreSlim _inventoryDownloadLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Returns the cached helper for a local type, or builds it through the chain of type
        /// checks and caches it. Header types get NavHeaderSyncHelper, which also takes the
        /// matching line type. A type with no matching check throws, and nothing is cached for it.
        /// </summary>
        public SyncHelper GetSyncHelperFor<T>()
            where T : ISyncLocalModel
        {
            var classType = typeof(T);

            if (SyncHelpers.TryGetValue(classType, out var helper))
                return helper;

            if (classType == typeof(Bin))
                helper = new NavSyncHelper<Bin, WHSBin>();

            if (classType == typeof(BinContent))
                helper = new NavSyncHelper<BinContent, WHSBinContent>();

            if (classType == typeof(InboundTransferHeader))
                helper = new NavHeaderSyncHelper<InboundTransferHeader, InboundTransferLine, WHSInboundTransferOrder>();

            if (classType == typeof(InboundTransferLine))
                helper = new NavSyncHelper<InboundTransferLine, WHSInboundTransferOrderLine>();

            if (classType == typeof(Item))
                helper = new NavSyncHelper<Item, WHSItem>(); 

            // Barcodes use their own BarcodeSyncHelper instead of the generic helper.
            if (classType == typeof(ItemBarcode))
                helper = new BarcodeSyncHelper();

            if (classType == typeof(ItemVariant))
                helper = new NavSyncHelper<ItemVariant, WHSItemVariant>();

            if (classType == typeof(Models.LicensePlates.LicensePlate))
                helper = new NavSyncHelper<Models.LicensePlates.LicensePlate, WHSLicensePlate>();

            if (classType == typeof(Models.LicensePlates.LicensePlateType))
                helper = new NavSyncHelper<Models.LicensePlates.LicensePlateType, WHSLicensePlateType>();

            // The filter is a lambda, so ConnectionSettings.UserId is read each time the helper
            // asks for its default filters; a cached Location helper therefore follows a later
            // change of user.
            if (classType == typeof(Location))
                helper = new NavSyncHelper<Location, WHSLocation>()
                {
                    GetDefaultFilters = () => new List<ODataFilter>()
                    {
                        new ODataFilter() {Field = "UserId", Value = ConnectionSettings.UserId, FilterType = ODataFilterType.Equal}
                    }
                };

            if (classType == typeof(MovementHeader))
                helper = new NavHeaderSyncHelper<MovementHeader, MovementLine, WHSMovementHeader>();

            if (classType == typeof(MovementLine))
                helper = new NavSyncHelper<MovementLine, WHSMovementLine>();

            if (classType == typeof(OutboundTransferHeader))
                helper = new NavHeaderSyncHelper<OutboundTransferHeader, OutboundTransferLine, WHSOutboundTransferOrder>();

            if (classType == typeof(OutboundTransferLine))
                helper = new NavSyncHelper<OutboundTransferLine, WHSOutboundTransferOrderLine>();

            if (classType == typeof(PickHeader))
                helper = new NavHeaderSyncHelper<PickHeader, PickLine, WHSPickHeader>();

            if (classType == typeof(PickLine))
                helper = new NavSyncHelper<PickLine, WHSPickLine>();

            if (classType == typeof(PurchaseOrderHeader))
                helper = new NavHeaderSyncHelper<PurchaseOrderHeader, PurchaseOrderLine, WHSPurchaseOrder>();

            if (classType == typeof(PurchaseOrderLine))
                helper = new NavSyncHelper<PurchaseOrderLine, WHSPurchaseOrderLine>();

            if (classType == typeof(PurchaseReturnHeader))
                helper = new NavHeaderSyncHelper<PurchaseReturnHeader, PurchaseReturnLine, WHSPurchaseReturn>();

            if (classType == typeof(PurchaseReturnLine))
                helper = new NavSyncHelper<PurchaseReturnLine, WHSPurchaseReturnLine>();

            if (classType == typeof(PutAwayHeader))
                helper = new NavHeaderSyncHelper<PutAwayHeader, PutAwayLine, WHSPutAwayHeader>();

            if (classType == typeof(PutAwayLine))
                helper = new NavSyncHelper<PutAwayLine, WHSPutAwayLine>();

            if (classType == typeof(QuestionnaireHeader))
                helper = new NavSyncHelper<QuestionnaireHeader, WHSQuestionnaireHeader>();

            if (classType == typeof(QuestionnaireLine))
                helper = new NavSyncHelper<QuestionnaireLine, WHSQuestionnaireLine>();

            if (classType == typeof(ReceiptHeader))
                helper = new NavHeaderSyncHelper<ReceiptHeader, ReceiptLine, WHSReceiptHeader>();

            if (classType == typeof(ReceiptLine))
                helper = new NavSyncHelper<ReceiptLine, WHSReceiptLine>();

            if (classType == typeof(SalesOrderHeader))
                helper = new NavHeaderSyncHelper<SalesOrderHeader, SalesOrderLine, WHSSalesOrder>();

            if (classType == typeof(SalesOrderLine))
                helper = new NavSyncHelper<SalesOrderLine, WHSSalesOrderLine>();

            if (classType == typeof(SalesReturnHeader))
                helper = new NavHeaderSyncHelper<SalesReturnHeader, SalesReturnLine, WHSSalesReturn>();

            if (classType == typeof(SalesReturnLine))
                helper = new NavSyncHelper<SalesReturnLine, WHSSalesReturnLine>();

            if (classType == typeof(ShipmentHeader))
                helper = new NavHeaderSyncHelper<ShipmentHeader, ShipmentLine, WHSShipmentHeader>();

            if (classType == typeof(ShipmentLine))
                helper = new NavSyncHelper<ShipmentLine, WHSShipmentLine>();

            // Reached only when no type check matched, so the cache never holds a null helper.
            if(helper == null)
                throw new Exception($"La clase {classType} no está configurada para ser descargada desde Business central.");

            SyncHelpers.Add(classType, helper);

            return helper;
        }

        #endregion

        #region COMPANIES

        /// <summary>
        /// Builds a new helper on each call rather than taking one from the cache, and downloads
        /// companies with no filters.
        /// </summary>
        public async Task DownloadCompanies()
        {
            //Para descargar las compañías, creamos el servicio específico para las compañías, todo lo demás se crea automáticamente
            var companyService = new NavODataService<WHSCompany>();

            var syncHelper = new NavSyncHelper<Company, WHSCompany>();

            await syncHelper.Download(null, true, true, companyService);
        }

        #endregion

        #region BARCODES

        /// <summary>
        /// Fills local ItemBarcode records from two server services, the item references service
        /// and "WHSItemIdentifiers". Both use the same ItemNo filter and run one after the other.
        /// </summary>
        public async Task DownloadItemBarcodes(string itemNo)
        {
            var filters = new List<ODataFilter>()
            {
                new ODataFilter() {Field = "ItemNo", Value = itemNo, FilterType = ODataFilterType.Equal}
            };

            var itemReferenceSync = new NavSyncHelper<ItemBarcode, WHSItemBarcode>();
            var itemReferenceService = new NavODataService<WHSItemBarcode>()
            {
                ServiceName = BarcodeSyncHelper.ItemReferencesServiceName
            };
            await itemReferenceSync.Download(filters, true, false, itemReferenceService);

            var itemIdentifierSync = new NavSyncHelper<ItemBarcode, WHSItemBarcode>();
            var itemIdentifierService = new NavODataService<WHSItemBarcode>()
            {
                ServiceName = "WHSItemIdentifiers"
            };
            await itemIdentifierSync.Download(filters, true, false, itemIdentifierService);
        }

        /// <summary>
        /// Fetches the barcode from both services at the same time and then looks it up locally by
        /// code. With ignoreConnectionErrors left true, a failed download still returns whatever is
        /// stored locally, or null.
        /// </summary>
        public async Task<ItemBarcode> DownloadBarcode(Barcode barcode, bool ignoreConnectionErrors = true)
        {
            // An item number already attached to the scan takes priority over the raw scanned
            // value; for example, a barcode with an empty ItemNo and Value "8412345" is searched
            // as Code "8412345".
            var code = string.IsNullOrEmpty(barcode.ItemNo) ? barcode.Value : barcode.ItemNo;

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() {Field = "Code", Value = code, FilterType = ODataFilterType.Equal}
            };

            var itemReferenceSync = new NavSyncHelper<ItemBarcode, WHSItemBarcode>();
            var itemReferenceService = new NavODataService<WHSItemBarcode>()
            {
                ServiceName = BarcodeSyncHelper.ItemReferencesServiceName
            };

            var itemIdentifierSync = new NavSyncHelper<ItemBarcode, WHSItemBarcode>();
            var itemIdentifierService = new NavODataService<WHSItemBarcode>()
            {
                ServiceName = "WHSItemIdentifiers"
            };

            try
            {
                await Task.WhenAll(new List<Task>
                {
                    itemReferenceSync.Download(filters, true, false, itemReferenceService),
                    itemIdentifierSync.Download(filters, true, false, itemIdentifierService)
                });
            }
            catch (Exception ex)
            {
                if (!ignoreConnectionErrors)
                    throw ex;
            }

            // Find looks the code up as the primary key of ItemBarcode, so this finds the record
            // only when its key equals the searched code.
            return _realm.Find<ItemBarcode>(code);
        }

        #endregion

        #region ITEMS

        /// <summary>
        /// Downloads one item by number and returns the local copy. With ignoreConnectionErrors
        /// left true, any download error is swallowed and the stored item, or null, is returned.
        /// </summary>
        public async Task<Item> DownloadItem(string code, bool ignoreConnectionErrors = true)
        {
            var filters = new List<ODataFilter>()
            {
                new ODataFilter() {Field = "No", Value = code, FilterType = ODataFilterType.Equal}
            };

            try
            {
                var sync = new NavSyncHelper<Item, WHSItem>();

                await sync.Download(filters, false, false);
            }
            catch (Exception ex)
            {
                if (!ignoreConnectionErrors)
                    throw ex;
            }

            return _realm.Find<Item>(code);
        }

        /// <summary>
        /// Server-side search whose result is limited to the items tagged by this download. The
        /// code term is upper-cased and the description term is passed as typed, and both are
        /// Contains filters that are combined when both are given.
        /// </summary>
        public async Task<IQueryable<Item>> SearchItems(string searchCode, string searchDescription)
        {
            var filters = new List<ODataFilter>();

            if (!string.IsNullOrWhiteSpace(searchCode))
                filters.Add(new ODataFilter()
                    {Field = "No", Value = searchCode.ToUpper(), FilterType = ODataFilterType.Contains});

            if (!string.IsNullOrWhiteSpace(searchDescription))
                filters.Add(new ODataFilter()
                    {Field = "Description1", Value = searchDescription, FilterType = ODataFilterType.Contains});

            // With no usable terms the server is not contacted; the query asks for Id "-1" with an
            // empty SyncId.
            if (filters.Count == 0)
            {
                return _realm.All<Item>().Where(it => it.Id == "-1" && it.SyncId == "");
            }

            var sync = new NavSyncHelper<Item, WHSItem>();

            var syncId = await sync.Download(filters, false, false);

            return _realm.All<Item>().Where(it => it.SyncId == syncId);
        }

        #endregion

        #region ADHOC

        /// <summary>
        /// Downloads the current user's ad hoc movements, then prunes every local AdHocMovement
        /// that is neither in this sync nor Modified. The pruning covers the whole table, not only
        /// this user's records.
        /// </summary>
        public async Task<string> DownloadAdHocMovements()
        {
            var helper = new NavSyncHelper<AdHocMovement, WHSReclassBuffer>();

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() {Field = "UserId", Value = ConnectionSettings.UserId, FilterType = ODataFilterType.Equal},
            };

            var syncId = await helper.Download(filters, false, false);

            // A null sync id means the download failed; the helper's ErrorMessage becomes the
            // exception text.
            if(syncId == null)
                throw new Exception(helper.ErrorMessage);

            await DeleteOldRecords<AdHocMovement>(syncId);

            return syncId;
        }

        #endregion

        #region QUESTIONNAIRES

        /// <summary>
        /// Downloads the answers for one document and removes local answers of that same document
        /// that were not in the download and are not Modified. Returns null without a server call
        /// when questionnaires are disabled.
        /// </summary>
        public async Task<string> DownloadQuestionnaireAnswersFor(IDocumentHeader doc)
        {
            // The values are copied into locals so the pruning query inside WriteAsync, which runs
            // against tmpRealm, compares plain values instead of reading the header object.
            var docType = doc.IntDocType;
            var docNo = doc.No;
            var locationCode = doc.LocationCode;

            if (!AppSettings.QuestionnairesEnabled)
                return null;

            var helper = new NavSyncHelper<QuestionnaireAnswer, WHSQuestionnaireAnswer>();

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() {Field = "DocumentNo", Value = docNo, FilterType = ODataFilterType.Equal},
                new ODataFilter() {Field = "IntDocType", Value = docType, FilterType = ODataFilterType.Equal},
                new ODataFilter() {Field = "LocationCode", Value = locationCode, FilterType = ODataFilterType.Equal},
            };

            var syncId = await helper.Download(filters, false, false);

            if(syncId == null)
                throw new Exception(helper.ErrorMessage);

            await _realm.WriteAsync(tmpRealm =>
            {
                var oldQAnswers = tmpRealm.All<QuestionnaireAnswer>()
                    .Where(qa => qa.IntDocType == docType && qa.DocumentNo == docNo && qa.LocationCode == locationCode);

                DeleteOldRecords(tmpRealm, oldQAnswers, syncId);
            });

            return syncId;
        }

        #endregion

        #region INVENTORY

        /// <summary>
        /// The semaphore makes overlapping calls on this instance run one after another; the
        /// finally block releases it even when the download throws.
        /// </summary>
        public async Task DownloadAssignedInventory(bool force = false)
        {
            await _inventoryDownloadLock.WaitAsync();

            try
            {
                await DoDownloadAssignedInventory(force);
            }
            finally
            {
                _inventoryDownloadLock.Release();
            }
        }

        private async Task DoDownloadAssignedInventory(bool force)
        {
            var company = _realm.All<Company>()
                .Where(cmp => cmp.Name == AppSettings.ConnectionSettings.CompanyName)
                .FirstOrDefault();

            // When the company record is missing, company?.InventoryUpdated == true is false, so
            // the download always runs; an existing company flagged as updated is skipped unless
            // force is set.
            if (!force && company?.InventoryUpdated == true)
                return;

            var filters = new List<ODataFilter>
            {
                new ODataFilter() {Field = "UserId", Value = ConnectionSettings.UserId, FilterType = ODataFilterType.Equal},
            };

            // One sync id is shared by all three downloads so the pruning that follows keeps rows
            // from any of them and removes only rows that none of them returned.
            var syncId = Guid.NewGuid().ToString();

            var itemsHelper = new NavSyncHelper<InventoryLine, WHSInventoryLine>();
            var itemsDownload = itemsHelper.Download(filters, syncId);
            
            var locationHelper = new NavSyncHelper<InventoryLine, WHSInventoryLine>();
            var locationService = new NavODataService<WHSInventoryLine> {ServiceName = "WHSAssignedWhsInventory"};
            var locationDownloaded = locationHelper.Download(filters, false, false, locationService, syncId);

            var nonLocationHelper = new NavSyncHelper<InventoryLine, WHSInventoryLine>();
            var nonLocationService = new NavODataService<WHSInventoryLine> {ServiceName = "WHSAssignedItemInventory"};
            var nonLocationDownloaded = nonLocationHelper.Download(filters, false, false, nonLocationService, syncId);

            // All three downloads run at the same time and must all finish before pruning; pruning
            // earlier would remove rows from a download still in progress.
            await Task.WhenAll(new [] { itemsDownload, locationDownloaded, nonLocationDownloaded });

            // Pruning covers every local InventoryLine, except Modified ones, not only the current
            // user's lines.
            await DeleteOldRecords<InventoryLine>(syncId);

            if (company != null)
            {
                _realm.Write(() =>
                {
                    company.LastInventorySync = DateTime.Now;
                });
            }
        }

        #endregion

        #region DOCUMENT LINES

        /// <summary>
        /// Downloads the lines for one item at one location, only for the document kinds the
        /// location enables, all at the same time. No pruning is done here.
        /// </summary>
        public async Task DownloadLinesForItem(Location location, string itemId)
        {
            var tasks = new List<Task>();

            var filters = new List<ODataFilter>
            {
                new ODataFilter() {Field = "ItemNo", Value = itemId, FilterType = ODataFilterType.Equal},
                new ODataFilter() {Field = "LocationCode", Value = location.Code, FilterType = ODataFilterType.Equal},
            };

            var shipmentsLinesSync = new NavSyncHelper<ShipmentLine, WHSShipmentLine>();
            var receiptLinesSync = new NavSyncHelper<ReceiptLine, WHSReceiptLine>();
            var pickLinesSync = new NavSyncHelper<PickLine, WHSPickLine>();
            var putAwayLinesSync = new NavSyncHelper<PutAwayLine, WHSPutAwayLine>();
            var movementLinesSync = new NavSyncHelper<MovementLine, WHSMovementLine>();
            var salesOrderLinesSync = new NavSyncHelper<SalesOrderLine, WHSSalesOrderLine>();
            var salesReturnLinesSync = new NavSyncHelper<SalesReturnLine, WHSSalesReturnLine>();
            var purchaseOrderLinesSync = new NavSyncHelper<PurchaseOrderLine, WHSPurchaseOrderLine>();
            var purchaseReturnLinesSync = new NavSyncHelper<PurchaseReturnLine, WHSPurchaseReturnLine>();
            var inboundTransferLinesSync = new NavSyncHelper<InboundTransferLine, WHSInboundTransferOrderLine>();
            var outboundTransferLinesSync = new NavSyncHelper<OutboundTransferLine, WHSOutboundTransferOrderLine>();

            if (location.ShipmentsEnabled)
                tasks.Add(shipmentsLinesSync.Download(filters));

            if (location.ReceiptsEnabled)
                tasks.Add(receiptLinesSync.Download(filters));

            if (location.PickingEnabled)
                tasks.Add(pickLinesSync.Download(filters));

            if (location.PutawayEnabled)
                tasks.Add(putAwayLinesSync.Download(filters));

            if (location.MovActivitiesEnabled)
                tasks.Add(movementLinesSync.Download(filters));

            if (location.SalesOrdersEnabled)
                tasks.Add(salesOrderLinesSync.Download(filters));

            if (location.SalesReturnsEnabled)
                tasks.Add(salesReturnLinesSync.Download(filters));

            if (location.PurchaseOrdersEnabled)
                tasks.Add(purchaseOrderLinesSync.Download(filters));

            if (location.PurchaseReturnsEnabled)
                tasks.Add(purchaseReturnLinesSync.Download(filters));
            
            if (location.InboundTransfersEnabled)
                tasks.Add(inboundTransferLinesSync.Download(filters));
            
            if (location.OutboundTransfersEnabled)
                tasks.Add(outboundTransferLinesSync.Download(filters));

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Refreshes one document header through its cached sync helper, filtered by number and
        /// location. If the cached helper is not a NavSyncHelper the method returns without doing
        /// anything, and it does not prune local records.
        /// </summary>
        public async Task UpdateDocument<HDR>(HDR doc)
            where HDR : RealmObject, IDocumentHeader, new()
        {
            var helper = GetSyncHelperFor<HDR>() as NavSyncHelper;

            if(helper == null)
                return;

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() {Field = "No", Value = doc.No, FilterType = ODataFilterType.Equal},
                new ODataFilter() {Field = "LocationCode", Value = doc.LocationCode, FilterType = ODataFilterType.Equal},
            };

            var syncId = await helper.Download(filters);

            if(syncId == null)
                throw new Exception(helper.ErrorMessage);
        }

        #endregion

        #region LICENSE PLATES

        /// <summary>
        /// Downloads license plates for the active location, optionally limited to one plate type,
        /// and prunes local plates in that same scope. Returns null without a server call when
        /// license plates are disabled.
        /// </summary>
        public async Task<string> DownloadEmptyLicensePlates(string type = null)
        {
            if (!AppSettings.LicensePlatesEnabled)
                return null;

            var helper = new NavSyncHelper<Models.LicensePlates.LicensePlate, WHSLicensePlate>();

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() {Field = "LocationCode", Value = AppSettings.ActiveLocationCode, FilterType = ODataFilterType.Equal},                
            };

            if (type != null)
            {
                filters.Add(new ODataFilter() { Field = "LicensePlateTypeId", Value = type, FilterType = ODataFilterType.Equal });
            }

            var syncId = await helper.Download(filters);

            if (syncId == null)
                throw new Exception(helper.ErrorMessage);

            await _realm.WriteAsync(tmpRealm =>
            {
                var oldRecords =
                    tmpRealm.All<Models.LicensePlates.LicensePlate>().Where(lp => lp.LocationCode == AppSettings.ActiveLocationCode);

                // The pruning scope narrows exactly like the download filter, so plates of other
                // types at this location are left untouched.
                if (type != null)
                    oldRecords = oldRecords.Where(lp => lp.LicensePlateTypeId == type);

                DeleteOldRecords(tmpRealm, oldRecords, syncId);
            });

            return syncId;
        }

        /// <summary>
        /// Downloads one plate by number and returns the local copy. The download's sync id is not
        /// checked, so the result is whatever Find gives afterwards, possibly null.
        /// </summary>
        public async Task<Models.LicensePlates.LicensePlate> DownloadLicensePlate(string id)
        {
            if (!AppSettings.LicensePlatesEnabled)
                return null;

            var helper = new NavSyncHelper<Models.LicensePlates.LicensePlate, WHSLicensePlate>();

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() {Field = "LocationCode", Value = AppSettings.ActiveLocationCode, FilterType = ODataFilterType.Equal},         
                new ODataFilter() {Field = "No", Value = id, FilterType = ODataFilterType.Equal},     
            };

            await helper.Download(filters);

            return _realm.Find<Models.LicensePlates.LicensePlate>(id);
        }

        #endregion

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Chooses the line type and the server line type from the header's runtime type, plus the
        /// name of a tracking service when there is one. Receipts use tracking only when V5
        /// features are on; picks, put-aways and movements have no tracking service. Other header
        /// types throw.
        /// </summary>
        public Task DownloadLinesFor<HDR>(HDR doc)
            where HDR : RealmObject, IDocumentHeader, new()
        {
            var v5FeaturesEnabled = AppSettings.V5FeaturesEnabled;

            switch (doc)
            {
                case ReceiptHeader _:
                    return DownloadLines<ReceiptLine, WHSReceiptLine, HDR>(doc,
                        v5FeaturesEnabled ? "WHSReceiptTracking" : null);

                case ShipmentHeader _:
                    return DownloadLines<ShipmentLine, WHSShipmentLine, HDR>(doc, "WHSShipmentTracking");

                case PickHeader _:
                    return DownloadLines<PickLine, WHSPickLine, HDR>(doc);

                case PutAwayHeader _:
                    return DownloadLines<PutAwayLine, WHSPutAwayLine, HDR>(doc);

                case MovementHeader _:
                    return DownloadLines<MovementLine, WHSMovementLine, HDR>(doc);
                
                case SalesOrderHeader _:
                    return DownloadLines<SalesOrderLine, WHSSalesOrderLine, HDR>(doc, "WHSSalesOrderTracking");
                
                case SalesReturnHeader _:
                    return DownloadLines<SalesReturnLine, WHSSalesReturnLine, HDR>(doc, "WHSSalesReturnTracking");
                
                case PurchaseOrderHeader _:
                    return DownloadLines<PurchaseOrderLine, WHSPurchaseOrderLine, HDR>(doc, "WHSPurchaseOrderTracking");
                
                case PurchaseReturnHeader _:
                    return DownloadLines<PurchaseReturnLine, WHSPurchaseReturnLine, HDR>(doc, "WHSPurchaseReturnTracking");
                    
                case InboundTransferHeader _:
                    return DownloadLines<InboundTransferLine, WHSInboundTransferOrderLine, HDR>(doc, "WHSInboundTransferOrderTracking");

                case OutboundTransferHeader _:
                    return DownloadLines<OutboundTransferLine, WHSOutboundTransferOrderLine, HDR>(doc, "WHSOutboundTransferOrderTracking");

                default:
                    throw new Exception("Se han intentado descargar líneas de un tipo de documento no soportado");
            }
        }

        /// <summary>
        /// Downloads a document's lines, then the optional extras, then applies preassigned license
        /// plates. The extras are the tracking lines and, when license plates are enabled, the
        /// plate lines and plate specifications.
        /// </summary>
        private async Task DownloadLines<RM, NV, HDR>(HDR doc, string trackingServiceName = null)
            where RM : RealmObject, IDocumentLine, new()
            where NV : class, ISyncNavModel
            where HDR : RealmObject, IDocumentHeader, new()
        {
            // Runs alone and first because its pruning removes every local line of this document
            // and active location whose SyncId differs from its own download, apart from Modified
            // lines; rows the extra downloads write under other sync ids would be removed if they
            // landed first.
            await DoDownloadLines<RM, NV>(doc.No);

            var additionalTasks = new List<Task>();

            if (!string.IsNullOrEmpty(trackingServiceName))
            {
                additionalTasks.Add(DoDownloadLinesWithTracking<RM, NV>(doc.No, trackingServiceName));
            }

            Task<List<WHSLicensePlateSpecification>> downloadPreassigned = null;

            if (AppSettings.LicensePlatesEnabled)
            {
                additionalTasks.Add(DoDownloadLicensePlateLines<RM>(doc.No, doc.DocType));

                downloadPreassigned = DoDownloadPreassignedLicensePlates(doc.No, doc.DocType);

                additionalTasks.Add(downloadPreassigned);
            }

            if (additionalTasks.Count > 0)
            {
                // The extra downloads run at the same time; the plate specifications are applied
                // only after all of them finish, so the lines they attach to are present locally.
                await Task.WhenAll(additionalTasks);
            }

            if (downloadPreassigned != null)
            {
                // The task has already completed in WhenAll, so this await only reads its result.
                var preassignedLicensePlates = await downloadPreassigned;

                await UpdateAssignedLicensePlatesToDocument<HDR, RM>(doc, preassignedLicensePlates);
            }
        }

        /// <summary>
        /// Downloads the lines of one document at the active location and prunes old unmodified
        /// lines of that document; a failed download throws with the helper's error message.
        /// </summary>
        private async Task DoDownloadLines<RM, NV>(string headerNo)
            where RM : RealmObject, IDocumentLine, new()
            where NV : class, ISyncNavModel
        {
            var helper = new NavSyncHelper<RM, NV>();
            var filters = new List<ODataFilter>()
            {
                new ODataFilter() {Field = "No", Value = headerNo, FilterType = ODataFilterType.Equal},
                new ODataFilter() {Field = "LocationCode", Value = AppSettings.ActiveLocationCode, FilterType = ODataFilterType.Equal},
            };

            var syncid = await helper.Download(filters);

            if(syncid == null)
                throw new Exception(helper.ErrorMessage);

            await _realm.WriteAsync(tmpRealm =>
            {
                // ActiveLocationCode is read inside the query, so the pruning scope uses the
                // location active at the moment the write runs.
                var oldLines = tmpRealm.All<RM>().Where(ln => ln.No == headerNo && ln.LocationCode == AppSettings.ActiveLocationCode);

                DeleteOldRecords(tmpRealm, oldLines, syncid);
            });
        }

        /// <summary>
        /// Downloads the tracking lines into the same local line type through a named service. The
        /// sync id is not checked and nothing is pruned here.
        /// </summary>
        private async Task DoDownloadLinesWithTracking<RM, NV>(string headerNo, string trackingServiceName)
            where RM : RealmObject, IDocumentLine, new()
            where NV : class, ISyncNavModel
        {
            var trackingService = new NavODataService<NV> {ServiceName = trackingServiceName};

            var helper = new NavSyncHelper<RM, NV>();
            var filters = new List<ODataFilter>()
            {
                new ODataFilter() {Field = "No", Value = headerNo, FilterType = ODataFilterType.Equal},
                new ODataFilter() {Field = "LocationCode", Value = AppSettings.ActiveLocationCode, FilterType = ODataFilterType.Equal},
            };

            await helper.Download(filters, svc: trackingService);
        }

        /// <summary>
        /// Downloads license plate lines into the document's local line type, filtered by number,
        /// by the numeric value of the app's document type and by the active location.
        /// </summary>
        private async Task DoDownloadLicensePlateLines<LN>(string headerNo, WarehouseDocType docType)
            where LN : RealmObject, IDocumentLine, new()
        {
            var helper = new NavSyncHelper<LN, WHSLicensePlateLine>();

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() {Field = "No", Value = headerNo, FilterType = ODataFilterType.Equal},
                new ODataFilter() {Field = "IntDocType", Value = (int) docType, FilterType = ODataFilterType.Equal},
                new ODataFilter() {Field = "LocationCode", Value = AppSettings.ActiveLocationCode, FilterType = ODataFilterType.Equal},
            };

            await helper.Download(filters);
        }

        /// <summary>
        /// Collects every plate specification for the document without storing any of them locally.
        /// It asks for pages of 500 and follows HasNextPage until the last page, so 1,200
        /// specifications take three requests.
        /// </summary>
        private async Task<List<WHSLicensePlateSpecification>> DoDownloadPreassignedLicensePlates(string headerNo, WarehouseDocType docType)
        {
            var svc = new NavODataService<WHSLicensePlateSpecification>();

            var page = 1;
            var take = 500;

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() { Field = "No", Value = headerNo, FilterType = ODataFilterType.Equal},
                new ODataFilter() { Field = "IntDocType", Value = (int)docType, FilterType = ODataFilterType.Equal},
                new ODataFilter() { Field = "LocationCode", Value = AppSettings.ActiveLocationCode, FilterType = ODataFilterType.Equal},
            };

            var assignedPlates = new List<WHSLicensePlateSpecification>();

            var result = await svc.GetPage(page, filters, take);

            assignedPlates.AddRange(result.PageData);

            while (result.HasNextPage)
            {
                result = await svc.GetNextPage(result);

                assignedPlates.AddRange(result.PageData);
            }

            return assignedPlates;
        }

        /// <summary>
        /// Applies the specifications one by one, reusing one document helper and one line helper
        /// for all of them; null or empty input changes nothing.
        /// </summary>
        private async Task UpdateAssignedLicensePlatesToDocument<HDR, LN>(HDR doc, List<WHSLicensePlateSpecification> preassignedLicensePlates)
            where HDR : RealmObject, IDocumentHeader, new()
            where LN : RealmObject, IDocumentLine, new()
        {
            if (preassignedLicensePlates == null || preassignedLicensePlates.Count == 0)
                return;

            var docHelper = new DocumentHelper<HDR, LN>();
            var lineHelper = new DocumentLineHelper<HDR, LN>();

            foreach (var lps in preassignedLicensePlates)
            {
                await AddLicensePlateSpecification(doc, lps, docHelper, lineHelper);
            }
        }

        /// <summary>
        /// Ensures the plate named in a specification is on the document, then adds a subline for
        /// it unless a matching one already exists. A plate found neither locally nor on the server
        /// skips the specification, and so does a missing parent line.
        /// </summary>
        private async Task AddLicensePlateSpecification<HDR, LN>(HDR doc, WHSLicensePlateSpecification lps, DocumentHelper<HDR, LN> docHelper = null, DocumentLineHelper<HDR, LN> lineHelper = null)
            where HDR : RealmObject, IDocumentHeader, new()
            where LN : RealmObject, IDocumentLine, new()
        {
            if (docHelper == null)
                docHelper = new DocumentHelper<HDR, LN>();

            if (lineHelper == null)
                lineHelper = new DocumentLineHelper<HDR, LN>();

            var licensePlateLine = docHelper.GetLicensePlate(doc, lps.LicensePlateNo);
            if (licensePlateLine == null)
            {
                // The local copy is tried first, and only a plate unknown locally costs a server
                // request.
                var licencePlate = _realm.Find<Models.LicensePlates.LicensePlate>(lps.LicensePlateNo) ?? await DownloadLicensePlate(lps.LicensePlateNo);
                if (licencePlate == null)
                    return;

                licensePlateLine = docHelper.AddLicensePlate(doc, licencePlate, "");

                _realm.Write(() =>
                {
                    _realm.Add(licensePlateLine, false);
                });
            }

            // The six-field match means that applying the same specifications again after a later
            // download finds the existing subline and adds nothing.
            var line = docHelper.GetQueryFor(doc).FirstOrDefault(ln => ln.LineNo == lps.LineNo && ln.ItemNo == lps.ItemNo
                         && ln.VariantCode == lps.VariantCode && ln.SelectedLicensePlateId == lps.LicensePlateNo
                         && ln.SerialNo == lps.SerialNo && ln.LotNo == lps.LotNo);

            if (line == null)
            {
                // Only a top-level line (ParentLineId null) with the specification's LineNo can
                // receive the new subline.
                line = docHelper.GetQueryFor(doc)
                    .FirstOrDefault(ln => ln.LineNo == lps.LineNo && ln.ParentLineId == null);

                if(line != null)
                {
                    line = lineHelper.CreateSubline(line);
                    line.SelectedLicensePlateId = lps.LicensePlateNo;
                    line.SelectedQuantity = lps.Quantity;
                    // Null lot and serial numbers from the server are stored as empty strings.
                    line.LotNo = lps.LotNo ?? "";
                    line.SerialNo = lps.SerialNo ?? "";
                    // Marking the subline Modified queues it for upload and also keeps it from
                    // being removed by DeleteOldRecords, which skips Modified records.
                    line.Modified = true;

                    _realm.Write(() => _realm.Add(line, false));
                }
            }
        }

        /// <summary>
        /// Syncs the headers of one type, then optionally downloads the data of the documents
        /// assigned to the user. When waitForAssignedDocumentsToDownload is false, that second step
        /// is started without being awaited, so this task completes while it may still be running.
        /// </summary>
        public async Task DownloadDocuments<HDR>(bool force, bool downloadAssigned, bool waitForAssignedDocumentsToDownload)
            where HDR : RealmObject, IDocumentHeader, new()
        {
            var helper = GetSyncHelperFor<HDR>();

            await helper.Sync(force);

            if (!downloadAssigned)
                return;

            if (waitForAssignedDocumentsToDownload)
                await DownloadDataForAssignedDocuments<HDR>(helper);
            else
                DownloadDataForAssignedDocuments<HDR>(helper);
        }

        /// <summary>
        /// Downloads the related data of every header assigned to the current user that is not yet
        /// marked DataDownloaded, one document at a time. The flag on the cached helper makes a
        /// second call for the same header type return at once while one is running.
        /// </summary>
        public async Task DownloadDataForAssignedDocuments<HDR>(SyncHelper helper)
            where HDR : RealmObject, IDocumentHeader, new()
        {
            if (helper.IsDownloadingRelatedData)
                return;

            helper.IsDownloadingRelatedData = true;

            var userName = ConnectionSettings.UserId;

            var docs = _realm.All<HDR>()
                .Where(hdr => hdr.AssignedUserId == userName && !hdr.DataDownloaded).ToList();

            var serverUnavailable = false;

            // The loop stops at the first document whose download reports failure; with three
            // documents, a false result on the second means the third is not tried.
            foreach (var doc in docs)
            {
                if (serverUnavailable)
                    break;

                var success = await doc.DownloadDataFromServer(false);

                serverUnavailable = !success;
            }

            helper.IsDownloadingRelatedData = false;
        }

        /// <summary>
        /// Gate for bin contents downloads on this instance; the finally block releases it even
        /// when the download throws.
        /// </summary>
        public async Task DownloadBinContents(string locationCode, string binCode, bool force)
        {
            await _binContentsDownloadLock.WaitAsync();

            try
            {
                await DoDownloadBinContents(locationCode, binCode, force);
            }
            finally
            {
                _binContentsDownloadLock.Release();
            }
        }

        /// <summary>
        /// Refreshes the contents of one bin. It runs only for locations with BinMandatory set, and
        /// skips bins already marked updated unless force is set. Loose contents and license plate
        /// contents are downloaded at the same time, then the plate quantities are taken off the
        /// loose rows, and the bin's update time is stored last.
        /// </summary>
        private async Task DoDownloadBinContents(string locationCode, string binCode, bool force)
        {
            var location = _realm.Find<Location>(locationCode);

            if (location == null || !location.BinMandatory)
                return;

            var binHelper = new BinHelper();

            var bin = binHelper.GetBin(locationCode, binCode);

            if (!force && bin.ContentsUpdated)
                return;

            var itemLacationNoBinDownloadTask = DoDownloadBinContents(locationCode, binCode);

            var tasks = new List<Task>()
            {
                itemLacationNoBinDownloadTask
            };

            if (AppSettings.LicensePlatesEnabled)
            {
                var licensePlatesDownloadTask = DoDownloadLicensePlates(locationCode, binCode);

                tasks.Add(licensePlatesDownloadTask);
            }

            await Task.WhenAll(tasks);

            // Needs both downloads finished, because it compares the loose rows with the
            // in-container rows of the same bin.
            await UpdateBinContentsInLicensePlates(locationCode, binCode);

            _realm.Write(() =>
            {
                bin.LastContentsUpdated = DateTime.Now;
            });
        }

        /// <summary>
        /// Downloads an item's stock at a location from the "WHSItemStock" service into BinContent.
        /// Pruning is limited to rows with an empty BinCode for that item and location, so
        /// bin-level contents stay untouched.
        /// </summary>
        public async Task DownloadItemStockForLocation(string itemNo, string locationCode)
        {
            var service = new NavODataService<WHSBinContent>
            {
                ServiceName = "WHSItemStock"
            };

            var helper = new NavSyncHelper<BinContent, WHSBinContent>();

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() { Field = "LocationCode", Value = locationCode, FilterType = ODataFilterType.Equal },
                new ODataFilter() { Field = "ItemNo", Value = itemNo, FilterType = ODataFilterType.Equal },
            };

            var syncId = await helper.Download(filters, true, false, service);

            if (syncId == null)
                throw new Exception(helper.ErrorMessage);

            await _realm.WriteAsync(tmpRealm =>
            {
                var oldRecords =
                    tmpRealm.All<BinContent>().Where(
                        bc => bc.BinCode == "" && bc.ItemNo == itemNo && bc.LocationCode == locationCode);

                DeleteOldRecords(tmpRealm, oldRecords, syncId);
            });
        }

        /// <summary>
        /// Downloads the loose contents of one bin and prunes only rows that are not
        /// InsideContainer, so the plate rows written by DoDownloadLicensePlates survive it.
        /// </summary>
        private async Task DoDownloadBinContents(string locationCode, string binCode)
        {
            var helper = new NavSyncHelper<BinContent, WHSBinContent>();

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() { Field = "LocationCode", Value = locationCode, FilterType = ODataFilterType.Equal },
                new ODataFilter() { Field = "BinCode", Value = binCode, FilterType = ODataFilterType.Equal },
            };

            var syncId = await helper.Download(filters);

            if (syncId == null)
                throw new Exception(helper.ErrorMessage);

            await _realm.WriteAsync(tmpRealm =>
            {
                var oldRecords = tmpRealm.All<BinContent>().Where(bc => bc.BinCode == binCode && bc.LocationCode == locationCode && !bc.InsideContainer);

                DeleteOldRecords(tmpRealm, oldRecords, syncId);
            });
        }

        /// <summary>
        /// Refreshes all bin contents of an item and, when V5 features are on, adds its stock per
        /// location. The stock download runs second and does not prune, so the item-wide pruning
        /// done first cannot remove its rows.
        /// </summary>
        public async Task DownloadBinContents(string itemNo)
        {
            await DoDownloadBinContents(itemNo);

            if (AppSettings.V5FeaturesEnabled)
            {
                await DoDownloadLocationsWithStockForItem(itemNo, false);
            }
        }

        /// <summary>
        /// Pruning covers every BinContent row of the item across all locations and bins, except
        /// Modified ones and those from this download.
        /// </summary>
        private async Task DoDownloadBinContents(string itemNo)
        {
            var helper = new NavSyncHelper<BinContent, WHSBinContent>();

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() { Field = "ItemNo", Value = itemNo, FilterType = ODataFilterType.Equal }
            };

            var syncId = await helper.Download(filters);

            if (syncId == null)
                throw new Exception(helper.ErrorMessage);

            await _realm.WriteAsync(tmpRealm =>
            {
                var oldRecords =
                    tmpRealm.All<BinContent>().Where(bc => bc.ItemNo == itemNo);

                DeleteOldRecords(tmpRealm, oldRecords, syncId);
            });
        }

        /// <summary>
        /// Downloads an item's stock rows from "WHSItemStock"; old rows of the item are removed
        /// only when deleteOldRecords is true.
        /// </summary>
        private async Task DoDownloadLocationsWithStockForItem(string itemNo, bool deleteOldRecords)
        {
            var service = new NavODataService<WHSBinContent>
            {
                ServiceName = "WHSItemStock"
            };

            var helper = new NavSyncHelper<BinContent, WHSBinContent>();

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() { Field = "ItemNo", Value = itemNo, FilterType = ODataFilterType.Equal }
            };

            var syncId = await helper.Download(filters, true, false, service);

            if (syncId == null)
                throw new Exception(helper.ErrorMessage);

            if (deleteOldRecords)
            {
                await _realm.WriteAsync(tmpRealm =>
                {
                    var oldRecords =
                        tmpRealm.All<BinContent>().Where(bc => bc.ItemNo == itemNo);

                    DeleteOldRecords(tmpRealm, oldRecords, syncId);
                });
            }
        }

        /// <summary>
        /// Downloads license plate contents of one bin into BinContent and prunes only the
        /// InsideContainer rows of that bin.
        /// </summary>
        public async Task DoDownloadLicensePlates(string locationCode, string binCode)
        {
            var helper = new NavSyncHelper<BinContent, WHSLicensePlateContent>();

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() { Field = "LocationCode", Value = locationCode, FilterType = ODataFilterType.Equal },
                new ODataFilter() { Field = "BinCode", Value = binCode, FilterType = ODataFilterType.Equal },
            };

            var syncId = await helper.Download(filters);

            if (syncId == null)
                throw new Exception(helper.ErrorMessage);

            await _realm.WriteAsync(tmpRealm =>
            {
                var oldRecords =
                    tmpRealm.All<BinContent>().Where(bc => bc.InsideContainer && bc.BinCode == binCode && bc.LocationCode == locationCode);

                DeleteOldRecords(tmpRealm, oldRecords, syncId);
            });
        }

        /// <summary>
        /// Takes the quantities held inside license plates off the loose rows of the same bin, so
        /// stock inside a plate is not counted twice. For each container row, the first loose row
        /// with the same item, variant, serial and lot is reduced. The method is called only right
        /// after the two downloads in DoDownloadBinContents, which supply the fresh loose rows it
        /// reduces.
        /// </summary>
        private async Task UpdateBinContentsInLicensePlates(string locationCode, string binCode)
        {
            if (!AppSettings.LicensePlatesEnabled)
                return;

            await _realm.WriteAsync(tmpRealm =>
            {
                var bincontents = tmpRealm.All<BinContent>()
                    .Where(bc => bc.LocationCode == locationCode && bc.BinCode == binCode).ToList();

                foreach (var bc in bincontents.Where(bc => bc.InsideContainer).ToList())
                {
                    var matchingBinContent = bincontents.FirstOrDefault(mbc =>
                        mbc.ItemNo == bc.ItemNo &&
                        mbc.VariantCode == bc.VariantCode &&
                        mbc.SerialNo == bc.SerialNo &&
                        mbc.LotNo == bc.LotNo &&
                        !mbc.InsideContainer);

                    if (matchingBinContent != null)
                    {
                        // Loose 3 against 5 in a plate removes the loose row; loose 10 against 4
                        // leaves 6, and QuantityBase is reduced by the plate's QuantityBase in the
                        // same way.
                        if (matchingBinContent.Quantity <= bc.Quantity)
                        {
                            tmpRealm.Remove(matchingBinContent);
                        }
                        else
                        {
                            matchingBinContent.Quantity -= bc.Quantity;
                            matchingBinContent.QuantityBase -= bc.QuantityBase;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Prunes the whole table of T: everything not tagged with syncId and not Modified is
        /// removed.
        /// </summary>
        private async Task DeleteOldRecords<T>(string syncId)
            where T : RealmObject, ISyncLocalModel
        {
            await _realm.WriteAsync(tmpRealm =>
            {
                DeleteOldRecords(tmpRealm, tmpRealm.All<T>(), syncId);
            });
        }

        /// <summary>
        /// Must run inside a write transaction on the given realm. With syncId "B", an unmodified
        /// record tagged "A" is removed, a Modified record tagged "A" is kept, and every "B" record
        /// is kept.
        /// </summary>
        private void DeleteOldRecords<T>(Realm realm, IQueryable<T> query, string syncId)
            where T : RealmObject, ISyncLocalModel
        {
            query = query.Where(obj => obj.SyncId != syncId && !obj.Modified);

            realm.RemoveRange(query);
        }

        /// <summary>
        /// Picks the comment model by header type: warehouse documents use WHSComment, sales
        /// documents WHSSalesCommentLine and purchase documents WHSPurchaseCommentLine. Transfers
        /// return an empty string without a server call, and other types throw.
        /// </summary>
        public async Task<string> GetCommentsFor<HDR>(HDR header)
            where HDR : RealmObject, IDocumentHeader, new()
        {
            switch (header)
            {
                case ReceiptHeader _:
                    return await GetCommentsFor<HDR, WHSComment>(header);

                case ShipmentHeader _:
                    return await GetCommentsFor<HDR, WHSComment>(header);

                case PickHeader _:
                    return await GetCommentsFor<HDR, WHSComment>(header);

                case PutAwayHeader _:
                    return await GetCommentsFor<HDR, WHSComment>(header);

                case MovementHeader _:
                    return await GetCommentsFor<HDR, WHSComment>(header);
                
                case SalesOrderHeader _:
                    return await GetCommentsFor<HDR, WHSSalesCommentLine>(header);
                
                case SalesReturnHeader _:
                    return await GetCommentsFor<HDR, WHSSalesCommentLine>(header);
                
                case PurchaseOrderHeader _:
                    return await GetCommentsFor<HDR, WHSPurchaseCommentLine>(header);
                
                case PurchaseReturnHeader _:
                    return await GetCommentsFor<HDR, WHSPurchaseCommentLine>(header);
                
                case InboundTransferHeader _:
                    return "";

                case OutboundTransferHeader _:
                    return "";

                default:
                    throw new Exception("Se han intentado descargar líneas de un tipo de documento no soportado");
            }
        }

        /// <summary>
        /// Reads one page of at most 1000 comments filtered only by document number, with no
        /// FilterType set, and joins them in LineNo order with "\n"; comments 20 "B" and 10 "A"
        /// give "A\nB".
        /// </summary>
        private async Task<string> GetCommentsFor<HDR, NV>(HDR header)
            where HDR : RealmObject, IDocumentHeader, new()
            where NV : class, ISyncCommentModel
        {
            var service = new NavODataService<NV>();

            var filters = new List<ODataFilter>()
            {
                new ODataFilter() {Field = "No", Value = header.No}
            };

            var comments = await service.GetPage(1, filters, 1000);

            return string.Join("\n",
                comments.PageData.OrderBy(cl => cl.LineNo).Select(cl => cl.Comment).ToList());
        }

        #endregion
    }
}
