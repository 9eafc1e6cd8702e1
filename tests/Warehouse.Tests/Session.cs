using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>
    /// The app as a user runs it: NavServer on free loopback ports, and the program's start (stubs/Device, which
    /// creates MainActivity) in its own process with its own data folder, driven one action a line.
    /// </summary>
    public sealed class Session : IDisposable
    {
        readonly BlockingCollection<string> _screens = new BlockingCollection<string>();
        readonly Dictionary<string, string> _env = new Dictionary<string, string>();
        Process _device;

        public Session(params (string Name, string Value)[] env)
        {
            Server = NavServer.Server.Start(0, 0);
            DataDir = Path.Combine(Path.GetTempPath(), "warehouse-device-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            foreach (var (name, value) in env)
            {
                _env[name] = value;
            }
        }

        public NavServer.Server Server { get; }

        public string DataDir { get; }

        /// <summary>The last screen drawn.</summary>
        public string Screen { get; private set; }

        /// <summary>The connection setup code (the JSON the wizard's on-premises page reads) for this server.</summary>
        public string SetupCode(string user = "admin", string password = "admin") =>
            $"{{\"Server\":\"localhost\",\"Instance\":\"BC\",\"Soap\":{Server.SoapPort},\"OData\":{Server.ODataPort},\"Ssl\":false," +
            $"\"Company\":\"Demo Warehouse Ltd\",\"Username\":\"{user}\",\"Password\":\"{password}\",\"NavVersion\":\"BC\"}}";

        /// <summary>Starts the app (again, after Quit: settings stay in the data folder) and returns its first screen.</summary>
        public string Start()
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Device.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            info.Environment["WAREHOUSE_DEVICE_DATA"] = DataDir;
            foreach (var (name, value) in _env)
            {
                info.Environment[name] = value;
            }
            _device = Process.Start(info);
            var output = _device.StandardOutput;
            new System.Threading.Thread(() =>
            {
                var screen = new StringBuilder();
                int c;
                while ((c = output.Read()) >= 0)
                {
                    if (c == '\f')
                    {
                        _screens.Add(screen.ToString());
                        screen.Clear();
                    }
                    else
                    {
                        screen.Append((char)c);
                    }
                }
                _screens.Add(screen.ToString());
            }) { IsBackground = true }.Start();
            return Next();
        }

        /// <summary>One action (tap, type, scan, back, yes, no, refresh, pause, resume, show); returns the screen after it.</summary>
        public string Do(string action)
        {
            _device.StandardInput.WriteLine(action);
            _device.StandardInput.Flush();
            return Next();
        }

        /// <summary>Shows the screen until it holds the text (background work such as a download may still be running).</summary>
        public string Until(string text, int seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!Screen.Contains(text) && DateTime.UtcNow < end)
            {
                System.Threading.Thread.Sleep(200);
                Do("show");
            }
            Assert.Contains(text, Screen);
            return Screen;
        }

        /// <summary>Ends the app as a user does (quit); the data folder stays for the next start.</summary>
        public void Quit()
        {
            _device.StandardInput.WriteLine("quit");
            _device.StandardInput.Close();
            _device.WaitForExit(30000);
            while (_screens.TryTake(out _, TimeSpan.FromSeconds(1)))
            {
            }
        }

        /// <summary>Connects through the wizard (the setup code scanned on the on-premises page) and signs in.</summary>
        public string SignIn(string user = "admin", string password = "admin")
        {
            Start();
            Do("tap Server Connection");
            Do("tap Start");
            Do("tap Next");
            Do("scan " + SetupCode(user, password));
            Do("tap Next");
            Do("tap Next");
            Do("tap Confirm");
            Do("tap Sign in");
            return Until("== Home ==");
        }

        string Next()
        {
            if (!_screens.TryTake(out var screen, TimeSpan.FromSeconds(60)))
            {
                throw new TimeoutException("The device did not answer. Last screen:\n" + Screen);
            }
            Screen = screen;
            return screen;
        }

        public void Dispose()
        {
            if (_device != null && !_device.HasExited)
            {
                _device.Kill(true);
            }
            Server.Stop();
            try
            {
                Directory.Delete(DataDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
