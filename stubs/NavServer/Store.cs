// Stand-in for the ERP back end's database: the seed in memory, the OData sets built from it, locks, buffers and posting (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace NavServer
{
    /// <summary>
    /// An error the ERP would raise; SOAP answers it as a fault, OData as an error body.
    /// </summary>
    public class NavFault : Exception
    {
        public NavFault(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// One of the eleven document types: its OData sets, its codes on the wire and which way its stock goes.
    /// </summary>
    public class DocKind
    {
        public static readonly string[] TypeNames = { "Receipt", "Shipment", "Activity", "SalesHeader", "PurchaseHeader", "OutboundTransfer", "InboundTransfer" };
        public static readonly string[] ActivityNames = { "_blank_", "Put_away", "Pick", "Movement", "Invt_Put_away", "Invt_Pick", "Invt_Movement" };

        public string Name, Headers, Lines, Tracking;
        public int IntDocType, BcType, Subtype, Flow;

        public string TypeName => TypeNames[BcType];
        public string Title => System.Text.RegularExpressions.Regex.Replace(Name, "(?<=[a-z])(?=[A-Z])", " ").Replace("Put Away", "Put-away");
        public bool Activity => BcType == 2;
        public bool Basic => BcType >= 3;
        public string QtyField => Flow > 0 ? "QtyToReceive" : Flow < 0 ? "QtyToShip" : "QtyToHandle";
        public string DoneField => Flow > 0 ? "QtyReceived" : Flow < 0 ? "QtyShipped" : "QtyHandled";
        public string CommentSet => Name.StartsWith("Sales") ? "WHSSalesCommentLines" : Name.StartsWith("Purchase") ? "WHSPurchaseCommentLines" : BcType >= 5 ? null : "WHSComments";
    }

    public class Store
    {
        public static readonly DocKind[] Kinds =
        {
            Kind("Receipt", "WHSReceiptHeaders", "WHSReceiptLines", "WHSReceiptTracking", 0, 0, 0, 1),
            Kind("Shipment", "WHSShipmentHeaders", "WHSShipmentLines", "WHSShipmentTracking", 1, 1, 0, -1),
            Kind("PutAway", "WHSPutAwayHeaders", "WHSPutAwayLines", null, 2, 2, 0, 0),
            Kind("Pick", "WHSPickHeaders", "WHSPickLines", null, 3, 2, 0, 0),
            Kind("Movement", "WHSMovementHeaders", "WHSMovementLines", null, 4, 2, 0, 0),
            Kind("SalesOrder", "WHSSalesOrders", "WHSSalesOrderLines", "WHSSalesOrderTracking", 5, 3, 1, -1),
            Kind("SalesReturn", "WHSSalesReturns", "WHSSalesReturnLines", "WHSSalesReturnTracking", 6, 3, 5, 1),
            Kind("PurchaseOrder", "WHSPurchaseOrders", "WHSPurchaseOrderLines", "WHSPurchaseOrderTracking", 7, 4, 1, 1),
            Kind("PurchaseReturn", "WHSPurchaseReturns", "WHSPurchaseReturnLines", "WHSPurchaseReturnTracking", 8, 4, 5, -1),
            Kind("OutboundTransfer", "WHSOutboundTransferOrders", "WHSOutboundTransferOrderLines", "WHSOutboundTransferOrderTracking", 9, 5, 0, -1),
            Kind("InboundTransfer", "WHSInboundTransferOrders", "WHSInboundTransferOrderLines", "WHSInboundTransferOrderTracking", 10, 6, 0, 1),
        };

        public static readonly string[] Pages = { "WHSReadBuffer", "WHSReclassBuffer", "WHSInventoryBuffer", "WHSLicensePlateBuffer", "WHSQuestionnaireAnswer" };

        /// <summary>
        /// One lock over the whole store makes every query and change run one after another. The
        /// ERP's database locks only the tables and records a transaction touches.
        /// </summary>
        private readonly object _gate = new object();
        private readonly Dictionary<string, Func<string, IEnumerable<JsonObject>>> _sets = new Dictionary<string, Func<string, IEnumerable<JsonObject>>>(StringComparer.OrdinalIgnoreCase);
        private JsonObject _db;

        /// <summary>
        /// What the printing methods were asked to print, one line a job, oldest first.
        /// </summary>
        public List<string> PrintJobs { get; } = new List<string>();

        public Store(string dataFile)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            _db = JsonNode.Parse(File.ReadAllText(dataFile), null, options).AsObject();
            var buffers = new JsonObject();
            foreach (var page in Pages)
                buffers[page] = new JsonArray();
            _db["Buffers"] = buffers;
            _db["Counters"] = new JsonObject();
            foreach (var list in new[] { "Stock", "LicensePlates", "Locations", "Users" })
                _db[list] ??= new JsonArray();

            _sets["WHSLocations"] = _ => Arr(_db, "Locations").SelectMany(l => Arr(l, "Users").Select(u => Location(l, S(u))));
            foreach (var plain in new[] { "WHSBins", "WHSItems", "WHSItemVariants", "WHSItemIdentifiers", "WHSLicensePlateTypes", "WHSLicensePlateSpecifications",
                "WHSQuestionnaireHeaders", "WHSQuestionnaireLines", "WHSComments", "WHSSalesCommentLines", "WHSPurchaseCommentLines" })
                _sets[plain] = _ => Arr(_db, plain).Select(Clone);
            _sets["WHSItemReferences"] = _ => Arr(_db, "ItemReferences").Select(Clone);
            _sets["WHSItemCrossReferences"] = _sets["WHSItemReferences"];
            _sets["WHSBinContents"] = _ => BinContents(true);
            _sets["WHSItemStock"] = _ => BinContents(false);
            _sets["WHSLicensePlates"] = _ => Arr(_db, "LicensePlates").Select(PlateRow);
            _sets["WHSLicensePlateContents"] = _ => PlateContents();
            _sets["WHSLicensePlateLines"] = _ => Buffer("WHSLicensePlateBuffer").Select(PlateLine);
            _sets["WHSQuestionnaireAnswer"] = _ => Buffer("WHSQuestionnaireAnswer").Select(Answer);
            _sets["WHSReclassBuffer"] = _ => Buffer("WHSReclassBuffer").Select(Show);
            _sets["WHSReadBuffer"] = _ => Buffer("WHSReadBuffer").Select(Show);
            _sets["WHSInventoryLines"] = _ => FreeCounts();
            _sets["WHSAssignedWhsInventory"] = _ => AssignedCounts("WHSAssignedWhsInventory");
            _sets["WHSAssignedItemInventory"] = _ => AssignedCounts("WHSAssignedItemInventory");
            foreach (var kind in Kinds)
            {
                _sets[kind.Headers] = _ => Docs(kind).Select(doc => Header(kind, doc));
                _sets[kind.Lines] = _ => Docs(kind).SelectMany(doc => LineRows(kind, doc, false));
                if (kind.Tracking != null)
                    _sets[kind.Tracking] = _ => Docs(kind).SelectMany(doc => LineRows(kind, doc, true));
            }
        }

        #region Settings and users

        public string CompanyName => S(_db, "Company");
        public int CompatibilityVersion => I(_db, "CompatibilityVersion");
        public string Features => _db["Features"]?.ToJsonString() ?? "";
        public string PrintingOptions => _db["PrintingOptions"]?.ToJsonString() ?? "";
        public string OptionLabels => S(_db, "OptionLabels");
        public JsonArray Environments => Lock(() => (JsonArray)(_db["Environments"] ?? new JsonArray()).DeepClone());

        public bool IsCompany(string name)
        {
            // Some URI parsers drop a trailing dot of a path segment, so the name is matched without it.
            return name != null && Eq(name.TrimEnd('.'), CompanyName.TrimEnd('.'));
        }

        /// <summary>
        /// The user id (upper-cased user name) for a user name and password of the seed, or null.
        /// </summary>
        public string CheckUser(string name, string password)
        {
            var user = Arr(_db, "Users").FirstOrDefault(u => Eq(S(u, "UserName"), name));
            // A null password skips the password check, so any user name in the seed is accepted.
            // The ERP itself checks the credentials of every request.
            return user != null && (password == null || S(user, "Password") == password) ? S(user, "UserName").ToUpperInvariant() : null;
        }

        #endregion

        #region OData sets

        public bool HasSet(string name) => _sets.ContainsKey(name);

        /// <summary>
        /// The rows of an entity set as fresh objects (the caller may keep them), or null for an unknown set.
        /// </summary>
        public List<JsonObject> Query(string set, string user)
        {
            return Lock(() => _sets.TryGetValue(set, out var rows) ? rows(user).ToList() : null);
        }

        private JsonObject Location(JsonNode location, string user)
        {
            var row = Clone(location);
            row.Remove("Users");
            row["UserId"] = user.ToUpperInvariant();
            return row;
        }

        private IEnumerable<JsonObject> BinContents(bool perBin)
        {
            // Stock is kept in base units per bin and licence plate; bin contents add up the plates of a bin, item stock the bins of a location.
            return Arr(_db, "Stock").GroupBy(s => string.Join("\u0001", S(s, "LocationCode"), perBin ? S(s, "BinCode") : "", S(s, "ItemNo"), S(s, "VariantCode"), S(s, "LotNo"), S(s, "SerialNo")).ToUpperInvariant())
                .Select(g =>
                {
                    var first = g.First();
                    var item = Item(S(first, "ItemNo"));
                    var quantity = g.Sum(s => D(s, "Quantity"));
                    return new JsonObject
                    {
                        ["LocationCode"] = S(first, "LocationCode"), ["BinCode"] = perBin ? S(first, "BinCode") : "", ["ItemNo"] = S(first, "ItemNo"),
                        ["VariantCode"] = S(first, "VariantCode"), ["UnitOfMeasureCode"] = S(item, "BaseUnitOfMeasure"), ["QuantityPerUnitOfMeasure"] = 1,
                        ["Description"] = S(item, "Description1"), ["LotNo"] = S(first, "LotNo"), ["SerialNo"] = S(first, "SerialNo"),
                        ["Quantity"] = quantity, ["QuantityBase"] = quantity, ["IsContainer"] = B(item, "IsContainer"),
                        ["ExpirationDate"] = g.Select(s => S(s, "ExpirationDate")).FirstOrDefault(d => d != "") ?? "",
                    };
                }).Concat(perBin ? Arr(_db, "LicensePlates").Where(p => S(p, "BinCode") != "").Select(PlateInBin) : Enumerable.Empty<JsonObject>());
        }

        private JsonObject PlateInBin(JsonNode plate)
        {
            // A plate in a bin is itself a piece of its bin's contents: its container item, with the plate's number as serial number.
            var item = Item(S(PlateRow(plate), "ItemNo"));
            return new JsonObject
            {
                ["LocationCode"] = S(plate, "LocationCode"), ["BinCode"] = S(plate, "BinCode"), ["ItemNo"] = S(item, "No"), ["VariantCode"] = "",
                ["UnitOfMeasureCode"] = S(item, "BaseUnitOfMeasure"), ["QuantityPerUnitOfMeasure"] = 1, ["Description"] = S(item, "Description1"),
                ["LotNo"] = "", ["SerialNo"] = S(plate, "No"), ["Quantity"] = 1, ["QuantityBase"] = 1, ["IsContainer"] = true, ["ExpirationDate"] = "",
            };
        }

        private IEnumerable<JsonObject> PlateContents()
        {
            return Arr(_db, "Stock").Where(s => S(s, "LicensePlateId") != "").GroupBy(s => S(s, "LicensePlateId").ToUpperInvariant())
                .SelectMany(g => g.Select((s, i) =>
                {
                    var item = Item(S(s, "ItemNo"));
                    return new JsonObject
                    {
                        ["LineNo"] = (i + 1) * 10000, ["LicensePlateId"] = S(s, "LicensePlateId"), ["BinCode"] = S(s, "BinCode"), ["LocationCode"] = S(s, "LocationCode"),
                        ["ItemNo"] = S(s, "ItemNo"), ["Description"] = S(item, "Description1"), ["VariantCode"] = S(s, "VariantCode"), ["SerialNo"] = S(s, "SerialNo"),
                        ["LotNo"] = S(s, "LotNo"), ["Quantity"] = D(s, "Quantity"), ["UnitOfMeasureCode"] = S(item, "BaseUnitOfMeasure"),
                        ["QuantityPerUnitOfMeasure"] = 1, ["QuantityBase"] = D(s, "Quantity"), ["IsContainer"] = B(item, "IsContainer"),
                    };
                }));
        }

        private JsonObject PlateRow(JsonNode plate)
        {
            var row = Clone(plate);
            var type = Arr(_db, "WHSLicensePlateTypes").FirstOrDefault(t => Eq(S(t, "Code"), S(plate, "LicensePlateTypeId")));
            row["ItemNo"] = S(type, "ItemNo");
            row["BinCode"] = S(plate, "BinCode");
            // A plate holding nothing is an empty one, offered when a new plate is needed.
            row["InEmptyBin"] = !Arr(_db, "Stock").Any(s => Eq(S(s, "LicensePlateId"), S(plate, "No")));
            return row;
        }

        private JsonObject PlateLine(JsonNode entry)
        {
            return new JsonObject
            {
                ["No"] = S(entry, "DocNo"), ["ItemNo"] = S(entry, "ItemNo"), ["Description"] = S(entry, "Description"), ["LocationCode"] = S(entry, "LocationCode"),
                ["BinCode"] = S(entry, "BinCode"), ["SerialNo"] = S(entry, "LicensePlateId"), ["EntryNoGuid"] = S(entry, "EntryNoGuid"),
                ["IntDocType"] = I(entry, "IntDocType"), ["ServerEntryNo"] = I(entry, "ServerEntryNo"), ["HasContents"] = B(entry, "HasContents"),
            };
        }

        private JsonObject Answer(JsonNode entry)
        {
            // Dates and times are DateTime on the app's side: an empty one goes out as the year 1, which the app reads as no value.
            var row = Show(entry);
            var date = S(entry, "DateValue");
            var time = S(entry, "TimeValue");
            time = time.Length >= 8 ? time.Substring(0, 8) : "";
            row["DateValue"] = date.Length >= 10 && string.CompareOrdinal(date, "1753") > 0 ? date.Substring(0, 10) + "T00:00:00" : "0001-01-01T00:00:00";
            row["TimeValue"] = time != "" && time != "00:00:00" ? time : "0001-01-01T00:00:00";
            return row;
        }

        private IEnumerable<JsonObject> FreeCounts()
        {
            var assigned = new HashSet<string>(Arr(_db, "WHSAssignedWhsInventory").Concat(Arr(_db, "WHSAssignedItemInventory")).Select(CountKey), StringComparer.OrdinalIgnoreCase);
            return Buffer("WHSInventoryBuffer").Where(e => !assigned.Contains(S(e, "EntryNoGuid"))).Select(e =>
            {
                var row = Show(e);
                row["QuantityVerified"] = D(e, "Quantity");
                row["BatchLineNo"] = 0;
                row["LineNo"] = 0;
                return row;
            });
        }

        private IEnumerable<JsonObject> AssignedCounts(string set)
        {
            return Arr(_db, set).Select(line =>
            {
                var row = Clone(line);
                var entry = Buffer("WHSInventoryBuffer").FirstOrDefault(e => Eq(S(e, "EntryNoGuid"), CountKey(line)));
                row["EntryNoGuid"] = CountKey(line);
                row["ServerEntryNo"] = I(entry, "ServerEntryNo");
                row["QuantityVerified"] = D(entry, "Quantity");
                return row;
            });
        }

        private static string CountKey(JsonNode line)
        {
            return $"{S(line, "JournalTemplateName")}_{S(line, "JournalBatchName")}_{I(line, "BatchLineNo")}_{S(line, "LotNo")}_{S(line, "SerialNo")}";
        }

        #endregion

        #region Documents

        private class Segment
        {
            public JsonObject Line, Track;
            public string Lot, Serial, DefaultId;
            public decimal Quantity, Handled;
            public decimal Outstanding => Quantity - Handled;
        }

        private IEnumerable<JsonObject> Docs(DocKind kind) => Arr(_db["Documents"], kind.Name).Cast<JsonObject>();

        private static IEnumerable<JsonObject> Lines(JsonNode doc) => Arr(doc, "Lines").Cast<JsonObject>();

        private static int DocIntType(DocKind kind, JsonNode doc)
        {
            var type = I(doc, "IntType");
            return kind.Activity && type >= 4 ? kind.IntDocType + 9 : kind.IntDocType;
        }

        /// <summary>
        /// The parts of a line the app handles separately: an activity line is one part; other lines have one part per
        /// tracking line (lot or serial given in advance) and one for what is left untracked.
        /// </summary>
        private static List<Segment> Segments(DocKind kind, JsonNode doc, JsonObject line)
        {
            var id = $"{S(doc, "No")}:{I(line, "LineNo")}";
            if (kind.Activity)
                return new List<Segment> { new Segment { Line = line, Lot = S(line, "AssignedLotNo") + S(line, "LotNo"), Serial = S(line, "AssignedSerialNo") + S(line, "SerialNo"), DefaultId = id, Quantity = D(line, "Quantity"), Handled = D(line, "QtyHandled") } };
            var tracks = Arr(line, "Tracking").Cast<JsonObject>().ToList();
            var segments = tracks.Select(t => new Segment { Line = line, Track = t, Lot = S(t, "LotNo"), Serial = S(t, "SerialNo"), Quantity = D(t, "Quantity"), Handled = D(t, "QtyHandled") }).ToList();
            segments.Add(new Segment { Line = line, Lot = S(line, "AssignedLotNo"), Serial = S(line, "AssignedSerialNo"), Quantity = D(line, "Quantity") - tracks.Sum(t => D(t, "Quantity")), Handled = D(line, "QtyHandled") });
            segments.ForEach(s => s.DefaultId = $"{id}:{s.Lot}:{s.Serial}");
            return segments;
        }

        /// <summary>
        /// The part of a line a buffer entry belongs to: by the line id it was sent with, else by its lot or serial.
        /// </summary>
        private static Segment Match(List<Segment> segments, JsonNode entry)
        {
            return segments.FirstOrDefault(s => Eq(s.DefaultId, S(entry, "EntryNoGuid")))
                ?? segments.FirstOrDefault(s => s.Track != null && ((s.Lot != "" && Eq(s.Lot, S(entry, "LotNo"))) || (s.Serial != "" && Eq(s.Serial, S(entry, "SerialNo")))))
                ?? segments.Last();
        }

        private static bool IsParentEntry(List<Segment> segments, JsonNode entry)
        {
            return I(entry, "SublineNo") == 0 && segments.Any(s => Eq(s.DefaultId, S(entry, "EntryNoGuid")));
        }

        private bool Belongs(JsonNode entry, DocKind kind, JsonNode doc)
        {
            return Eq(S(entry, "Type"), kind.TypeName) && Eq(S(entry, "DocNo"), S(doc, "No"))
                && (!kind.Activity || Eq(S(entry, "ActivityType"), DocKind.ActivityNames[I(doc, "IntType")]))
                && (!kind.Basic || S(entry, "Subtype") == "" || Eq(S(entry, "Subtype"), "S" + kind.Subtype));
        }

        private JsonObject Header(DocKind kind, JsonObject doc)
        {
            var header = Clone(doc);
            header.Remove("Lines");
            foreach (var field in new[] { "Description", "AssignedUserId", "AssignmentDate", "AssignmentTime", "QuestionnaireCode" })
                header[field] = S(doc, field);
            var open = Lines(doc).Where(l => Segments(kind, doc, l).Any(s => s.Outstanding > 0)).ToList();
            header["LineCount"] = open.Count;
            if (kind.Activity)
            {
                header["TakeCount"] = open.Count(l => Eq(S(l, "ActionType"), "Take"));
                header["PlaceCount"] = open.Count(l => Eq(S(l, "ActionType"), "Place"));
            }
            header["Comment"] = kind.CommentSet != null && Arr(_db, kind.CommentSet).Any(c => Eq(S(c, "No"), S(doc, "No")));
            return header;
        }

        /// <summary>
        /// A document's line rows as the app reads them: each open part of a line, with what the buffer holds for it
        /// (the quantity read on the parent row, one extra row for each subline the device sent).
        /// </summary>
        private IEnumerable<JsonObject> LineRows(DocKind kind, JsonObject doc, bool tracking)
        {
            var entries = Buffer("WHSReadBuffer").Where(e => Belongs(e, kind, doc)).ToList();
            var rows = new List<JsonObject>();
            foreach (var line in Lines(doc))
            {
                var segments = Segments(kind, doc, line);
                var lineEntries = entries.Where(e => I(e, "LineNo") == I(line, "LineNo")).ToList();
                // The line sets list every segment, the tracking sets only those with an assigned lot or serial no.
                foreach (var segment in segments.Where(s => s.Outstanding > 0 && (!tracking || s.Track != null)))
                {
                    var parent = Row(kind, doc, segment);
                    var parentEntry = lineEntries.FirstOrDefault(e => I(e, "SublineNo") == 0 && Eq(S(e, "EntryNoGuid"), segment.DefaultId));
                    var sublines = lineEntries.Where(e => !IsParentEntry(segments, e) && Match(segments, e) == segment).ToList();
                    if (parentEntry != null)
                        Apply(kind, parent, parentEntry);
                    parent["TotalQtyRead"] = parentEntry != null && !B(parentEntry, "HasSublines") ? D(parentEntry, "Quantity") : sublines.Sum(e => D(e, "Quantity"));
                    rows.Add(parent);
                    foreach (var entry in sublines)
                    {
                        var row = Row(kind, doc, segment);
                        Apply(kind, row, entry);
                        row["EntryNoGuid"] = S(entry, "EntryNoGuid");
                        row["SublineNo"] = I(entry, "SublineNo");
                        row["TotalQtyRead"] = D(entry, "Quantity");
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        private static JsonObject Row(DocKind kind, JsonObject doc, Segment segment)
        {
            var row = Clone(segment.Line);
            row.Remove("Tracking");
            row.Remove("QtyHandled");
            row["No"] = S(doc, "No");
            row["LocationCode"] = S(doc, "LocationCode");
            row["QtyPerUnitOfMeasure"] = QtyPer(segment.Line);
            if (kind.Activity)
            {
                row["IntType"] = I(doc, "IntType");
                row["QtyOutstandingBase"] = segment.Outstanding * QtyPer(segment.Line);
            }
            else
            {
                row["AssignedLotNo"] = segment.Lot;
                row["AssignedSerialNo"] = segment.Serial;
                row["Quantity"] = segment.Quantity;
                row[kind.DoneField] = segment.Handled;
            }
            row["QtyOutstanding"] = segment.Outstanding;
            row["EntryNoGuid"] = "";
            row["ServerEntryNo"] = 0;
            row["SublineNo"] = 0;
            row["HasSublines"] = false;
            row[kind.QtyField] = 0;
            return row;
        }

        private static void Apply(DocKind kind, JsonObject row, JsonNode entry)
        {
            row["ServerEntryNo"] = I(entry, "ServerEntryNo");
            row[kind.QtyField] = D(entry, "Quantity");
            if (kind.Activity)
                row["QtyToHandleBase"] = D(entry, "QuantityBase");
            foreach (var (field, from) in new[] { ("SelectedBinCode", "BinCode"), ("SelectedLotNo", "LotNo"), ("SelectedSerialNo", "SerialNo"), ("SelectedLicensePlateId", "LicensePlateId") })
                row[field] = S(entry, from);
            row["UsingBaseUnitOfMeasure"] = B(entry, "UsingBaseUnitOfMeasure");
            row["HasSublines"] = B(entry, "HasSublines");
            if (S(entry, "ExpirationDate") != "")
                row["ExpirationDate"] = S(entry, "ExpirationDate");
        }

        #endregion

        #region WHSManagement

        /// <summary>
        /// Finds a document by its codes on the wire (type, subtype, activity type, number and, for basic documents, location).
        /// </summary>
        private (DocKind, JsonObject) FindDoc(int type, int subtype, int activityType, string no, string locationCode)
        {
            var name = type switch
            {
                0 => "Receipt",
                1 => "Shipment",
                2 => activityType switch { 1 or 4 => "PutAway", 2 or 5 => "Pick", 3 or 6 => "Movement", _ => null },
                3 => subtype == 1 ? "SalesOrder" : subtype == 5 ? "SalesReturn" : null,
                4 => subtype == 1 ? "PurchaseOrder" : subtype == 5 ? "PurchaseReturn" : null,
                5 => "OutboundTransfer",
                6 => "InboundTransfer",
                _ => null,
            };
            var kind = Kinds.FirstOrDefault(k => k.Name == name)
                ?? throw new NavFault($"Document type {type} (subtype {subtype}, activity type {activityType}) is not supported.");
            var doc = Docs(kind).FirstOrDefault(d => Eq(S(d, "No"), no) && (!kind.Activity || I(d, "IntType") == activityType)
                && (!kind.Basic || string.IsNullOrEmpty(locationCode) || Eq(S(d, "LocationCode"), locationCode)));
            if (doc == null)
                throw new NavFault($"{kind.Title} {no} does not exist.");
            return (kind, doc);
        }

        public void LockUnlock(string user, int type, int subtype, int activityType, string no, string locationCode, int lockUnlock)
        {
            Change(() =>
            {
                var (kind, doc) = FindDoc(type, subtype, activityType, no, locationCode);
                var assigned = S(doc, "AssignedUserId");
                if (assigned != "" && !Eq(assigned, user))
                    throw new NavFault($"{kind.Title} {no} is locked by user {assigned}.");
                if (lockUnlock != 0 && lockUnlock != 1)
                    throw new NavFault($"lockUnlock must be 0 (lock) or 1 (unlock), not {lockUnlock}.");
                var now = DateTime.UtcNow;
                doc["AssignedUserId"] = lockUnlock == 0 ? user : "";
                doc["AssignmentDate"] = lockUnlock == 0 ? now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : "";
                doc["AssignmentTime"] = lockUnlock == 0 ? now.ToString("HH:mm:ss", CultureInfo.InvariantCulture) : "";
            });
        }

        public void Print(string user, bool header, int type, int subtype, int activityType, string no, int lineNo, string option, int copies)
        {
            Lock(() =>
            {
                var (kind, doc) = FindDoc(type, subtype, activityType, no, null);
                if (!header && !Lines(doc).Any(l => I(l, "LineNo") == lineNo))
                    throw new NavFault($"Line {lineNo} of {kind.Title} {no} does not exist.");
                if (copies < 1)
                    throw new NavFault("The number of copies must be at least 1.");
                // Nothing is printed here. The job is only added to PrintJobs and written to the
                // console, where the ERP would send the document to a printer.
                var job = $"{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} {user} printed {copies} x {option ?? "default"} of {kind.Title} {no}" + (header ? "" : $" line {lineNo}");
                PrintJobs.Add(job);
                Console.WriteLine("NavServer: " + job);
                return 0;
            });
        }

        /// <summary>
        /// Posts (registers) what the read buffer holds for a document: quantities into its lines, stock into or out of
        /// the bins and licence plates; fully handled lines and documents go, the rest is released. All or nothing.
        /// </summary>
        public void Post(string user, int type, int subtype, int activityType, string no, string locationCode)
        {
            Change(() =>
            {
                var (kind, doc) = FindDoc(type, subtype, activityType, no, locationCode);
                var name = $"{kind.Title} {no}";
                var assigned = S(doc, "AssignedUserId");
                if (assigned != "" && !Eq(assigned, user))
                    throw new NavFault($"{name} is locked by user {assigned}.");
                CheckAnswers(kind, doc);
                var location = S(doc, "LocationCode");
                var read = Buffer("WHSReadBuffer");
                var entries = read.Where(e => Belongs(e, kind, doc)).ToList();
                var plates = Buffer("WHSLicensePlateBuffer").Where(e => Eq(S(e, "Type"), kind.TypeName) && Eq(S(e, "DocNo"), no)).ToList();
                foreach (var plate in plates.Where(p => S(p, "BinCode") != ""))
                    MovePlate($"{name}, licence plate {S(plate, "LicensePlateId")}", S(plate, "LicensePlateId"), location, S(plate, "BinCode"));
                var balance = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
                var toPost = entries.Where(e => !B(e, "HasSublines") && D(e, "Quantity") != 0).ToList();
                if (toPost.Count == 0 && plates.Count == 0)
                    throw new NavFault($"{name}: there is nothing to post.");
                foreach (var entry in toPost)
                {
                    var lineNo = I(entry, "LineNo");
                    var where = $"{name}, line {lineNo}";
                    var line = Lines(doc).FirstOrDefault(l => I(l, "LineNo") == lineNo) ?? throw new NavFault($"{where}: the line does not exist.");
                    var segment = Match(Segments(kind, doc, line), entry);
                    var quantity = D(entry, "Quantity");
                    var over = kind.Flow > 0 && segment.Track == null ? Math.Max(0, D(line, "MaxQtyWithOverReceipt") - D(line, "Quantity")) : 0;
                    if (quantity < 0 || quantity > segment.Outstanding + over)
                        throw new NavFault($"{where}: the quantity {quantity} is more than the outstanding quantity {segment.Outstanding}.");
                    var sign = kind.Flow != 0 ? kind.Flow : Eq(S(line, "ActionType"), "Take") ? -1 : 1;
                    var bin = S(entry, "BinCode") != "" ? S(entry, "BinCode") : S(line, "BinCode");
                    var lot = S(entry, "LotNo") != "" ? S(entry, "LotNo") : segment.Lot;
                    var serial = S(entry, "SerialNo") != "" ? S(entry, "SerialNo") : segment.Serial;
                    var baseQuantity = D(entry, "QuantityBase") > 0 ? D(entry, "QuantityBase") : quantity * QtyPer(line);
                    Handle(segment, quantity);
                    Stock(where, location, bin, S(entry, "LicensePlateId"), S(line, "ItemNo"), S(line, "VariantCode"), lot, serial, sign * baseQuantity, S(entry, "ExpirationDate"));
                    var key = $"{S(line, "ItemNo")} {S(line, "VariantCode")} {lot} {serial}".Trim();
                    balance[key] = balance.GetValueOrDefault(key) + sign * baseQuantity;
                    var counterpart = kind.Activity && ((kind.Name == "Pick" && !B(doc, "RequiresPlace")) || (kind.Name == "PutAway" && !B(doc, "RequiresTake")))
                        ? Lines(doc).Where(l => !Eq(S(l, "ActionType"), S(line, "ActionType")) && Eq(S(l, "ItemNo"), S(line, "ItemNo")) && Eq(S(l, "VariantCode"), S(line, "VariantCode"))
                            && D(l, "Quantity") > D(l, "QtyHandled")).OrderBy(l => Math.Abs(I(l, "LineNo") - lineNo)).FirstOrDefault()
                        : null;
                    if (counterpart != null)
                    {
                        // The side the document does not ask the user to handle follows the side the user handled.
                        Handle(Segments(kind, doc, counterpart)[0], quantity);
                        Stock($"{name}, line {I(counterpart, "LineNo")}", location, S(counterpart, "BinCode"), "", S(line, "ItemNo"), S(line, "VariantCode"), lot, serial, -sign * baseQuantity, "");
                        balance[key] -= sign * baseQuantity;
                    }
                }
                foreach (var pair in balance.Where(p => kind.Activity && p.Value != 0))
                    throw new NavFault($"{name}: the quantity taken of item {pair.Key} does not match the quantity placed ({Math.Abs(pair.Value):0.#####} more {(pair.Value > 0 ? "placed" : "taken")}).");
                foreach (var entry in entries)
                    read.Remove(entry);
                var plateBuffer = Buffer("WHSLicensePlateBuffer");
                foreach (var plate in plates)
                    plateBuffer.Remove(plate);
                var lines = Arr(doc, "Lines");
                var specs = Arr(_db, "WHSLicensePlateSpecifications");
                foreach (var line in Lines(doc).Where(l => Segments(kind, doc, l).All(s => s.Outstanding <= 0)).ToList())
                {
                    lines.Remove(line);
                    // A licence plate's specification goes with its line.
                    foreach (var spec in specs.Where(sp => Eq(S(sp, "No"), no) && I(sp, "IntDocType") == DocIntType(kind, doc) && I(sp, "LineNo") == I(line, "LineNo")).ToList())
                        specs.Remove(spec);
                }
                if (lines.Count == 0)
                    Arr(_db["Documents"], kind.Name).Remove(doc);
                doc["AssignedUserId"] = "";
                doc["AssignmentDate"] = "";
                doc["AssignmentTime"] = "";
            });
        }

        private static void Handle(Segment segment, decimal quantity)
        {
            var target = segment.Track ?? segment.Line;
            target["QtyHandled"] = D(target, "QtyHandled") + quantity;
        }

        private void CheckAnswers(DocKind kind, JsonNode doc)
        {
            var code = S(doc, "QuestionnaireCode");
            if (code == "")
                return;
            var answers = Buffer("WHSQuestionnaireAnswer").Where(a => Eq(S(a, "DocumentNo"), S(doc, "No")) && I(a, "IntDocType") == DocIntType(kind, doc) && I(a, "DocumentLineNo") == 0).ToList();
            foreach (var question in Arr(_db, "WHSQuestionnaireLines").Where(q => Eq(S(q, "QuestionnaireCode"), code) && B(q, "Required") && I(q, "IntQuestionScope") == 0))
            {
                if (!answers.Any(a => I(a, "QuestionnaireLineNo") == I(question, "LineNo") && S(a, "Answer") != ""))
                    throw new NavFault($"{kind.Title} {S(doc, "No")}: the required question '{S(question, "Caption")}' of questionnaire {code} has no answer.");
            }
        }

        /// <summary>
        /// Posts the user's reclassification (ad-hoc movement) entries at a location: each moves stock, or a whole
        /// licence plate, from one bin to another.
        /// </summary>
        public void PostReclass(string user, string locationCode)
        {
            Change(() =>
            {
                var buffer = Buffer("WHSReclassBuffer");
                var entries = buffer.Where(e => Eq(S(e, "UserId"), user) && (string.IsNullOrEmpty(locationCode) || Eq(S(e, "LocationCode"), locationCode))).ToList();
                foreach (var entry in entries)
                {
                    var where = $"Movement entry {I(entry, "ServerEntryNo")} (item {S(entry, "ItemNo")})";
                    var location = S(entry, "LocationCode");
                    if (S(entry, "ToBinCode") == "")
                        throw new NavFault($"{where}: it has no bin to move to.");
                    if (B(entry, "IsContainer"))
                    {
                        MovePlate(where, S(entry, "SerialNo"), location, S(entry, "ToBinCode"));
                        continue;
                    }
                    var unit = Arr(_db, "ItemUnits").FirstOrDefault(u => Eq(S(u, "ItemNo"), S(entry, "ItemNo")) && Eq(S(u, "Code"), S(entry, "UnitOfMeasureCode")));
                    var quantity = D(entry, "Quantity") * (unit == null ? 1 : D(unit, "QtyPerUnitOfMeasure"));
                    foreach (var (bin, plate, sign) in new[] { (S(entry, "FromBinCode"), S(entry, "FromLicensePlateId"), -1), (S(entry, "ToBinCode"), S(entry, "ToLicensePlateId"), 1) })
                        Stock(where, location, bin, plate, S(entry, "ItemNo"), S(entry, "VariantCode"), S(entry, "LotNo"), S(entry, "SerialNo"), sign * quantity, "");
                }
                foreach (var entry in entries)
                    buffer.Remove(entry);
            });
        }

        private void MovePlate(string where, string plateNo, string location, string bin)
        {
            var plate = Arr(_db, "LicensePlates").FirstOrDefault(p => Eq(S(p, "No"), plateNo)) ?? throw new NavFault($"{where}: licence plate {plateNo} does not exist.");
            CheckBin(where, location, bin);
            plate["LocationCode"] = location;
            plate["BinCode"] = bin;
            foreach (var stock in Arr(_db, "Stock").Where(s => Eq(S(s, "LicensePlateId"), plateNo)))
            {
                stock["LocationCode"] = location;
                stock["BinCode"] = bin;
            }
        }

        private void CheckBin(string where, string location, string bin)
        {
            var loc = Arr(_db, "Locations").FirstOrDefault(l => Eq(S(l, "Code"), location)) ?? throw new NavFault($"{where}: location {location} does not exist.");
            if (bin == "" && (loc["BinMandatory"] == null || B(loc, "BinMandatory")))
                throw new NavFault($"{where}: a bin code is needed at location {location}.");
            if (bin != "" && !Arr(_db, "WHSBins").Any(b => Eq(S(b, "LocationCode"), location) && Eq(S(b, "Code"), bin)))
                throw new NavFault($"{where}: bin {bin} does not exist at location {location}.");
        }

        /// <summary>
        /// Adds (or, negative, takes) a base quantity of an item to a bin and licence plate, checking tracking and stock.
        /// </summary>
        private void Stock(string where, string location, string bin, string plateNo, string itemNo, string variant, string lot, string serial, decimal quantity, string expiration)
        {
            var item = Item(itemNo) ?? throw new NavFault($"{where}: item {itemNo} does not exist.");
            if (B(item, "TrackLotNo") && lot == "")
                throw new NavFault($"{where}: item {itemNo} needs a lot number.");
            if (B(item, "TrackSerialNo") && serial == "")
                throw new NavFault($"{where}: item {itemNo} needs a serial number.");
            CheckBin(where, location, bin);
            if (plateNo != "" && quantity > 0)
                MovePlate(where, plateNo, location, bin);
            var all = Arr(_db, "Stock");
            var stock = all.FirstOrDefault(s => Eq(S(s, "LocationCode"), location) && Eq(S(s, "BinCode"), bin) && Eq(S(s, "LicensePlateId"), plateNo) && Eq(S(s, "ItemNo"), itemNo)
                && Eq(S(s, "VariantCode"), variant) && Eq(S(s, "LotNo"), lot) && Eq(S(s, "SerialNo"), serial));
            var have = D(stock, "Quantity");
            if (have + quantity < 0)
            {
                var what = string.Join(" ", new[] { itemNo, variant, lot, serial }.Where(s => s != ""));
                throw new NavFault($"{where}: there is not enough of item {what} in bin {bin}{(plateNo == "" ? "" : " on licence plate " + plateNo)} ({have:0.#####} there, {-quantity:0.#####} needed).");
            }
            if (serial != "" && have + quantity > 1)
                throw new NavFault($"{where}: serial number {serial} of item {itemNo} is already in stock.");
            if (stock == null)
            {
                stock = new JsonObject
                {
                    ["LocationCode"] = location, ["BinCode"] = bin, ["LicensePlateId"] = plateNo, ["ItemNo"] = itemNo, ["VariantCode"] = variant,
                    ["LotNo"] = lot, ["SerialNo"] = serial, ["Quantity"] = 0, ["ExpirationDate"] = expiration,
                };
                all.Add(stock);
            }
            stock["Quantity"] = have + quantity;
            if (have + quantity == 0)
                all.Remove(stock);
        }

        #endregion

        #region Buffer pages

        private JsonArray Buffer(string page) => (JsonArray)_db["Buffers"][Pages.First(p => Eq(p, page))];

        private static string KeyOf(JsonNode record) => $"{I(record, "ServerEntryNo")};{I(record, "Version")};";

        /// <summary>
        /// A stored record as the page shows it: its Key (an opaque version string, new after every change) first.
        /// </summary>
        private static JsonObject Show(JsonNode record)
        {
            var shown = new JsonObject { ["Key"] = KeyOf(record) };
            foreach (var pair in record.AsObject().Where(p => p.Key != "Key" && p.Key != "Version"))
                shown[pair.Key] = pair.Value?.DeepClone();
            return shown;
        }

        public List<JsonObject> Create(string page, string user, List<JsonObject> records)
        {
            return Change(() => records.Select(record =>
            {
                var counters = (JsonObject)_db["Counters"];
                var entryNo = I(counters, page) + 1;
                counters[page] = entryNo;
                var stored = new JsonObject { ["ServerEntryNo"] = entryNo, ["Version"] = 1 };
                Merge(stored, record);
                if (S(stored, "UserId") == "")
                    stored["UserId"] = user;
                Buffer(page).Add(stored);
                return Show(stored);
            }).ToList());
        }

        public List<JsonObject> Update(string page, List<JsonObject> records)
        {
            return Change(() => records.Select(record =>
            {
                var stored = Find(page, S(record, "Key"));
                Merge(stored, record);
                stored["Version"] = I(stored, "Version") + 1;
                return Show(stored);
            }).ToList());
        }

        public JsonObject Read(string page, int entryNo)
        {
            return Lock(() => Buffer(page).Where(r => I(r, "ServerEntryNo") == entryNo).Select(Show).FirstOrDefault());
        }

        public List<JsonObject> ReadMultiple(string page, List<(string Field, string Criteria)> filters, string bookmark, int size)
        {
            return Lock(() =>
            {
                // Each criterion is compared with the whole field value, ignoring case. The ERP
                // reads Criteria as a filter expression, with ranges, alternatives and wildcards,
                // and compares case-sensitively unless the criterion starts with @. Here such an
                // expression matches only a field holding exactly that text.
                var records = Buffer(page).Where(r => filters.All(f => Eq(S(r, f.Field), f.Criteria))).Select(Show).ToList();
                if (!string.IsNullOrEmpty(bookmark))
                    records = records.SkipWhile(r => S(r, "Key") != bookmark).Skip(1).ToList();
                return size > 0 ? records.Take(size).ToList() : records;
            });
        }

        public void Delete(string page, string key)
        {
            Change(() => Buffer(page).Remove(Find(page, key)));
        }

        private JsonObject Find(string page, string key)
        {
            var entryNo = int.TryParse(key.Split(';')[0], out var n) ? n : -1;
            var stored = Buffer(page).Cast<JsonObject>().FirstOrDefault(r => I(r, "ServerEntryNo") == entryNo)
                ?? throw new NavFault($"The {page} record with key '{key}' does not exist.");
            if (KeyOf(stored) != key)
                throw new NavFault($"Another user has changed the {page} record {entryNo} after you read it. Read it again.");
            return stored;
        }

        private static void Merge(JsonObject stored, JsonObject record)
        {
            // Only the fields sent change; the entry number and key stay the server's. Guids are kept upper-cased, as in a Code field.
            foreach (var pair in record.Where(p => p.Key != "Key" && p.Key != "ServerEntryNo" && p.Key != "Version"))
                stored[pair.Key] = pair.Key == "EntryNoGuid" ? S(pair.Value).ToUpperInvariant() : pair.Value?.DeepClone();
        }

        #endregion

        #region Helpers

        private static DocKind Kind(string name, string headers, string lines, string tracking, int intDocType, int bcType, int subtype, int flow)
        {
            return new DocKind { Name = name, Headers = headers, Lines = lines, Tracking = tracking, IntDocType = intDocType, BcType = bcType, Subtype = subtype, Flow = flow };
        }

        private JsonObject Item(string no) => (JsonObject)Arr(_db, "WHSItems").FirstOrDefault(i => Eq(S(i, "No"), no));

        private static decimal QtyPer(JsonNode line) => D(line, "QtyPerUnitOfMeasure") > 0 ? D(line, "QtyPerUnitOfMeasure") : 1;

        private T Lock<T>(Func<T> work)
        {
            lock (_gate)
            {
                return work();
            }
        }

        /// <summary>
        /// Runs a change as one transaction: a fault leaves the data as it was.
        /// </summary>
        private T Change<T>(Func<T> work)
        {
            lock (_gate)
            {
                var before = _db.DeepClone().AsObject();
                try
                {
                    return work();
                }
                catch
                {
                    _db = before;
                    throw;
                }
            }
        }

        private void Change(Action work) => Change(() => { work(); return 0; });

        public static bool Eq(string a, string b) => string.Equals(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase);

        public static JsonObject Clone(JsonNode node) => node.DeepClone().AsObject();

        public static JsonArray Arr(JsonNode node, string field) => node?[field] as JsonArray ?? new JsonArray();

        public static string S(JsonNode node)
        {
            if (node == null)
                return "";
            var kind = node.GetValueKind();
            return kind == JsonValueKind.String ? node.GetValue<string>() : kind == JsonValueKind.Null ? "" : node.ToJsonString();
        }

        public static string S(JsonNode node, string field) => node is JsonObject o && o.TryGetPropertyValue(field, out var value) ? S(value) : "";

        public static decimal D(JsonNode node, string field) => decimal.TryParse(S(node, field), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;

        public static int I(JsonNode node, string field) => (int)D(node, field);

        public static bool B(JsonNode node, string field) => Eq(S(node, field), "true");

        #endregion
    }
}
