/*
 * Writes a sample licence through LicenseHelper, reads it back and deletes it, all through one
 * fixed file in the temporary folder. Sample also supplies the licence that ManagerTests and
 * RequestTests store as Manager.LicenseFile.
 */
using System;
using System.IO;
using Belrezo.Licensing.Helpers;
using Belrezo.Licensing.Objects;
using Xunit;

namespace Belrezo.Licensing.Tests
{
    public class LicenseHelperTests
    {
        /// <summary>
        /// One path is shared by every test here, and each write replaces the file.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "belrezo-test-license.bin");

        /// <summary>
        /// A paid licence whose one component, Editor, is not valid: no check answers valid on it.
        /// </summary>
        internal static License Sample(DateTime lastUpdated)
        {
            License license = new License { SerialNumber = "SN-1", Type = LicenseType.Paid, LastUpdated = lastUpdated };
            // Valid false with its own message lets callers check that a refused component's
            // message is passed back. The single Seats setting of "3" is what the metadata lookups
            // read.
            Component component = new Component { Name = "Editor", IsValid = false, Message = "Component expired" };
            component.Settings.Add(new ComponentSetting { Key = "Seats", Value = "3" });
            license.Components.Add(component);
            return license;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WrittenLicenseReadsBackWithTheSameFlag(bool encrypt)
        {
            LicenseHelper.WriteLicense(Sample(new DateTime(2026, 1, 2)), file, encrypt);

            // The flag decides the stored form: unencrypted, the serialised SerialNumber element
            // is in the file as written; encrypted, it must not appear.
            Assert.Equal(!encrypt, File.ReadAllText(file).Contains("<SerialNumber>SN-1</SerialNumber>"));
            License license = LicenseHelper.ReadLicense(file, encrypt);
            Assert.Equal("SN-1", license.SerialNumber);
            Assert.Equal(LicenseType.Paid, license.Type);
            Assert.Equal(new DateTime(2026, 1, 2), license.LastUpdated);
            Assert.Equal("Component expired", license.Components[0].Message);
            Assert.False(license.Components[0].IsValid.Value);
            Assert.Equal("3", license.Components[0].Settings[0].Value);

            // Reading with the opposite flag is expected not to throw. It yields an empty licence
            // with no serial and no components.
            License other = LicenseHelper.ReadLicense(file, !encrypt);
            Assert.Null(other.SerialNumber);
            Assert.Empty(other.Components);
        }

        [Fact]
        public void DeleteLicenseAnswersWhetherAFileWasDeleted()
        {
            LicenseHelper.WriteLicense(Sample(new DateTime(2026, 1, 2)), file);
            // The first delete removes the file and answers true; the second finds nothing and
            // answers false.
            Assert.True(LicenseHelper.DeleteLicense(file));
            Assert.False(File.Exists(file));
            Assert.False(LicenseHelper.DeleteLicense(file));
        }
    }
}
