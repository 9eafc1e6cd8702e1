// Stand-in for the ERP back end's SOAP web services: codeunit WHSManagement and the five buffer pages (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace NavServer
{
    /// <summary>
    /// Answers one SOAP call: reads the operation from the envelope body, runs it on the store and writes the
    /// {Operation}_Result in the operation's namespace, or a fault (HTTP 500).
    /// </summary>
    public static class Soap
    {
        private const string EnvelopeNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string CodeunitNs = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement";
        private const string SystemNs = "urn:microsoft-dynamics-schemas/nav/system/";

        private static readonly HashSet<string> Ints = new HashSet<string> { "ServerEntryNo", "LineNo", "PackageNo", "SublineNo", "IntDocType", "QuestionnaireLineNo", "DocumentLineNo" };
        private static readonly HashSet<string> Decimals = new HashSet<string> { "Quantity", "QuantityBase", "QtyPerUnitOfMeasure", "NumericValue" };
        private static readonly HashSet<string> Bools = new HashSet<string> { "UsingBaseUnitOfMeasure", "HasSublines", "IsContainer", "NewLicensePlate", "HasContents" };

        /// <summary>
        /// path holds the segments after "WS": {company}/Codeunit/WHSManagement, {company}/Page/{page} or SystemService.
        /// </summary>
        public static (int Status, string Body) Handle(Store store, string user, string[] path, string body)
        {
            try
            {
                var operation = XDocument.Parse(body).Root?.Elements().FirstOrDefault(e => e.Name.LocalName == "Body")?.Elements().FirstOrDefault()
                    ?? throw new NavFault("The request has no SOAP body.");
                if (path.Length == 1 && Store.Eq(path[0], "SystemService"))
                    return (200, Envelope(Result(SystemNs, operation, Store.Eq(operation.Name.LocalName, "Companies")
                        ? new[] { new XElement(XName.Get("return_value", SystemNs), store.CompanyName) }
                        : throw new NavFault($"The method {operation.Name.LocalName} does not exist."))));
                if (path.Length != 3 || !store.IsCompany(path[0]))
                    return (404, "");
                if (Store.Eq(path[1], "Codeunit") && Store.Eq(path[2], "WHSManagement"))
                    return (200, Envelope(Result(CodeunitNs, operation, Codeunit(store, user, operation))));
                var page = Store.Pages.FirstOrDefault(p => Store.Eq(p, path[2]));
                if (!Store.Eq(path[1], "Page") || page == null)
                    return (404, "");
                var ns = "urn:microsoft-dynamics-schemas/page/" + page.ToLowerInvariant();
                return (200, Envelope(Result(ns, operation, Page(store, user, page, ns, operation))));
            }
            catch (Exception ex)
            {
                if (!(ex is NavFault || ex is System.Xml.XmlException))
                    Console.Error.WriteLine("NavServer: " + ex);
                return (500, Fault(ex.Message));
            }
        }

        private static object[] Codeunit(Store store, string user, XElement op)
        {
            object Return(object value) => new XElement(XName.Get("return_value", CodeunitNs), value);
            string Text(string name) => op.Elements().FirstOrDefault(e => Store.Eq(e.Name.LocalName, name))?.Value;
            int Int(string name) => int.TryParse(Text(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : throw new NavFault($"Parameter {name} is missing or not a number.");

            switch (op.Name.LocalName)
            {
                case "GetServerCompatibilityVersion":
                    return new[] { Return(store.CompatibilityVersion) };
                case "GetAvailableFeatures":
                    return new[] { Return(store.Features) };
                case "GetOptionLabels":
                    return new[] { Return(store.OptionLabels) };
                case "GetPrintingOptions":
                    return new[] { Return(store.PrintingOptions) };
                case "LockUnlockDocument":
                    store.LockUnlock(user, Int("type"), 0, Int("activityType"), Text("documentNo"), null, Int("lockUnlock"));
                    break;
                case "LockUnlockBasicDocument":
                    store.LockUnlock(user, Int("type"), Int("subtype"), 0, Text("documentNo"), Text("locationCode"), Int("lockUnlock"));
                    break;
                case "ProcessReadBuffer":
                    store.Post(user, Int("type"), 0, Int("activityType"), Text("no"), null);
                    break;
                case "ProcessBasicReadBuffer":
                    store.Post(user, Int("type"), Int("subtype"), 0, Text("no"), Text("locationCode"));
                    break;
                case "ProcessReadReclassBuffer":
                    store.PostReclass(user, Text("locationCode"));
                    break;
                case "PrintDocumentHeader":
                    store.Print(user, true, Int("docType"), Int("subtype"), Int("activityType"), Text("no"), 0, Text("selectedOption"), Int("quantity"));
                    break;
                case "PrintDocumentLine":
                    store.Print(user, false, Int("docType"), Int("subtype"), Int("activityType"), Text("no"), Int("lineNo"), Text("selectedOption"), Int("quantity"));
                    break;
                default:
                    throw new NavFault($"The method {op.Name.LocalName} does not exist in codeunit WHSManagement.");
            }
            return Array.Empty<object>();
        }

        private static object[] Page(Store store, string user, string page, XNamespace ns, XElement op)
        {
            XElement Child(XElement parent, string name) => parent?.Elements().FirstOrDefault(e => Store.Eq(e.Name.LocalName, name));
            List<JsonObject> Records() => (Child(op, page + "_List") ?? op).Elements().Where(e => Store.Eq(e.Name.LocalName, page)).Select(FromXml).ToList();
            XElement List(IEnumerable<JsonObject> records) => new XElement(ns + (page + "_List"), records.Select(r => ToXml(ns, page, r)));

            switch (op.Name.LocalName)
            {
                case "Create":
                    return new object[] { ToXml(ns, page, store.Create(page, user, Records()).Single()) };
                case "CreateMultiple":
                    return new object[] { List(store.Create(page, user, Records())) };
                case "Update":
                    return new object[] { ToXml(ns, page, store.Update(page, Records()).Single()) };
                case "UpdateMultiple":
                    return new object[] { List(store.Update(page, Records())) };
                case "Read":
                    var found = store.Read(page, int.TryParse(Child(op, "ServerEntryNo")?.Value, out var entryNo) ? entryNo : 0);
                    return found == null ? Array.Empty<object>() : new object[] { ToXml(ns, page, found) };
                case "ReadMultiple":
                    var filters = op.Elements().Where(e => e.Name.LocalName == "filter").Select(f => (Child(f, "Field")?.Value, Child(f, "Criteria")?.Value)).ToList();
                    var size = int.TryParse(Child(op, "setSize")?.Value, out var n) ? n : 0;
                    var records = store.ReadMultiple(page, filters, Child(op, "bookmarkKey")?.Value, size);
                    return new object[] { new XElement(ns + "ReadMultiple_Result", records.Select(r => ToXml(ns, page, r))) };
                case "Delete":
                    store.Delete(page, Child(op, "Key")?.Value ?? "");
                    return new object[] { new XElement(ns + "Delete_Result", "true") };
                // Only the seven operations above are answered. The ERP's page web services also
                // offer ReadByRecId, GetRecIdFromKey and IsUpdated, which here fall through to
                // this fault.
                default:
                    throw new NavFault($"The method {op.Name.LocalName} does not exist on page {page}.");
            }
        }

        /// <summary>
        /// A record element as the store keeps it: numbers and flags typed, everything else (codes, texts, enum names, dates) as text.
        /// </summary>
        private static JsonObject FromXml(XElement record)
        {
            var result = new JsonObject();
            foreach (var field in record.Elements())
            {
                var name = field.Name.LocalName;
                var text = field.Value.Trim();
                try
                {
                    result[name] = Ints.Contains(name) ? int.Parse(text, CultureInfo.InvariantCulture)
                        : Decimals.Contains(name) ? decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture)
                        : Bools.Contains(name) ? text == "1" || bool.Parse(text)
                        : (JsonNode)field.Value;
                }
                catch (FormatException)
                {
                    throw new NavFault($"The value '{text}' of field {name} is not valid.");
                }
            }
            return result;
        }

        private static XElement ToXml(XNamespace ns, string page, JsonObject record)
        {
            return new XElement(ns + page, record.Select(p => new XElement(ns + p.Key, Store.S(p.Value))));
        }

        private static XElement Result(XNamespace ns, XElement op, IEnumerable<object> content)
        {
            return new XElement(ns + (op.Name.LocalName + "_Result"), content);
        }

        private static string Envelope(XElement result)
        {
            var env = XNamespace.Get(EnvelopeNs);
            return new XElement(env + "Envelope", new XAttribute(XNamespace.Xmlns + "Soap", EnvelopeNs), new XElement(env + "Body", result)).ToString(SaveOptions.DisableFormatting);
        }

        public static string Fault(string message)
        {
            var env = XNamespace.Get(EnvelopeNs);
            var fault = new XElement(env + "Fault",
                new XElement("faultcode", new XAttribute(XNamespace.Xmlns + "a", "urn:microsoft-dynamics-schemas/error"), "a:ApplicationError"),
                new XElement("faultstring", new XAttribute(XNamespace.Xml + "lang", "en-US"), message),
                new XElement("detail", new XElement(XName.Get("string", "http://schemas.microsoft.com/2003/10/Serialization/"), message)));
            return new XElement(env + "Envelope", new XAttribute(XNamespace.Xmlns + "s", EnvelopeNs), new XElement(env + "Body", fault)).ToString(SaveOptions.DisableFormatting);
        }
    }
}
