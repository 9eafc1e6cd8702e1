// Stand-in for the ERP back end's web server: OData and SOAP over HTTP on the loopback, Basic or Bearer auth (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace NavServer
{
    /// <summary>
    /// The server: listens on 127.0.0.1 and localhost on the OData and SOAP ports and routes by path, so either
    /// service answers on either port. Start it with Server.Start; port 0 picks a free port.
    /// </summary>
    public class Server : IDisposable
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly Regex ContainsTerm = new Regex(@"^contains\(\s*(?<field>\w+)\s*,\s*(?<text>.+?)\s*\)$", RegexOptions.IgnoreCase);
        private static readonly Regex SubstringOfTerm = new Regex(@"^substringof\(\s*(?<text>'.*?')\s*,\s*(?<field>\w+)\s*\)$", RegexOptions.IgnoreCase);
        private static readonly Regex CompareTerm = new Regex(@"^(\w+)\s+(eq|ne|gt|ge|lt|le)\s+(.+)$", RegexOptions.IgnoreCase);

        private readonly List<HttpListener> _listeners = new List<HttpListener>();

        public Store Store { get; }
        public int ODataPort { get; private set; }
        public int SoapPort { get; private set; }

        private Server(string dataFile)
        {
            Store = new Store(dataFile ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        }

        public static Server Start(int odataPort = 7048, int soapPort = 7047, string dataFile = null)
        {
            var server = new Server(dataFile);
            server.ODataPort = server.Listen(odataPort);
            server.SoapPort = soapPort == odataPort && soapPort != 0 ? server.ODataPort : server.Listen(soapPort);
            return server;
        }

        public void Stop()
        {
            foreach (var listener in _listeners)
                listener.Close();
            _listeners.Clear();
        }

        public void Dispose() => Stop();

        private int Listen(int port)
        {
            for (var attempt = 0; ; attempt++)
            {
                var chosen = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add($"http://127.0.0.1:{chosen}/");
                listener.Prefixes.Add($"http://localhost:{chosen}/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException) when (port == 0 && attempt < 10)
                {
                    listener.Close();
                    continue;
                }
                _listeners.Add(listener);
                Task.Run(() => Accept(listener));
                return chosen;
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Accept(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            int status;
            string body, type = "application/json; charset=utf-8";
            try
            {
                var raw = request.RawUrl ?? "/";
                var query = raw.Contains('?') ? raw.Substring(raw.IndexOf('?') + 1) : "";
                var path = raw.Split('?')[0].Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
                var user = Authenticate(request.Headers["Authorization"]);
                var odata = Array.FindIndex(path, s => Store.Eq(s, "ODataV4") || Store.Eq(s, "OData"));
                var ws = Array.FindIndex(path, s => Store.Eq(s, "WS"));
                if (user == null)
                {
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"NavServer\"");
                    (status, body) = (401, Error("Unauthorized", "The user name or password is not valid."));
                }
                else if (odata >= 0 && request.HttpMethod == "GET")
                {
                    (status, body) = OData(user, path.Skip(odata + 1).ToArray(), query, Store.Eq(path[odata], "OData"));
                }
                else if (ws >= 0 && request.HttpMethod == "POST")
                {
                    using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                    (status, body) = Soap.Handle(Store, user, path.Skip(ws + 1).ToArray(), reader.ReadToEnd());
                    type = "text/xml; charset=utf-8";
                }
                else if (path.Length >= 2 && Store.Eq(path[0], "environments") && request.HttpMethod == "GET")
                {
                    (status, body) = (200, new JsonObject { ["value"] = Store.Environments }.ToJsonString(JsonOptions));
                }
                else
                {
                    (status, body) = (404, Error("NotFound", $"No service at {request.HttpMethod} {raw}."));
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("NavServer: " + ex);
                (status, body) = (500, Error("InternalError", ex.Message));
            }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to answer.
            }
        }

        /// <summary>
        /// The user id of a request (the seed user name upper-cased), or null: Basic "user:password" in ISO-8859-1,
        /// or Bearer with Base64(UTF-8 user name) as the sign-in stand-in issues it.
        /// </summary>
        private string Authenticate(string header)
        {
            try
            {
                if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                {
                    var pair = Encoding.Latin1.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                    var colon = pair.IndexOf(':');
                    return colon < 0 ? null : Store.CheckUser(pair.Substring(0, colon), pair.Substring(colon + 1));
                }
                if (header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                    return Store.CheckUser(Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(7).Trim())), null);
            }
            catch (FormatException)
            {
            }
            return null;
        }

        /// <summary>
        /// path holds the segments after "ODataV4" (or "OData", OData v3): Company, or Company('name') and the entity set.
        /// </summary>
        private (int, string) OData(string user, string[] path, string query, bool v3)
        {
            List<JsonObject> rows;
            if (path.Length == 1 && Store.Eq(path[0], "Company"))
            {
                rows = new List<JsonObject> { new JsonObject { ["Name"] = Store.CompanyName } };
            }
            else
            {
                var company = path.Length == 2 && path[0].StartsWith("Company(", StringComparison.OrdinalIgnoreCase) && path[0].EndsWith(")")
                    ? path[0].Substring(8, path[0].Length - 9).Trim('\'').Replace("''", "'")
                    : null;
                if (company == null || !Store.HasSet(path[1]))
                    return (404, Error("NotFound", $"The resource '{string.Join("/", path)}' was not found."));
                if (!Store.IsCompany(company))
                    return (400, Error("BadRequest_NotFound", $"Cannot process the request because the company '{company}' does not exist."));
                rows = Store.Query(path[1], user);
            }

            var options = query.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                .GroupBy(p => Uri.UnescapeDataString(p[0]), StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.Count() > 0 && g.First().Length > 1 ? Uri.UnescapeDataString(g.First()[1].Replace('+', ' ')) : "", StringComparer.OrdinalIgnoreCase);
            try
            {
                if (options.TryGetValue("$filter", out var filter) && filter.Trim() != "")
                {
                    var terms = SplitAnd(filter).Select(term => Term(term, v3)).ToList();
                    rows = rows.Where(r => terms.All(t => t(r))).ToList();
                }
                var skip = options.TryGetValue("$skip", out var s) ? int.Parse(s, CultureInfo.InvariantCulture) : 0;
                var top = options.TryGetValue("$top", out var t) ? int.Parse(t, CultureInfo.InvariantCulture) : int.MaxValue;
                rows = rows.Skip(skip).Take(top).ToList();
            }
            catch (Exception ex) when (ex is FormatException || ex is NavFault || ex is OverflowException)
            {
                return (400, Error("BadRequest", ex.Message));
            }

            // On the OData v3 path the answer still carries the v4 name @odata.context; OData v3
            // JSON names its context odata.metadata instead.
            var result = new JsonObject { ["@odata.context"] = "$metadata#" + path.Last(), ["value"] = new JsonArray(rows.ToArray<JsonNode>()) };
            return (200, result.ToJsonString(JsonOptions));
        }

        private static List<string> SplitAnd(string filter)
        {
            var terms = new List<string>();
            var current = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < filter.Length; i++)
            {
                if (filter[i] == '\'')
                    quoted = !quoted;
                // OData also defines or and not, which this stub never evaluates: the filter is
                // split only on and, so a term holding or is read as one comparison, its or part
                // either swallowed into the value or refused with 400.
                if (!quoted && string.Compare(filter, i, " and ", 0, 5, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    terms.Add(current.ToString());
                    current.Clear();
                    i += 4;
                    continue;
                }
                current.Append(filter[i]);
            }
            terms.Add(current.ToString());
            return terms.Select(term => term.Trim()).Where(term => term != "").ToList();
        }

        /// <summary>
        /// One filter term: Field eq|ne|gt|ge|lt|le value, or contains(Field, 'text'); OData v3 has substringof('text', Field)
        /// instead of contains. Texts compare without regard to case.
        /// </summary>
        private static Func<JsonObject, bool> Term(string term, bool v3)
        {
            var function = v3 ? SubstringOfTerm : ContainsTerm;
            while (term.StartsWith("(") && term.EndsWith(")") && !function.IsMatch(term))
                term = term.Substring(1, term.Length - 2).Trim();
            var contains = function.Match(term);
            if (contains.Success)
            {
                var field = contains.Groups["field"].Value;
                var text = Literal(contains.Groups["text"].Value) as string ?? throw new NavFault($"contains() needs a text in '{term}'.");
                return row => Value(row, field).Contains(text, StringComparison.OrdinalIgnoreCase);
            }
            var compare = CompareTerm.Match(term);
            if (!compare.Success)
                throw new NavFault($"The filter term '{term}' is not supported (use eq, ne, gt, ge, lt, le, {(v3 ? "substringof" : "contains")} and 'and').");
            var name = compare.Groups[1].Value;
            var op = compare.Groups[2].Value.ToLowerInvariant();
            var literal = Literal(compare.Groups[3].Value);
            return row =>
            {
                var value = Value(row, name);
                var order = literal is decimal number
                    ? (decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0).CompareTo(number)
                    : string.Compare(value, literal.ToString(), StringComparison.OrdinalIgnoreCase);
                return op switch { "eq" => order == 0, "ne" => order != 0, "gt" => order > 0, "ge" => order >= 0, "lt" => order < 0, _ => order <= 0 };
            };
        }

        private static object Literal(string text)
        {
            text = text.Trim();
            // OData v4 writes dates, date-times and GUIDs unquoted, and defines null as a literal;
            // this stub reads an unquoted value only as true, false or a number, so such values
            // end in 400 BadRequest.
            if (text.Length >= 2 && text.StartsWith("'") && text.EndsWith("'"))
                return text.Substring(1, text.Length - 2).Replace("''", "'").Replace("%27", "'");
            if (text == "true" || text == "false")
                return text;
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                return number;
            throw new NavFault($"The value {text} in the filter is not supported.");
        }

        private static string Value(JsonObject row, string field)
        {
            var pair = row.FirstOrDefault(p => Store.Eq(p.Key, field));
            return Store.S(pair.Value);
        }

        private static string Error(string code, string message)
        {
            // This is the OData v4 error shape, used here for the v3 path too; OData v3 JSON wraps
            // its error in odata.error and gives the message as an object with lang and value.
            return new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } }.ToJsonString(JsonOptions);
        }
    }
}
