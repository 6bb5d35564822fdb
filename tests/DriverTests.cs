using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Crestron.RAD.Common.Enums;
using ExtensionDevice_SOLVADOR_Alerts;
using Xunit;

namespace SolvadorAlerts.Tests
{
    /// <summary>Starts the licence-server stand-in once, on a free loopback port.</summary>
    public sealed class LicenceServerFixture
    {
        public LicenceServerFixture()
        {
            BaseUrl = "http://127.0.0.1:" + FreePort();
            var server = new Thread(() => LicenceServer.Program.Main(new[] { BaseUrl + "/" }))
            {
                IsBackground = true
            };
            server.Start();
            DateTime limit = DateTime.UtcNow.AddSeconds(10);
            // Probes with a throwaway TCP connection every 50 ms, and a successful connect breaks
            // the loop. Once the ten-second limit passes, the when filter is false and the
            // SocketException escapes, so the fixture fails instead of spinning.
            while (true)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", new Uri(BaseUrl).Port))
                        break;
                }
                catch (SocketException) when (DateTime.UtcNow < limit)
                {
                    Thread.Sleep(50);
                }
            }
        }

        public string BaseUrl { get; private set; }

        /// <summary>
        /// Binding port 0 lets the OS pick a free port, which is read back and released at once.
        /// The licence test also uses it as an address where nothing listens.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }

    /// <summary>Keeps each status that Commit publishes to the console.</summary>
    internal sealed class PublishedStatuses : TextWriter
    {
        private const string Prefix = "Notification status: ";
        private readonly List<string> _statuses = new List<string>();

        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }

        /// <summary>
        /// Keeps only lines that begin with the prefix, with the prefix cut off: "Notification
        /// status: Licence key invalid" is stored as "Licence key invalid". The lock pairs with
        /// All, which the test thread reads while writes may come from other threads.
        /// </summary>
        public override void WriteLine(string value)
        {
            if (value != null && value.StartsWith(Prefix, StringComparison.Ordinal))
                lock (_statuses)
                    _statuses.Add(value.Substring(Prefix.Length));
        }

        public string[] All()
        {
            lock (_statuses)
                return _statuses.ToArray();
        }

        /// <summary>
        /// Returns the latest status, not a match. It polls every 50 ms until the last captured
        /// status equals expected or ten seconds pass. On a timeout it returns whatever came last,
        /// or null if nothing did, so Assert.Equal shows the actual value.
        /// </summary>
        public string WaitFor(string expected)
        {
            DateTime limit = DateTime.UtcNow.AddSeconds(10);
            while (All().LastOrDefault() != expected && DateTime.UtcNow < limit)
                Thread.Sleep(50);
            return All().LastOrDefault();
        }
    }

    // HTTPS_BASE_URL and the console are shared by the whole process, so these tests run one
    // at a time; the class is its own collection.
    public class DriverTests : IClassFixture<LicenceServerFixture>
    {
        private readonly LicenceServerFixture _server;
        private readonly PublishedStatuses _statuses = new PublishedStatuses();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test installs a fresh capture with an
        /// empty list, while the fixture is shared.
        /// </summary>
        public DriverTests(LicenceServerFixture server)
        {
            _server = server;
            Console.SetOut(_statuses);
        }

        /// <summary>
        /// The variable is set before the driver is built, so the HTTPS stub sends the driver's
        /// requests to baseUrl. Settings go in after Initialize and before Connect, the same order
        /// the example program uses.
        /// </summary>
        private SolvadorAlertsDriver Start(string baseUrl, string licenceKey, string userKey, string token)
        {
            Environment.SetEnvironmentVariable("HTTPS_BASE_URL", baseUrl);
            var driver = new SolvadorAlertsDriver();
            driver.Initialize();
            driver.DeviceProtocol.SetUserAttribute("LicenseKey", licenceKey);
            driver.DeviceProtocol.SetUserAttribute("PushoverUserKey", userKey);
            driver.DeviceProtocol.SetUserAttribute("PushoverApplicationToken", token);
            driver.Connect();
            return driver;
        }

        /// <summary>
        /// Checks the first captured status only. The "   " row shows that a token of nothing but
        /// spaces counts as not entered.
        /// </summary>
        [Theory]
        [InlineData("TOKEN", "Ready - not tested")]
        [InlineData("   ", "Enter Pushover keys in installer settings")]
        public void ConnectShowsWhetherPushoverKeysAreEntered(string token, string expected)
        {
            using (Start(_server.BaseUrl, "KEY", "USER", token))
                Assert.Equal(expected, _statuses.All().First());
        }

        [Theory]
        [InlineData("KEY", true, "Licence key invalid")]
        [InlineData("", true, "Licence key required")]
        [InlineData("KEY", false, "Licence check unavailable")]
        public void LicenceCheckReportsWhyTheServerRefused(string licenceKey, bool serverListens, string expected)
        {
            string baseUrl = serverListens
                ? _server.BaseUrl
                : "http://127.0.0.1:" + LicenceServerFixture.FreePort();
            using (Start(baseUrl, licenceKey, "USER", "TOKEN"))
                Assert.Equal(expected, _statuses.WaitFor(expected));
        }

        [Fact]
        public void NewLicenceKeyRestartsTheCheck()
        {
            using (var driver = Start(_server.BaseUrl, "", "USER", "TOKEN"))
            {
                Assert.Equal("Licence key required", _statuses.WaitFor("Licence key required"));
                // The new key is set after Connect, without reconnecting. The next status must
                // come from a fresh check with that key.
                driver.DeviceProtocol.SetUserAttribute("LicenseKey", "KEY");
                Assert.Equal("Licence key invalid", _statuses.WaitFor("Licence key invalid"));
            }
        }

        [Fact]
        public void SendingIsRefusedWhileTheLicenceRefuses()
        {
            using (var driver = Start(_server.BaseUrl, "KEY", "USER", "TOKEN"))
            {
                Assert.Equal("Licence key invalid", _statuses.WaitFor("Licence key invalid"));
                // Counts what was published so far, so only statuses from the two sends below are
                // compared.
                int published = _statuses.All().Length;

                // The command still reports Success even though nothing is sent. Each of the two
                // sends republishes the refusal instead of "Sending...".
                Assert.Equal(OperationResultCode.Success, driver.RunCommand("sendTest", new string[0]).Code);
                driver.SendNotification("Title", "Message");

                string[] afterSends = _statuses.All().Skip(published).ToArray();
                Assert.Equal(new[] { "Licence key invalid", "Licence key invalid" }, afterSends);
                Assert.DoesNotContain("Sending...", _statuses.All());
            }
        }
    }
}
