/*
 * Runs the common operations on warehouse documents stored in Realm, for any pairing of a header
 * type and a line type, with lines tied to their header by matching No and LocationCode. A scanned
 * barcode is matched to a parent line or subline through a chain of ever looser searches; other
 * methods derive available and consumed quantities. The server side takes the order lock, then
 * download, then local edits that set Modified flags and fill the header's deletion lists, then
 * SendToServer, which sends those edits, clears them and downloads again. Unlocking drops unsent
 * edits. Questionnaire status and new license plate lines are also kept here and checked before
 * posting.
 */
using Acr.UserDialogs;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.LicensePlates;
using Warehouse.Models.Questionnaires;
using Warehouse.Resources;
using Warehouse.Services.Nav;
using Warehouse.Services.Sync;

namespace Warehouse.Helpers
{
    /// <summary>
    /// Helper class with common operations for documents, for example completing or overprocessing
    /// a document line
    /// </summary>
    /// <typeparam name="HDR">The document header type (for example, WithdrawalHeader)</typeparam>
    /// <typeparam name="LN">The document line type (for example, WithdrawalLine)</typeparam>
    public class DocumentHelper<HDR, LN>
        where HDR : RealmObject, IDocumentHeader, new()
        where LN : RealmObject, IDocumentLine, new()
    {
        /// <summary>
        /// Being static in a generic class, each header/line type pair has its own timestamp, so
        /// cleaning one document type does not throttle another.
        /// </summary>
        private static DateTime? _lastCleanUp;
        /// <summary>
        /// Every query and write in this helper goes through this one Realm instance, so Realm
        /// objects passed in must belong to a realm these writes can modify.
        /// </summary>
        private readonly Realm _realm = Realm.GetInstance(App.RealmConfig);
        private readonly ServicesHelper _services = App.ServicesHelper;


        /// <summary>
        /// Remove read buffer lines and license plate buffer lines that have been
        /// marked as deleted locally
        /// </summary>
        public void RemoveLinesPendingDeletion(HDR doc)
        {
            // Deletions are stored on the header as ServerEntryNo values, split between ordinary
            // read buffer lines and license plate lines; both are applied locally here.
            RemoveReadBufferLinesPendingDeletion(doc);
            RemoveLicensePlateBufferLinesPendingDeletion(doc);
        }


        /// <summary>
        /// Removes non-container lines whose ServerEntryNo appears in the header's DeletedLines,
        /// all within one write transaction.
        /// </summary>
        private void RemoveReadBufferLinesPendingDeletion(HDR doc)
        {
            // Returning early avoids opening a write transaction when there is nothing to delete.
            if (!doc.DeletedLines.Any()) return;
            _realm.Write(() =>
            {
                foreach (var entryNo in doc.DeletedLines)
                {
                    // The lookup uses ServerEntryNo and IsContainer only, across every stored line
                    // of type LN; IsContainer keeps a license plate line with the same entry
                    // number from being removed here.
                    var ln = _realm.All<LN>().FirstOrDefault(lin =>
                        lin.ServerEntryNo == entryNo && !lin.IsContainer);
                    
                    // Entry numbers with no matching local line, or a line already invalidated,
                    // are skipped quietly.
                    if (ln != null && ln.IsValid)
                    {
                        _realm.Remove(ln);
                    }
                }
            });
        }


        /// <summary>
        /// Same as the read buffer removal, but for container lines listed in DeletedLicensePlates.
        /// </summary>
        private void RemoveLicensePlateBufferLinesPendingDeletion(HDR doc)
        {
            if (!doc.DeletedLicensePlates.Any()) return;
            _realm.Write(() =>
            {
                foreach (var entryNo in doc.DeletedLicensePlates)
                {
                    var ln = _realm.All<LN>().FirstOrDefault(lin =>
                        lin.ServerEntryNo == entryNo && lin.IsContainer);

                    if (ln != null && ln.IsValid)
                    {
                        _realm.Remove(ln);
                    }
                }
            });
        }

        /// <summary>
        /// True when no parent line (ParentLineId null) for the barcode's item, variant and
        /// optional action is still incomplete; lot and serial are not compared, and a document
        /// with no such lines counts as completed.
        /// </summary>
        public bool IsQuantityForItemCompleted(HDR doc, Barcode barcode, string selectedAction = null)
        {
            var query = GetQueryFor(doc, barcode, selectedAction: selectedAction);
            return !query.Any(ln => ln.ParentLineId == null && !ln.Completed);
        }

        // Use this method to check if the user has completed the document
        // or if there are pending lines that should be processed prior to
        // posting the document. Note that this includes pending take/place too
        public bool IsDocCompleted(HDR doc)
        {
            // Starts from every incomplete line of the document; the location settings below can
            // narrow it to one action type.
            var lines = _realm.All<LN>().Where(ln =>
                ln.No == doc.No &&
                ln.LocationCode == doc.LocationCode &&
                ln.Completed == false);

            var location = _realm.Find<Location>(doc.LocationCode);
            // When the put-away location does not require a take, only Place lines must be
            // completed, so incomplete Take lines do not block the result; if the location is
            // missing locally, every incomplete line counts.
            if (doc is PutAwayHeader && location != null && !location.PutawayRequiresTake)
            {
                lines = lines.Where(ln => ln.ActionType == App.OptionLabels.Place);
            }

            // Likewise, a pick at a location that does not require place only needs its Take lines
            // completed.
            if (doc is PickHeader && location != null && !location.PickingRequiresPlace)
            {
                lines = lines.Where(ln => ln.ActionType == App.OptionLabels.Take);
            }

            return !lines.Any();
        }

        /// <summary>
        /// With matchTracking the barcode's lot and serial must both match exactly; otherwise only
        /// item and variant are compared.
        /// </summary>
        public bool ContainsItem(HDR doc, Barcode barcode, bool matchTracking = false, string selectedAction = null)
        {
            return GetQueryFor(doc, barcode, matchTracking, selectedAction).Any();
        }

        /// <summary>
        /// False for any document type other than Pick and PutAway, and when the document's
        /// location is not stored locally.
        /// </summary>
        public bool DocumentRequiresTakeAndPlace(HDR doc)
        {
            // Only PutAway and Pick
            if (doc.DocType != WarehouseDocType.Pick &&
                doc.DocType != WarehouseDocType.PutAway) return false;

            var location = _realm.Find<Location>(doc.LocationCode);
            if (location == null) return false;

            return doc.DocType switch
            {
                WarehouseDocType.PutAway => location.PutawayRequiresTake,
                WarehouseDocType.Pick => location.PickingRequiresPlace,
                _ => false,
            };
        }

        /// <summary>
        /// Deletes headers, and their lines and questionnaire answers, whose LocationCode matches
        /// no locally stored Location; runs at most once per hour per header/line type pair.
        /// </summary>
        public async Task CleanUpDocumentData()
        {
            if (_lastCleanUp.HasValue)
            {
                // Example: a cleanup at 10:00 makes a call at 10:45 return at once, while one at
                // 11:05 runs again.
                if ((DateTime.Now - _lastCleanUp.Value).TotalMinutes < 60) return;
            }

            await _realm.WriteAsync(tmpRealm =>
            {
                var locations = tmpRealm.All<Location>().ToList();

                var headers = tmpRealm.All<HDR>();
                foreach (var location in locations)
                {
                    // Each pass adds another exclusion, so after the loop the query holds only
                    // headers whose location is absent from every stored Location.
                    headers = headers.Where(hdr => hdr.LocationCode != location.Code);
                }

                foreach (var header in headers)
                {
                    // Lines and answers are removed before their header so the header's No,
                    // LocationCode and IntDocType can still be read for the filters.
                    tmpRealm.RemoveRange(tmpRealm.All<LN>().Where(ln =>
                        ln.No == header.No && ln.LocationCode == header.LocationCode));

                    tmpRealm.RemoveRange(tmpRealm.All<QuestionnaireAnswer>().Where(qa =>
                        qa.IntDocType == header.IntDocType && qa.LocationCode == header.LocationCode
                        && qa.DocumentNo == header.No));

                    tmpRealm.Remove(header);
                }
            });
            // Set only after the write completes; if it throws, the timestamp stays as it was and
            // the next call tries again.
            _lastCleanUp = DateTime.Now;
        }

        /// <summary>
        /// Returns how much of the complementary action is still free for this line: the quantity
        /// selected on the opposite action minus what other lines with this line's action already
        /// selected, for the same item, variant, lot and serial in this document.
        /// </summary>
        public decimal GetComplementaryAvailableQuantity(HDR doc, LN line)
        {
            // Get complementary action type
            if (string.IsNullOrEmpty(line.ActionType)) return decimal.Zero;
            // Take maps to Place and any other non-empty action maps to Take.
            var actionType = line.ActionType == App.OptionLabels.Take
                        ? App.OptionLabels.Place : App.OptionLabels.Take;

            decimal outstandingBase, countedBase, pending;
            // Get qty outstanding base
            var lines = _realm.All<LN>().Where(ln =>
                    ln.ItemNo == line.ItemNo
                    && ln.VariantCode == line.VariantCode
                    && ln.LotNo == line.LotNo
                    && ln.SerialNo == line.SerialNo
                    && ln.ActionType == actionType
                    && ln.HasSublines == false
                    && ln.No == doc.No
                    && ln.LocationCode == doc.LocationCode).ToList();
            // Each complementary line's SelectedQuantity is converted to this line's unit;
            // example: 2 units at QtyPerUnitOfMeasure 12 seen from a line at 6 gives 2*12/6 = 4.
            outstandingBase = lines.Sum(ln =>
            {
                // When either factor is zero or both are equal, the quantity is used unconverted,
                // which also avoids dividing by zero.
                var divider = line.QtyPerUnitOfMeasure == decimal.Zero ||
                    ln.QtyPerUnitOfMeasure == decimal.Zero;
                var qty = divider || ln.QtyPerUnitOfMeasure == line.QtyPerUnitOfMeasure ? ln.SelectedQuantity
                    : (ln.SelectedQuantity * ln.QtyPerUnitOfMeasure) / line.QtyPerUnitOfMeasure;
                return qty;
            });
            countedBase = lines.Sum(ln => ln.SelectedQuantityBase);

            // Second query: lines with this line's own action, excluding the line itself, whose
            // selections already use up the complementary quantity.
            lines = _realm.All<LN>().Where(ln =>
                    ln.ItemNo == line.ItemNo
                    && ln.VariantCode == line.VariantCode
                    && ln.LotNo == line.LotNo
                    && ln.SerialNo == line.SerialNo
                    && ln.ActionType == line.ActionType
                    && ln.HasSublines == false
                    && ln.No == doc.No
                    && ln.LocationCode == doc.LocationCode
                    && ln.Id != line.Id).ToList();
            pending = lines.Sum(ln =>
            {
                var divider = line.QtyPerUnitOfMeasure == decimal.Zero ||
                    ln.QtyPerUnitOfMeasure == decimal.Zero;
                var qty = divider || ln.QtyPerUnitOfMeasure == line.QtyPerUnitOfMeasure ? ln.SelectedQuantity
                    : (ln.SelectedQuantity * ln.QtyPerUnitOfMeasure) / line.QtyPerUnitOfMeasure;
                return qty;
            });
            var pendingBase = lines.Sum(ln => ln.SelectedQuantityBase);
            // Example: Take lines selected 10 and other Place lines selected 4 leave 6 for this
            // Place line; the result is negative when the others already exceed the complementary
            // total.
            return line.UsingBaseUnitOfMeasure ? countedBase - pendingBase : outstandingBase - pending;
        }

        // Returns the quantity with the item no + variant code + lot no + serial no
        // and the same bin and license plate id of the selected line
        public decimal GetConsumedQuantityBase(
            HDR doc, LN line, string binCode, string licensePlateId)
        {
            // Uses the line's action type, so only lines of the same action are summed.
            return GetConsumedQuantityBase(doc, line.ItemNo, line.VariantCode,
                line.LotNo, line.SerialNo, binCode, licensePlateId, line.ActionType);
        }


        // Same as previous function, but passes parameters instead of a line object
        public decimal GetConsumedQuantityBase(
            HDR doc, string itemNo, string variantCode, string lotNo,
            string serialNo, string binCode, string licensePlateId, string selectedAction)
        {
            // A null plate becomes an empty id, so it matches lines selected without a license
            // plate rather than every plate.
            if (licensePlateId == null) licensePlateId = "";
            var query = GetQueryFor(doc, itemNo, variantCode, lotNo, serialNo, selectedAction);

            // Filtering runs in memory after materialising the query; lines with sublines are
            // excluded, and SelectedBinCode and SelectedLicensePlateId must equal the given values
            // exactly before SelectedQuantityBase is summed.
            return query.ToList()
                .Where(ln => !ln.HasSublines && ln.SelectedLicensePlateId == licensePlateId)
                .ToList()
                .Where(ln => ln.SelectedBinCode == binCode)
                .Sum(ln => ln.SelectedQuantityBase);
        }

        /// <summary>
        /// Picks the parent line a scan should add to, trying pending lines first, then completed
        /// lines that still allow overprocessing, then any line with the barcode's exact tracking,
        /// and last any line of the item; the result is null only when no parent line is left to
        /// choose from.
        /// </summary>
        public LN FindFirstParentLineForBarcode(
            HDR doc, Barcode barcode, Bin selectedBin, LicensePlate selectedLicensePlate,
            bool strictTrackingMatch, bool allowMultipleBinsPerLine, string selectedAction)
        {
            // At least one of bin and license plate must be selected; with both missing the method
            // returns null.
            if (doc == null || barcode == null || selectedBin == null && selectedLicensePlate == null) return null;
            // Missing selections become empty strings so they compare against lines' empty bin
            // codes and plate ids.
            var selectedBinCode = selectedBin?.Code ?? "";
            var selectedLicensePlateId = selectedLicensePlate?.Id ?? "";
            // Sublines are excluded here; they are found through FindSublineForBarcode.
            var lines = GetQueryFor(doc, barcode, strictTrackingMatch, selectedAction)
                .Where(ln => ln.ParentLineId == null).ToList();

            var pendingLines = lines.Where(ln => !ln.Completed);
            var matchingLine = FindFirstLineForBarcode(pendingLines, barcode,
                selectedBin, selectedLicensePlate, strictTrackingMatch, allowMultipleBinsPerLine);

            // A pending match wins over every later stage, even when an overprocessed line would
            // match the bin better.
            if (matchingLine != null) return matchingLine;

            // If we couldn't find a suitable line in the pending lines, we will look for
            // a completed line with qty outstanding (overprocessing)
            // We will only check in matching item no and variant code lines because
            // the user will know the over-processed item but he may not know the
            // lot / serial no number (they may not even appear in the barcode)
            var overprocessedLines = lines.Where(ln => ln.Completed &&
                (ln.MaxQuantity) > (ln.QtyOutstanding) && BarcodeHelper.CanAddQuantityToLine(ln, barcode));

            matchingLine = FindFirstLineForBarcode(overprocessedLines, barcode,
                selectedBin, selectedLicensePlate, strictTrackingMatch, allowMultipleBinsPerLine);

            if (matchingLine != null) return matchingLine;


            // Exact lot and serial match regardless of completion, using the same preference order
            // as FindFirstLineForSelectedBin: selected bin and plate, selected bin, planned bin,
            // then any.
            var matchingTrackingLines = lines.Where(ln =>
                ln.LotNo == barcode.LotNo && ln.SerialNo == barcode.SerialNo);

            // At this point matchingLine is always null, so this is the first real assignment of
            // the fallback chain.
            matchingLine ??= matchingTrackingLines.FirstOrDefault(ln =>
                    ln.SelectedBinCode == selectedBinCode && ln.SelectedLicensePlateId == selectedLicensePlateId);

            matchingLine ??= matchingTrackingLines.FirstOrDefault(ln =>
                ln.SelectedBinCode == selectedBinCode);

            matchingLine ??= matchingTrackingLines.FirstOrDefault(ln =>
                ln.BinCode == selectedBinCode);

            matchingLine ??= matchingTrackingLines.FirstOrDefault();

            // If we couldn't find any line for the barcode we just return the first line
            // with the selected bin code and license plate id. That way we will create a
            // new line later outside this method. A lot or serial no the document doesn't
            // hold is never put beside an assigned one.
            if (barcode.HasLotOrSerialNo)
                lines = lines.Where(ln => !ln.LockedLotNo && !ln.LockedSerialNo).ToList();

            // Same bin and plate preference, now across all remaining item lines whatever their
            // tracking.
            matchingLine ??= lines.FirstOrDefault(ln =>
                ln.SelectedBinCode == selectedBinCode && ln.SelectedLicensePlateId == selectedLicensePlateId);

            matchingLine ??= lines.FirstOrDefault(ln =>
                ln.SelectedBinCode == selectedBinCode);

            matchingLine ??= lines.FirstOrDefault(ln =>
                           ln.BinCode == selectedBinCode);

            // Last resort: any remaining line; null only if the list is empty, including after the
            // locked lot/serial filter.
            matchingLine ??= lines.FirstOrDefault();

            return matchingLine;
        }

        // Checks in the matching item no and variant lines for the matching lot/serial no
        // and bin code. If we can't find anything and items with UoM bin from different lines
        // are not allowed, then return the first matching item line with 0 quantity
        private LN FindFirstLineForBarcode(
            IEnumerable<LN> lines, Barcode barcode, Bin selectedBin, LicensePlate selectedLicensePlate,
            bool strictTrackingMatch, bool allowMultipleBinsPerLine)
        {
            // When the barcode's tracking is still pending, lot and serial are not compared, so
            // every supplied line is a candidate.
            if (lines == null || barcode == null) return null;
            var matchingTrackingNoLines = barcode.TrackingPending
                ? lines : lines.Where(ln => ln.LotNo == barcode.LotNo && ln.SerialNo == barcode.SerialNo);

            var line = FindFirstLineForSelectedBin(matchingTrackingNoLines, selectedBin, selectedLicensePlate, allowMultipleBinsPerLine);

            // If we haven't found anything in the above query, and the barcode has lot or serial number,
            // maybe one of them is wrong in the barcode, so we do a more permissive check, where
            // first we will try again with lines that don't have the serial no locked. If we still have
            // not found a line, we will try with lines that don't have the lot no locked.
            // and finally we will return a line that doesn't have either locked.
            if (barcode.HasLotOrSerialNo && !strictTrackingMatch && line == null)
            {
                // The permissive searches start again from the full line list, not the
                // tracking-filtered one, and each runs only while no line has been found.
                if (!string.IsNullOrEmpty(barcode.SerialNo))
                {
                    // A serial number match is accepted only if the line's lot is not locked,
                    // since the barcode's lot may differ from it.
                    var lnsWithMatchingSerialNoLines = lines.Where(ln =>
                        ln.SerialNo == barcode.SerialNo && !ln.LockedLotNo);
                    line ??= FindFirstLineForSelectedBin(lnsWithMatchingSerialNoLines, selectedBin, selectedLicensePlate, allowMultipleBinsPerLine);
                }

                if (!string.IsNullOrEmpty(barcode.LotNo))
                {
                    // Symmetrically, a lot match is accepted only when the line's serial number is
                    // not locked.
                    var lnsWithMatchingLotNoLines = lines.Where(ln =>
                        ln.LotNo == barcode.LotNo && !ln.LockedSerialNo);
                    line ??= FindFirstLineForSelectedBin(lnsWithMatchingLotNoLines, selectedBin, selectedLicensePlate, allowMultipleBinsPerLine);
                }

                // Final permissive step ignores tracking entirely but keeps lines whose lot and
                // serial can both still be changed.
                var notLockedLines = lines.Where(ln => !ln.LockedLotNo && !ln.LockedSerialNo);
                line ??= FindFirstLineForSelectedBin(notLockedLines, selectedBin, selectedLicensePlate, allowMultipleBinsPerLine);
            }

            return line;
        }

        /// <summary>
        /// Chooses a line by bin and plate in falling preference, returning null when no line
        /// qualifies.
        /// </summary>
        private LN FindFirstLineForSelectedBin(
             IEnumerable<LN> lines, Bin selectedBin, LicensePlate selectedLicensePlate, bool allowMultipleBinsPerLine)
        {
            var line = default(LN);
            var selectedBinCode = selectedBin?.Code ?? "";
            var selectedLicensePlateId = selectedLicensePlate?.Id ?? "";

            // First choice: already selected in the same bin and with the same plate, so repeated
            // scans add to the same line.
            line ??= lines.FirstOrDefault(ln =>
                ln.SelectedBinCode == selectedBinCode && ln.SelectedLicensePlateId == selectedLicensePlateId);

            line ??= lines.FirstOrDefault(ln =>
                ln.SelectedBinCode == selectedBinCode);

            // Third choice: the line's planned bin matches but nothing has been selected on it
            // yet.
            line ??= lines.FirstOrDefault(ln =>
                ln.BinCode == selectedBinCode && ln.SelectedQuantity == decimal.Zero);

            // When one line may span several bins, any incomplete line will do; otherwise only an
            // untouched line with zero selected quantity, so quantities from different bins are
            // not mixed on one line.
            line ??= allowMultipleBinsPerLine
                ? lines.FirstOrDefault(ln => !ln.Completed)
                : lines.FirstOrDefault(ln => ln.SelectedQuantity == decimal.Zero);

            return line;
        }

        // Searches for the first line with the barcode selected bin code and license plate
        public LN FindSublineForBarcode(
            HDR doc, Barcode barcode, Bin selectedBin, LicensePlate selectedLicensePlate, string selectedAction = null)
        {
            // Sublines are matched with strict tracking (item, variant, lot and serial), and an
            // incomplete subline in the same bin and plate is preferred over a completed one.
            if (doc == null || barcode == null || selectedBin == null && selectedLicensePlate == null) return null;
            var lines = GetQueryFor(doc, barcode, true, selectedAction).Where(ln => ln.ParentLineId != null).ToList();
            var binCode = selectedBin?.Code ?? "";
            var licensePlateId = selectedLicensePlate?.Id ?? "";
            var matchingLine = lines.FirstOrDefault(ln =>
                ln.SelectedBinCode == binCode &&
                ln.SelectedLicensePlateId == licensePlateId && !ln.Completed);

            matchingLine ??= lines.FirstOrDefault(ln =>
                ln.SelectedBinCode == binCode &&
                ln.SelectedLicensePlateId == licensePlateId);

            return matchingLine;
        }

        private IQueryable<LN> GetQueryFor(HDR doc, Barcode barcode, bool matchTracking = false, string selectedAction = null)
        {

            // matchTracking decides whether lot and serial are compared or only item and variant.
            return matchTracking ?
                GetQueryFor(doc, barcode.ItemNo, barcode.VariantCode, barcode.LotNo, barcode.SerialNo, selectedAction) :
                GetQueryFor(doc, barcode.ItemNo, barcode.VariantCode, selectedAction);
        }

        private IQueryable<LN> GetQueryFor(HDR doc, string itemNo,
            string variantCode, string lotNo, string serialNo, string selectedAction = null)
        {
            // Lot and serial are compared for equality, so a barcode without a lot matches only
            // lines whose LotNo holds the same value.
            return
                GetQueryFor(doc, itemNo, variantCode, selectedAction)
                .Where(ln => ln.SerialNo == serialNo && ln.LotNo == lotNo);
        }

        private IQueryable<LN> GetQueryFor(
            HDR doc, string itemNo, string variantCode, string selectedAction = null)
        {
            var lines = GetQueryFor(doc)
                .Where(ln => ln.ItemNo == itemNo && ln.VariantCode == variantCode);

            // A null or empty action means lines of every action type are returned.
            if (!string.IsNullOrEmpty(selectedAction))
            {
                lines = lines.Where(ln => ln.ActionType == selectedAction);
            }
            return lines;
        }

        /// <summary>
        /// Base query of the whole helper: a line belongs to a header when both No and LocationCode
        /// match.
        /// </summary>
        public IQueryable<LN> GetQueryFor(HDR doc)
        {
            return _realm.All<LN>().Where(ln =>
                ln.No == doc.No && ln.LocationCode == doc.LocationCode);
        }

        /// <summary>
        /// Returns a materialised list so the lines can be changed afterwards inside a write
        /// transaction.
        /// </summary>
        private List<LN> GetModifiedLines(HDR doc)
        {
            var query = GetQueryFor(doc);
            return query.Where(ln => ln.Modified).ToList();
        }

        /// <summary>
        /// Toggles the lock: an unassigned document is locked without asking, while an assigned one
        /// goes through UnlockHeader, which asks only when there are unsent changes.
        /// </summary>
        public async Task LockUnlockUser(HDR doc)
        {
            if (string.IsNullOrEmpty(doc.AssignedUserId))
            {
                await LockHeader(doc, true);
            }
            else
            {
                await UnlockHeader(doc);
            }
        }

        public async Task<bool> LockHeader(HDR doc, bool force = false)
        {
            // Already locked by this user: nothing to do and the result is true.
            if (IsDocAssignedToCurrentUser(doc)) return true;
            if (!string.IsNullOrEmpty(doc.AssignedUserId))
            {
                AlertHelper.ShowError(WarehouseStrings.DocumentAssignedToADifferentUser);
                return false;
            }

            if (!force)
            {
                // Without force, the user must confirm; cancelling returns false with no server
                // call.
                if (!await UserDialogs.Instance.ConfirmAsync(
                       WarehouseStrings.AskLockDocument, WarehouseStrings.Lock,
                       WarehouseStrings.Accept, WarehouseStrings.Cancel))
                {
                    return false;
                }
            }

            var locked = false;
            try
            {
                UserDialogs.Instance.ShowLoading(WarehouseStrings.Loading);
                // locked is set straight after the server lock, so a later download failure still
                // returns true; DownloadDataFromServer shows its own error and does not throw.
                await _services.Lock<HDR>(doc);
                locked = true;
                await DownloadDataFromServer(doc, true);
            }
            catch (Exception ex)
            {
                AlertHelper.ShowError(ex.Message);
            }
            // Reached on success and failure alike, so the loading dialog is always hidden.
            UserDialogs.Instance.HideLoading();

            return locked;
        }

        /// <summary>
        /// Releases the server lock and discards local edits: modified flags and pending deletions
        /// are cleared before the document is downloaded again.
        /// </summary>
        public async Task<bool> UnlockHeader(HDR doc, bool force = false)
        {
            var unlocked = false;
            // Asking only when the header is modified lets an unchanged document unlock without a
            // prompt.
            if (doc.Modified && !force)
            {
                if (!await UserDialogs.Instance.ConfirmAsync(
                        WarehouseStrings.DiscardChangesMessage,
                        WarehouseStrings.DiscardChangesTitle,
                        WarehouseStrings.Yes, WarehouseStrings.No))
                {
                    return false;
                }
            }

            UserDialogs.Instance.ShowLoading(WarehouseStrings.Loading);
            try
            {
                // If the server unlock throws, the local flags and deletion lists are left
                // untouched and the error is shown.
                await _services.Unlock<HDR>(doc);
                unlocked = true;
                // Document has been unlocked, reset modified status
                // for lines and the document
                var qHelper = new QuestionnaireHelper();
                // Both lists are read before the write transaction so the loop only flips flags
                // inside it.
                var modifiedLines = GetModifiedLines(doc);
                var modifiedAnswers = qHelper.GetModifiedQuestionnaireAnswers(doc);
                _realm.Write(() =>
                {
                    foreach (var ln in modifiedLines) ln.Modified = false;
                    foreach (var qa in modifiedAnswers) qa.Modified = false;
                    // Clearing the deletion lists means locally deleted lines are not removed
                    // again after the download, so they come back from the server.
                    doc.DeletedLines.Clear();
                    doc.DeletedLicensePlates.Clear();
                    doc.Modified = false;
                    doc.NeedsRefresh = true;
                });
                // Refresh document data from server
                await DownloadDataFromServer(doc, true);
            }
            catch (Exception ex)
            {
                AlertHelper.ShowError(ex.Message);
            }
            UserDialogs.Instance.HideLoading();

            return unlocked;
        }

        public bool IsDocAssignedToCurrentUser(HDR doc)
        {
            // Only the assigned id is upper-cased and trimmed; example: an assigned " abc "
            // becomes "ABC" and matches a stored user id only if that id is exactly "ABC".
            var userId = AppSettings.ConnectionSettings.UserId;
            var assignedId = doc.AssignedUserId ?? "";
            assignedId = assignedId.ToUpper().Trim();
            return assignedId != "" && (userId == assignedId);
        }

        public async Task<bool> DownloadDataFromServer(HDR doc, bool force)
        {
            var downloaded = false;
            // A null document returns false rather than throwing.
            if (doc == null) return false;
            // If the document is assigned to the current user
            // or data has already been downloaded, we won't download again
            // but only if there are lines downloaded for the document
            if (!doc.NeedsRefresh && !force && doc.DataDownloaded &&
                ((GetQueryFor(doc).Count() != 0) || doc.LineCount == 0))
            {
                return true;
            }

            try
            {
                // The three requests run at the same time; a failure in any of them skips the flag
                // update below and the method returns false.
                await Task.WhenAll(new List<Task>()
                {
                    _services.UpdateDocument(doc),
                    _services.DownloadLinesFor(doc),
                    _services.DownloadQuestionnaireAnswersFor(doc)
                });
                // Lines that came back from the server but are still listed as deleted locally are
                // removed again, so unsent deletions stay applied after a refresh.
                RemoveLinesPendingDeletion(doc);
                _realm.Write(() =>
                {
                    doc.DataDownloaded = true;
                    doc.NeedsRefresh = false;
                });
                downloaded = true;
            }
            catch (Exception ex)
            {
                AlertHelper.ShowError(ex.Message);
            }

            return downloaded;
        }

        /// <summary>
        /// Sends local changes and optionally posts; the document is always downloaded again
        /// afterwards, and the result is true only if every send step succeeded.
        /// </summary>
        public async Task<bool> SendToServer(HDR doc, bool post, bool showLoadingDialog = true)
        {
            var sentWithErrors = false;

            if (showLoadingDialog)
            {
                UserDialogs.Instance.ShowLoading(WarehouseStrings.SendingData);
            }

            // The posting checks run before anything is sent, so a document that cannot be posted
            // sends nothing at all.
            if (post && !CanDocumentBePosted(doc, out string errorMessage))
            {
                if (showLoadingDialog) UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(errorMessage);
                return false;
            }

            // Collected before sending; only lines flagged Modified are sent.
            var lines = GetQueryFor(doc)
            .Where(ln => ln.Modified).ToList();

            Task alertTask = null;
            try
            {
                try
                {
                    // Send read buffer
                    await _services.DeleteReadBuffer(doc.DeletedLines);
                    // Deletions go out before the modified lines, and the order of the three
                    // awaits is kept because each must finish before the next starts.
                    await _services.DeleteLicensePlateBuffer(doc.DeletedLicensePlates);
                    await _services.Send(lines);

                    _realm.Write(() =>
                    {
                        // Cleared only after all three sends succeed; if one throws, the lists
                        // stay for the next attempt.
                        doc.DeletedLines.Clear();
                        doc.DeletedLicensePlates.Clear();
                        doc.Modified = false;
                        doc.NeedsRefresh = true;
                    });

                    if (AppSettings.QuestionnairesEnabled)
                    {
                        var qHelper = new QuestionnaireHelper();
                        var modifiedAnswers = qHelper.GetModifiedQuestionnaireAnswers(doc);
                        // Answers are sent after the lines and before posting, so a failed answer
                        // send also prevents the confirm below.
                        await _services.Send(modifiedAnswers);
                    }

                    // Confirm document
                    if (post)
                    {
                        // Posting happens last, after every change has been sent.
                        await _services.Confirm(doc);
                    }
                }
                catch (Exception ex)
                {
                    sentWithErrors = true;
                    // The alert is started but not awaited, so the download in the finally block
                    // runs while it is shown.
                    alertTask = UserDialogs.Instance.AlertAsync(ex.Message, WarehouseStrings.Error, WarehouseStrings.Accept);
                }
            }
            finally
            {
                // Runs on success and failure, replacing local data with the server's state.
                await DownloadDataFromServer(doc, true);

                if (sentWithErrors)
                {
                    // After a failure, lines tied to answers that are still modified are flagged
                    // again so the next send includes them.
                    CheckLinesWithModifiedQuestionnaireAnswers(doc);
                }
            }

            // Awaiting here keeps the method from returning until the user has closed the error
            // alert.
            if (alertTask != null) await alertTask;

            if (showLoadingDialog) UserDialogs.Instance.HideLoading();

            return !sentWithErrors;
        }

        /// <summary>
        /// Checks are applied in order, and the first failing one supplies errorMessage; null is
        /// returned with true.
        /// </summary>
        public bool CanDocumentBePosted(HDR doc, out string errorMessage)
        {
            if (AppSettings.LicensePlatesEnabled)
            {
                var newLicensePlates = GetNewLicensePlatesQuery(doc);
                // New license plate lines (container lines with LineNo 0) with zero selected
                // quantity block posting; AddLicensePlate creates them with zero when no bin is
                // given for a non-Take action.
                if (newLicensePlates.ToList().Any(ln => ln.SelectedQuantity == decimal.Zero))
                {
                    errorMessage = WarehouseStrings.AllNewLicencePlatesHaveNotBeenYetPlaced;
                    return false;
                }
            }

            if (AppSettings.QuestionnairesEnabled)
            {
                // An Unknown status is computed on the header first so the checks below see a real
                // value.
                if (doc.QuestionnaireStatus == QuestionnaireStatus.Unknown)
                    doc.UpdateQuestionnaireStatus(false);

                if (doc.QuestionnaireStatus == QuestionnaireStatus.RequiredPending)
                {
                    errorMessage = WarehouseStrings.MissingDocumentAnswers;
                    return false;
                }
                if (doc.QuestionnaireStatus == QuestionnaireStatus.RelatedRequiredPending)
                {
                    errorMessage = WarehouseStrings.MissingLineAnswers;
                    return false;
                }
            }

            errorMessage = null;
            return true;
        }


        // Lines whose linked questionnaire answers were modified and not sent
        // to the server are set to modified = true, so that they get sent
        // again together with their answers
        private void CheckLinesWithModifiedQuestionnaireAnswers(HDR doc)
        {
            // Answers with DocumentLineNo 0 are skipped; only answers linked to a line are
            // considered.
            var qLines = new QuestionnaireHelper().GetModifiedQuestionnaireAnswers(doc)
                .Where(qa => qa.DocumentLineNo != 0);

            int lineNo = 0;
            foreach (var qLine in qLines)
            {
                // Consecutive answers for the same line look the line up once; answers for the
                // same line that are not adjacent are simply checked again.
                if (qLine.DocumentLineNo != lineNo)
                {
                    lineNo = qLine.DocumentLineNo;

                    var docLine = _realm.All<LN>()
                        .FirstOrDefault(ln => ln.No == qLine.DocumentNo
                            && ln.LineNo == qLine.DocumentLineNo && ln.LocationCode == qLine.LocationCode);
                    // Each flagged line gets its own write transaction; lines already modified or
                    // not found locally are left alone.
                    if (docLine != null && !docLine.Modified)
                    {
                        _realm.Write(() => { docLine.Modified = true; });
                    }
                }
            }
        }

        /// <summary>
        /// Sets one of three statuses: RequiredPending when a required document question lacks an
        /// answer, else RelatedRequiredPending when a modified line has pending answers, else Ok.
        /// </summary>
        public void UpdateQuestionnaireStatus(HDR doc)
        {
            if (doc == null) return;

            var qHelper = new QuestionnaireHelper();
            // Without a questionnaire code the document-level check is skipped and only the lines
            // decide the status.
            if (!string.IsNullOrEmpty(doc.QuestionnaireCode))
            {
                var questions = qHelper.GetRequiredQuestionnaireLines(doc);
                var answers = qHelper.GetQuestionnaireAnswers(doc);

                foreach (var question in questions)
                {
                    var answer = answers.FirstOrDefault(ans => ans.QuestionnaireLineId == question.Id);
                    // An absent or empty answer to any required question is enough; the method
                    // stores the status and stops.
                    if (answer == null || answer.IsEmpty)
                    {
                        _realm.Write(() =>
                        {
                            doc.QuestionnaireStatus = QuestionnaireStatus.RequiredPending;
                        });
                        return;
                    }
                }
            }

            // Only modified lines are inspected, so a pending status on an unmodified line does
            // not affect the header.
            if (GetModifiedLines(doc).Any(ln =>
                ln.QuestionnaireStatus == QuestionnaireStatus.RequiredPending ||
                ln.QuestionnaireStatus == QuestionnaireStatus.RelatedRequiredPending))
            {
                _realm.Write(() =>
                {
                    doc.QuestionnaireStatus = QuestionnaireStatus.RelatedRequiredPending;
                });
                return;
            }

            _realm.Write(() =>
            {
                doc.QuestionnaireStatus = QuestionnaireStatus.Ok;
            });
        }

        public void UpdateUnknownQuestionnaireStatus(HDR doc)
        {
            // Leaves any already computed status as it is; only Unknown is recomputed.
            if (doc == null || doc.QuestionnaireStatus != QuestionnaireStatus.Unknown) return;
            UpdateQuestionnaireStatus(doc);

        }


        // Add a license plate line to the document lines
        public LN AddLicensePlate(HDR doc, LicensePlate licensePlate, string binCode)
        {
            // Returns null for a missing plate or when its plate type is not stored locally, and
            // adds nothing.
            if (licensePlate == null) return null;
            var plateType = _realm.Find<LicensePlateType>(licensePlate.LicensePlateTypeId);

            if (plateType == null) return null;


            var actionType = LicensePlateHelper.GetDefaultActionForDocType(doc.DocType);
            // Example: a Place with no bin gets 0, so posting stays blocked until a bin is chosen;
            // a Take, or any action with a bin, gets 1.
            var qtySelected = string.IsNullOrEmpty(binCode) &&
                actionType != App.OptionLabels.Take ? 0 : 1;

            // Description falls back from the item description to the type description, then to
            // the type id, skipping empty strings.
            var plateDescription = plateType.ItemDescription;
            plateDescription = string.IsNullOrEmpty(plateDescription) ?
                plateType.Description : plateDescription;
            plateDescription = string.IsNullOrEmpty(plateDescription) ?
                plateType.Id : plateDescription;

            // A new random Id makes each added plate a separate line, even for the same plate.
            var docBarcode = Guid.NewGuid();
            // LineNo 0 marks the line as new for GetNewLicensePlatesQuery, SerialNo carries the
            // plate id for GetLicensePlate, and Modified = true makes SendToServer include it.
            var newLine = new LN()
            {
                Id = $"{docBarcode}",
                IntDocType = doc.IntDocType,
                ActionType = actionType,
                BinCode = binCode ?? "",
                Description = plateDescription,
                IsContainer = true,
                ItemNo = plateType.ItemNo,
                LineNo = 0,
                LocationCode = doc.LocationCode,
                No = doc.No,
                QuestionnaireCode = "",
                QuestionnaireStatus = QuestionnaireStatus.Unknown,
                QtyOutstanding = decimal.One,
                QtyOutstandingBase = decimal.One,
                QtyPerUnitOfMeasure = decimal.One,
                SelectedBinCode = binCode ?? "",
                SelectedQuantity = qtySelected,
                SerialNo = licensePlate.Id,
                UnitOfMeasureCode = plateType.UnitOfMeasureCode ?? "",
                VariantCode = "",
                Modified = true,
            };
            var line = newLine;

            _realm.Write(() =>
            {
                _realm.Add(line);
            });

            return line;
        }

        /// <summary>
        /// Container lines with LineNo 0, the way AddLicensePlate creates them.
        /// </summary>
        public IQueryable<LN> GetNewLicensePlatesQuery(HDR doc)
        {
            return GetQueryFor(doc).Where(ln => ln.IsContainer && ln.LineNo == 0);
        }

        /// <summary>
        /// License plates are stored as container lines whose SerialNo holds the plate id, so that
        /// is the field matched here; null when the document has none.
        /// </summary>
        public LN GetLicensePlate(HDR doc, string licensePlateNo)
        {
            return GetQueryFor(doc).FirstOrDefault(
                ln => ln.IsContainer && ln.SerialNo == licensePlateNo);
        }
    }
}
