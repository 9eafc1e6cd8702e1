using System;
using System.Linq;
using System.Collections.Generic;
using Realms;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;

namespace Warehouse.Helpers
{
    public class DocumentLineHelper<HDR, LN>
        where HDR : RealmObject, IDocumentHeader, new()
        where LN : RealmObject, IDocumentLine, new()
    {
        readonly Realm _realm = Realm.GetInstance(App.RealmConfig);

        /// <summary>
        /// Finds the parent document header for the given line.
        /// </summary>
        public HDR GetDocumentHeader(LN line)
        {
            return _realm.All<HDR>().FirstOrDefault(doc => doc.No == line.No && doc.LocationCode == line.LocationCode);
        }

        /// <summary>
        /// Tells if a tracking (serial/lot) can be applied to a line.
        /// </summary>
        public bool CanApplyTracking(LN line, string serialNo, string lotNo)
        {
            if (line == null)
                return false;

            // Null and empty are treated as the same value on both sides, so a line with no serial
            // matches a request with no serial.
            var lineSerialNo = line.SerialNo ?? "";
            var lineLotNo = line.LotNo ?? "";

            if (serialNo == null)
                serialNo = "";

            if (lotNo == null)
                lotNo = "";

            // An empty selected quantity lets the line take another serial as long as the serial
            // is not locked. Once any quantity is selected, the serial must match exactly.
            var checkSerialNos = lineSerialNo == serialNo || (line.SelectedQuantity == 0 && !line.LockedSerialNo);
            var checkLotNos = lineLotNo == lotNo || (line.SelectedQuantity == 0 && !line.LockedLotNo);

            return checkSerialNos && checkLotNos;
        }

        /// <summary>
        /// Creates a new subline for the given parent line.
        /// The sublines will be created with data from the parent line, but reset selection quantities and some related fields.
        /// </summary>
        public LN CreateSubline(LN line)
        {
            // The sort runs in memory after ToList, so the next number is taken from the highest
            // existing SublineNo. With no sublines it starts at 1. Gaps left by deleted sublines
            // are never reused.
            var lastSubline = _realm.All<LN>()
                .Where(subln => subln.ParentLineId == line.Id)
                .ToList()
                .OrderBy(subln => subln.SublineNo)
                .LastOrDefault();

            var maxNo = lastSubline?.SublineNo ?? 0;
            // CreateCopy keeps the source's SublineNo, so it has to be overwritten after the copy
            // is made.
            var subline = CreateCopy(line);
            subline.SublineNo = maxNo + 1;
            subline.ParentLineId = line.Id;

            return subline;
        }

        /// <summary>
        /// Creates a copy of the given line, but reset selection quantities and some related fields.
        /// </summary>
        public LN CreateCopy(LN line)
        {
            var guid = Guid.NewGuid();
            // A new Id makes this a separate record instead of overwriting the source. Selection
            // quantities and Completed keep their defaults, and Modified marks the copy as a local
            // change.
            var subline = new LN
            {
                Id = $"{guid}",
                ActionType = line.ActionType,
                IntDocType = line.IntDocType,
                BinCode = line.BinCode,
                Description = line.Description,
                ExpirationDate = line.ExpirationDate,
                IncludedInContainer = line.IncludedInContainer,
                IsContainer = line.IsContainer,
                ItemNo = line.ItemNo,
                LineNo = line.LineNo,
                LocationCode = line.LocationCode,
                LotNo = line.LotNo,
                No = line.No,
                QuestionnaireCode = line.QuestionnaireCode,
                QuestionnaireStatus = QuestionnaireStatus.Unknown,
                QtyOutstanding = line.QtyOutstanding,
                QtyOutstandingBase = line.QtyOutstandingBase,
                QtyPerUnitOfMeasure = line.QtyPerUnitOfMeasure,
                MaxQuantity = line.MaxQuantity,
                SelectedBinCode = line.SelectedBinCode,
                SelectedLicensePlateId = line.SelectedLicensePlateId ?? "",
                SerialNo = line.SerialNo,
                Sorting = line.Sorting,
                SublineNo = line.SublineNo,
                UnitOfMeasureCode = line.UnitOfMeasureCode,
                UsingBaseUnitOfMeasure = line.UsingBaseUnitOfMeasure,
                VariantCode = line.VariantCode,
                Modified = true
            };

            return subline;
        }

        /// <summary>
        /// Checks if there's at least one subline for the given line.
        /// </summary>
        public bool HasSublines(LN line)
        {
            return GetSublinesQuery(line).Any();
        }

        /// <summary>
        /// Checks if there's at least one subline with a license plate selected.
        /// </summary>
        public bool HasLicensePlateSublines(LN line)
        {
            if (line == null)
                return false;

            var query = GetSublinesQuery(line);
            return query.Any(ln => ln.SelectedLicensePlateId != null && ln.SelectedLicensePlateId != "");
        }

        /// <summary>
        /// Checks serial number assignment.
        /// Whenever a line has a serial number assigned (given this same serial number is no in use) and has an assigned quantity,
        /// there should not be lines for the same item and action, whose serial number is empty.
        /// </summary>
        public bool IsSerialNumberAlreadyAssigned(LN line)
        {
            // If we assigned the serial number to this line and this line
            // has a quantity assigned, we assume the serial number is used.
            // In this case we also need to check if there's no other line whose serial number is empty,
            // since this line will consume the unit and is no longer available to be selected with empty serial number.
            if (string.IsNullOrEmpty(line.SerialNo))
                return false;

            // The parent is excluded as well as the line itself, so a subline does not clash with
            // the parent it was copied from. The search covers every location, because only No,
            // item, action and serial are compared.
            return _realm.All<LN>()
                .Where(ln =>
                    ln.No == line.No
                    && ln.Id != line.Id
                    && ln.Id != line.ParentLineId
                    && ln.ItemNo == line.ItemNo
                    && ln.ActionType == line.ActionType
                    && ln.SerialNo == line.SerialNo)
                .ToList()
                // Every match is checked, so the serial counts as used when any match has quantity.
                .Any(ln => ln.SelectedQuantity > 0);
        }

        /// <summary>
        /// Finds in the given collection the parent line of the given subline.
        /// The parameter lines can be null. In this case, it will only search in the database.
        /// </summary>
        public LN GetParentFor(LN line, ICollection<LN> lines)
        {
            if (string.IsNullOrEmpty(line?.ParentLineId))
                return null;

            if (lines == null)
                lines = new List<LN>();

            // The caller's collection is searched first so unsaved in-memory lines take priority
            // over the stored record with the same Id.
            var parent = lines.FirstOrDefault(ln => ln.Id == line.ParentLineId);

            if (parent == null)
                parent = _realm.Find<LN>(line.ParentLineId);

            return parent;
        }

        /// <summary>
        /// Calculates the outstanding quantity value that should be assigned to a re-created subline.
        /// Match quantities and assign any missing difference to it.
        /// </summary>
        public decimal GetOutstandingQuantityForSubline(LN subline)
        {
            var qtyOutstanding = subline.QtyOutstanding;
            var qtyInSublines = _realm.All<LN>()
                .Where(sl => sl.ParentLineId == subline.ParentLineId)
                .ToList()
                .Sum(sl => sl.SelectedQuantity);

            // Example: outstanding 10, sublines under the parent selected 3 and 4 (this one's 4),
            // so the result is 10 - 7 + 4 = 7. This subline's own selection is added back because
            // the sum over the parent's sublines already counts it.
            return qtyOutstanding - qtyInSublines + subline.SelectedQuantity;
        }

        /// <summary>
        /// Calculates the total quantity selected in all sublines.
        /// </summary>
        public decimal GetQuantityInSublines(LN line)
        {
            return GetSublinesQuery(line)
                .ToList()
                .Sum(sl => sl.SelectedQuantity);
        }

        /// <summary>
        /// Calculates the total quantity selected (using selected unit of measure) in all sublines.
        /// </summary>
        public decimal GetQuantityBaseInSublines(LN line)
        {
            return GetSublinesQuery(line)
                .ToList()
                .Sum(sl => sl.SelectedQuantityBase);
        }

        /// <summary>
        /// Returns the query that can be used to select all sublines related to the given line.
        /// </summary>
        public IQueryable<LN> GetSublinesQuery(LN parentLine)
        {
            return _realm.All<LN>().Where(ln => ln.ParentLineId == parentLine.Id);
        }

        /// <summary>
        /// Updates a Completed flag of the given line (or its parent, if it has one).
        /// The flag is marked as completed when either selected quantity (open or base) is equal or greater than outstanding quantity (open or base)
        /// and vice-versa.
        /// </summary>
        public void UpdateCompletedStatus(LN line)
        {
            // The flag always lives on the top-level line. A subline's own quantities are ignored
            // and the parent's totals decide completion.
            var parentLine = string.IsNullOrEmpty(line.ParentLineId)
                ? line
                : _realm.Find<LN>(line.ParentLineId);

            // A subline whose parent is no longer in the database is left unchanged.
            if (parentLine == null)
                return;

            // Either unit is enough to mark the line complete. Example: outstanding 2 boxes (24
            // base) with 24 base selected counts as complete even if the box quantity is still 1.
            var completed = parentLine.QtyOutstanding <= parentLine.SelectedQuantity
                || parentLine.QtyOutstandingBase <= parentLine.SelectedQuantityBase;

            UpdateCompletedStatus(line, completed);
        }

        /// <summary>
        /// Updates a Completed flag of the given line (or its parent, if it has one).
        /// </summary>
        public void UpdateCompletedStatus(LN line, bool completed)
        {
            var parentLine = string.IsNullOrEmpty(line.ParentLineId)
                ? line
                : _realm.Find<LN>(line.ParentLineId);

            if (parentLine == null)
                return;

            // Returning early when nothing changes avoids a write transaction. It also means
            // sublines whose flag has drifted are not resynchronised.
            if (parentLine.Completed == completed)
                return;

            var id = parentLine.Id;
            // Sublines are loaded before Write so the transaction only assigns flags. They are
            // read only when the parent's HasSublines flag is set.
            var sublines = parentLine.HasSublines
                ? _realm.All<LN>().Where(ln => ln.ParentLineId == id).ToList()
                : new List<LN>();

            _realm.Write(() =>
            {
                parentLine.Completed = completed;

                foreach (var subline in sublines)
                {
                    subline.Completed = completed;
                }
            });
        }

        /// <summary>
        /// Updates the questionnaire status of a line.
        /// </summary>
        public void UpdateQuestionnaireStatus(LN line)
        {
            if (line == null)
                return;

            var status = GetQuestionnaireStatus(line);

            _realm.Write(() =>
            {
                line.QuestionnaireStatus = status;
            });

            // This runs after the line's own write so parents and documents read the new status.
            UpdateQuestionnaireStatusForRelatedRecords(line);
        }

        QuestionnaireStatus GetQuestionnaireStatus(LN line)
        {
            if (string.IsNullOrEmpty(line.QuestionnaireCode))
                return QuestionnaireStatus.Ok;

            var qHelper = new QuestionnaireHelper();
            var requiredQuestions = qHelper.GetRequiredQuestionnaireLines(line);
            var answers = qHelper.GetQuestionnaireAnswers(line);

            foreach (var question in requiredQuestions)
            {
                var ans = answers.FirstOrDefault(a => a.QuestionnaireLineId == question.Id);

                if (ans == null || ans.IsEmpty)
                    return QuestionnaireStatus.RequiredPending;
            }

            // Sublines are only checked after the line's own required answers are complete, so
            // RequiredPending takes priority over RelatedRequiredPending.
            if (line.HasSublines)
            {
                foreach (var subline in GetSublinesQuery(line))
                {
                    if (subline.QuestionnaireStatus == QuestionnaireStatus.RequiredPending)
                        return QuestionnaireStatus.RelatedRequiredPending;
                }
            }

            return QuestionnaireStatus.Ok;
        }

        public void UpdateParentQuestionnaireStatus(LN line)
        {
            if (!line.IsSubline)
                return;

            var parent = GetParentFor(line, null);

            if (parent == null)
                return;

            // A pending subline on a parent marked Ok is recorded directly without recalculating.
            // In every other case the parent is recalculated fully, which reads every subline's
            // status.
            if (line.QuestionnaireStatus == QuestionnaireStatus.RequiredPending
                && parent.QuestionnaireStatus == QuestionnaireStatus.Ok)
            {
                _realm.Write(() =>
                {
                    parent.QuestionnaireStatus = QuestionnaireStatus.RelatedRequiredPending;
                });

                return;
            }

            UpdateQuestionnaireStatus(parent);
        }

        public void UpdateParentDocumentQuestionnaireStatus(LN line)
        {
            var doc = GetDocumentHeader(line);

            if (doc == null)
                return;

            // A document that has its own required answers pending stays pending whatever any
            // line's status is.
            if (doc.QuestionnaireStatus == QuestionnaireStatus.RequiredPending)
                return;

            // Unknown means not yet calculated, so it does not downgrade the document.
            if (doc.QuestionnaireStatus == QuestionnaireStatus.Ok
                && line.QuestionnaireStatus != QuestionnaireStatus.Ok && line.QuestionnaireStatus != QuestionnaireStatus.Unknown)
            {
                _realm.Write(() =>
                {
                    doc.QuestionnaireStatus = QuestionnaireStatus.RelatedRequiredPending;
                });

                return;
            }

            // The && binds tighter than ||, so an Unknown document is always recalculated, while
            // RelatedRequiredPending is recalculated only when this line is Ok.
            if (doc.QuestionnaireStatus == QuestionnaireStatus.Unknown
                || doc.QuestionnaireStatus == QuestionnaireStatus.RelatedRequiredPending
                && line.QuestionnaireStatus == QuestionnaireStatus.Ok)
            {
                doc.UpdateQuestionnaireStatus(false);

                return;
            }
        }

        /// <summary>
        /// Checks if the line's questionnaire status is unknown, which means that no questionnaire result has
        /// been calculated.
        /// If so, update the questionnaire.
        /// </summary>
        public void UpdateUnknownQuestionnaireStatus(LN line)
        {
            if (line == null || line.QuestionnaireStatus != QuestionnaireStatus.Unknown)
                return;

            UpdateQuestionnaireStatus(line);
        }

        public void UpdateQuestionnaireStatusForRelatedRecords(LN line)
        {
            if (line.IsSubline)
                UpdateParentQuestionnaireStatus(line);
            else
                UpdateParentDocumentQuestionnaireStatus(line);
        }

        /// <summary>
        /// Returns the query that can be used to select all lines that are children of the given license plate line.
        /// </summary>
        public IQueryable<LN> GetContentsQueryFor(LN licensePlateLine)
        {
            if (licensePlateLine == null || !licensePlateLine.IsContainer)
                return new List<LN>().AsQueryable();

            var lines = _realm.All<LN>()
                .Where(ln =>
                    ln.No == licensePlateLine.No
                    && ln.LocationCode == licensePlateLine.LocationCode
                    //check if the license plate id was selected to this line but note it's not necessarily registered as the line's container id
                    && ln.SelectedLicensePlateId == licensePlateLine.SerialNo
                );

            return lines;
        }

        /// <summary>
        /// Tells how many lines are children of the given license plate line.
        /// </summary>
        public int GetContentsCount(LN licensePlateLine)
        {
            if (licensePlateLine == null || !licensePlateLine.IsContainer)
                return 0;

            return GetContentsQueryFor(licensePlateLine).Count();
        }
    }
}
