/*
 * Runs Manager calls against a LicenceServer on loopback that answers every licence as Invalid,
 * and on deactivate with Deactivated false and a message naming the serial. Before each test, the
 * constructor points both settings URLs at it and deletes the licence file. Dialogs.Run plays the
 * licence dialog and message boxes. The steps must occur in order, or its count assert fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using Belrezo.Licensing.Helpers;
using Belrezo.Licensing.Objects;
using Belrezo.Licensing.Stubs;
using Belrezo.Licensing.UI;
using Xunit;

namespace Belrezo.Licensing.Tests
{
    /// <summary>
    /// xUnit creates this fixture once for the class and disposes it afterwards, which closes the
    /// listener.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// The HttpListener prefix must end with a slash. Its port differs from the one
        /// LicenceServer.Main uses by default.
        /// </summary>
        public const string Prefix = "http://127.0.0.1:8643/v2/";
        private readonly LicenceServer server = new LicenceServer(Prefix);

        public void Dispose()
        {
            server.Dispose();
        }
    }

    public class RequestTests : IClassFixture<StandIn>
    {
        public RequestTests()
        {
            // ActivateUrl and DeactivateUrl have no setters, so they are set through the indexer.
            // The deactivate URL ends in /deactivate, the path the server tests with EndsWith.
            Properties.Settings.Default["ActivateUrl"] = StandIn.Prefix;
            Properties.Settings.Default["DeactivateUrl"] = StandIn.Prefix + "deactivate";
            LicenseHelper.DeleteLicense(Manager.LicenseFile);
        }

        private static void Store(DateTime lastUpdated)
        {
            LicenseHelper.WriteLicense(LicenseHelperTests.Sample(lastUpdated), Manager.LicenseFile);
        }

        private static void SetSerial(Form form, string serial)
        {
            ((LicenseForm)form).Serial = serial;
        }

        [Fact]
        public void ActivateShowsEachRefusalAndCancelWritesNoLicense()
        {
            List<string> messages = new List<string>();
            // The steps run in order: Activate with an empty serial gives a prompt box, and
            // Activate with a serial the server refuses gives a NoSerial box. Each box is noted
            // and closed, and then Cancel ends the call.
            LicenseResult result = Dialogs.Run(() => Manager.UpdateLicense(true),
                Dialogs.Licence("ActivateButton", form => SetSerial(form, "")),
                Dialogs.Message(messages),
                Dialogs.Licence("ActivateButton", form => SetSerial(form, "SN-REFUSED")),
                Dialogs.Message(messages),
                Dialogs.Licence("CancelDlg"));

            Assert.Equal(new[] { "Please enter a serial number and click Activate", Consts.Validation.NoSerial }, messages);
            Assert.False(result.IsValid);
            Assert.Equal(Consts.Activation.Cancelled, result.Message);
            // Cancelling after refusals must leave no licence file behind.
            Assert.False(File.Exists(Manager.LicenseFile));
        }

        [Fact]
        public void RefreshDeletesTheLicenseThatTheServerRefuses()
        {
            // Yesterday's stored licence is refreshed without UI. The server marks it Invalid, and
            // the test expects NoSerial and the file deleted.
            Store(DateTime.Now.AddDays(-1));
            LicenseResult result = Manager.UpdateLicense(false, true, false);
            Assert.Equal(Consts.Validation.NoSerial, result.Message);
            Assert.False(File.Exists(Manager.LicenseFile));
        }

        /// <summary>
        /// One licence is dated GraceDays plus one day in the past and is expected to give
        /// GracePeriod. The other is dated one day ahead and is expected to give OutOfDate.
        /// </summary>
        [Theory]
        [InlineData(-Consts.License.GraceDays - 1, Consts.Validation.GracePeriod)]
        [InlineData(1, Consts.Validation.OutOfDate)]
        public void RefreshWithoutServerFollowsTheGraceRules(int days, string message)
        {
            // Loopback port 1 is expected to accept no connection, so the request fails. The
            // result then depends only on the stored LastUpdated.
            Properties.Settings.Default["ActivateUrl"] = "http://127.0.0.1:1/v2/";
            Store(DateTime.Now.AddDays(days));
            LicenseResult result = Manager.UpdateLicense(false, true, false);
            Assert.False(result.IsValid);
            Assert.Equal(message, result.Message);
        }

        [Fact]
        public void DeactivateAnswersWithTheServersRefusal()
        {
            // Without a licence file, deactivation answers Failed.
            Assert.Equal(Consts.Deactivation.Failed, Manager.DeactivateLicense().Message);

            Store(DateTime.Now);
            // The server's answer has Deactivated false and a message containing the serial. The
            // result is invalid, and the stored file is kept.
            LicenseResult result = Manager.DeactivateLicense();
            Assert.False(result.IsValid);
            Assert.Contains("SN-1", result.Message);
            Assert.True(File.Exists(Manager.LicenseFile));
        }

        [Fact]
        public void ProxySavedByTheDialogCarriesTheRequest()
        {
            // The default activate address is restored, so the request goes to the configured host
            // through the proxy instead of the local server.
            Properties.Settings.Default["ActivateUrl"] = Consts.Manager.ActivateUrl;
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint to
            // fill txtPort.
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            // Accepts one connection, records the first request line and answers 502, so the
            // client's request fails and its message box appears.
            Task<string> seen = Task.Run(() =>
            {
                using (TcpClient client = proxy.AcceptTcpClient())
                using (StreamReader reader = new StreamReader(client.GetStream()))
                {
                    string line = reader.ReadLine();
                    byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\n\r\n");
                    client.GetStream().Write(answer, 0, answer.Length);
                    return line;
                }
            });
            try
            {
                Dialogs.Run(() => Manager.UpdateLicense(true),
                    Dialogs.Licence("ActivateButton", form =>
                    {
                        ((CheckBox)form.Controls["chkProxy"]).Checked = true;
                        form.Controls.Find("txtServer", true)[0].Text = "127.0.0.1";
                        form.Controls.Find("txtPort", true)[0].Text = ((IPEndPoint)proxy.LocalEndpoint).Port.ToString();
                        SetSerial(form, "SN-PROXY");
                    }),
                    Dialogs.Message(new List<string>()),
                    Dialogs.Licence("CancelDlg"));

                Assert.True(seen.Wait(10000));
                // An HTTPS request through a proxy opens with CONNECT to host port 443. This first
                // line shows that the saved proxy carried the request.
                Assert.Equal("CONNECT licensing.example:443 HTTP/1.1", seen.Result);
            }
            finally
            {
                proxy.Stop();
                // The dialog saved UseProxy as a user setting. Resetting and saving it keeps later
                // runs from going through the stopped proxy.
                Properties.Settings.Default["UseProxy"] = false;
                Properties.Settings.Default.Save();
            }
        }

        [Fact]
        public void MachineIdComesFromTheRegistry()
        {
            // Compares GetMachineId with one fixed string, so the test passes only on a machine
            // whose values produce it.
            Assert.Equal("6f1c2a3e-5b7d-4c8e-9a0f-1d2e3f4a5b6c00330-80000-00000-AA123", MachineHelper.GetMachineId());
        }
    }
}
