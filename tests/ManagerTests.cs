/*
 * Calls Manager directly against Manager.LicenseFile, storing LicenseHelperTests.Sample where a
 * licence is needed. ViewLicense's modal dialog is driven through Dialogs.Run. The last test
 * checks that ExceptionManager.Log appends to a daily log file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belrezo.Licensing.Helpers;
using Belrezo.Licensing.Objects;
using Belrezo.Licensing.UI;
using Quaberia.Licensing.Helpers;
using Xunit;

namespace Belrezo.Licensing.Tests
{
    public class ManagerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with no licence file and
        /// no main component.
        /// </summary>
        public ManagerTests()
        {
            LicenseHelper.DeleteLicense(Manager.LicenseFile);
            Manager.MainComponent = null;
        }

        private static void StoreLicenseWithInvalidComponent()
        {
            LicenseHelper.WriteLicense(LicenseHelperTests.Sample(DateTime.Now), Manager.LicenseFile);
        }

        [Fact]
        public void CheckComponentWithoutLicenseFileIsRefused()
        {
            // With no file the check is refused with Consts.Activation.Unable.
            LicenseResult result = Manager.CheckComponent("Editor");
            Assert.False(result.IsValid);
            Assert.Equal(Consts.Activation.Unable, result.Message);
        }

        [Fact]
        public void InvalidComponentIsRefusedWithItsMessageAndHasNoMetadata()
        {
            StoreLicenseWithInvalidComponent();
            Manager.MainComponent = "Editor";

            // The lower-case name is still expected to find the stored "Editor", because the
            // answer carries that component's own message.
            LicenseResult result = Manager.CheckComponent("editor");
            Assert.False(result.IsValid);
            Assert.Equal("Component expired", result.Message);

            // A component that is not stored gives an empty string. The invalid Editor gives each
            // typed getter's default, false, 0, 0 or MinValue, even though Seats holds "3".
            Assert.Equal(string.Empty, Manager.GetMetadata("Other", "Seats"));
            Assert.False(Manager.GetMetadataBool("Editor", "Seats"));
            Assert.Equal(0, Manager.GetMetadataInt("Editor", "Seats"));
            Assert.Equal(0d, Manager.GetMetadataDouble("Editor", "Seats"));
            Assert.Equal(DateTime.MinValue, Manager.GetMetadataDateTime("Editor", "Seats"));
        }

        [Fact]
        public void ViewLicenseShowsTheStoredLicense()
        {
            StoreLicenseWithInvalidComponent();
            string serial = null;
            string[] component = null;
            // ViewLicense returns nothing, so it is wrapped in a lambda that returns true. The
            // step reads the LicenseManager's controls and then closes it, which lets the modal
            // call return.
            Dialogs.Run(() => { Manager.ViewLicense(); return true; }, form =>
            {
                if (!(form is LicenseManager))
                    return false;
                serial = form.Controls["txtSerial"].Text;
                component = ((ListView)form.Controls["lvComponents"]).Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(item => item.Text).ToArray();
                form.Close();
                return true;
            });
            Assert.Equal("SN-1", serial);
            Assert.Equal(new[] { "Editor", "False", "Component expired" }, component);
        }

        [Fact]
        public void RefreshInNonUiModeWithoutSerialIsRefused()
        {
            // Refresh in non-UI mode, not forced; with no licence file it is refused with
            // NoSerial.
            LicenseResult result = Manager.UpdateLicense(false, true, false);
            Assert.False(result.IsValid);
            Assert.Equal(Consts.Validation.NoSerial, result.Message);
        }

        [Fact]
        public void LogAppendsTheMessageToTheDatedFile()
        {
            // The log path is the common application data folder plus the executable name,
            // "_licenselog_", today's date as yyyy-MM-dd, and ".txt".
            string path = Path.Combine(Application.CommonAppDataPath, string.Format("{0}_licenselog_{1}.txt", Path.GetFileNameWithoutExtension(Application.ExecutablePath), DateTime.Now.ToString("yyyy-MM-dd")));
            // A new Guid makes the message unique, so an earlier entry in the same daily file
            // cannot satisfy the assert.
            string message = "logged " + Guid.NewGuid();
            try { throw new InvalidOperationException(message); }
            catch (Exception ex) { ExceptionManager.Log(ex); }
            Assert.Contains("Message: " + message, File.ReadAllText(path));
        }
    }
}
