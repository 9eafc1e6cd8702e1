// Stand-in for the ERP back end: the command that starts NavServer (see README).
using System;
using System.Threading;

namespace NavServer
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project stubs/NavServer [-- --odata-port N --soap-port M --data FILE]; runs until Ctrl+C.
        /// </summary>
        public static int Main(string[] args)
        {
            int odataPort = 7048, soapPort = 7047;
            string data = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--odata-port":
                        odataPort = int.Parse(args[i + 1]);
                        break;
                    case "--soap-port":
                        soapPort = int.Parse(args[i + 1]);
                        break;
                    case "--data":
                        data = args[i + 1];
                        break;
                    default:
                        Console.Error.WriteLine("Usage: NavServer [--odata-port N] [--soap-port M] [--data FILE]");
                        return 2;
                }
            }

            using var server = Server.Start(odataPort, soapPort, data);
            Console.WriteLine($"NavServer: company '{server.Store.CompanyName}', OData http://127.0.0.1:{server.ODataPort}/BC/ODataV4/, SOAP http://127.0.0.1:{server.SoapPort}/BC/WS/");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            return 0;
        }
    }
}
