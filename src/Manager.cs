using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

using Belrezo.Licensing.Objects;
using Belrezo.Licensing.Helpers;
using Belrezo.Licensing.UI;



namespace Belrezo.Licensing
{
    /// <summary>
    /// Licensing manager.
    /// </summary>
    public class Manager
    {
        /// <summary>
        /// Gets or sets the main component.
        /// </summary>
        /// <value>The main component.</value>
        public static string MainComponent { get; set; }

        /// <summary>
        /// Gets the license file.
        /// </summary>
        /// <value>The license file.</value>
        public static string LicenseFile
        {
            // Application.CommonAppDataPath is machine-wide and includes the product version, so
            // each installed version reads its own license file.
            get { return Path.Combine(Application.CommonAppDataPath, Consts.License.File); }
        }


        /// <summary>
        /// Updates the license.
        /// </summary>
        /// <returns></returns>
        public static LicenseResult UpdateLicense()
        {
            return UpdateLicense(false, false);
        }

        /// <summary>
        /// Updates the license.
        /// </summary>
        /// <param name="showLicenseDialog">if set to <c>true</c> [show license dialog].</param>
        /// <returns></returns>
        public static LicenseResult UpdateLicense(bool showLicenseDialog)
        {
            return UpdateLicense(showLicenseDialog, false);
        }

        /// <summary>
        /// Updates the license.
        /// </summary>
        /// <param name="showLicenseDialog">if set to <c>true</c> show license dialog.</param>
        /// <param name="nonUiMode">if set to <c>true</c> [non UI mode].</param>
        /// <returns></returns>
        public static LicenseResult UpdateLicense(bool showLicenseDialog, bool nonUiMode)
        {
            return UpdateLicense(showLicenseDialog, nonUiMode, false);
        }

        /// <summary>
        /// Updates the license.
        /// </summary>
        /// <param name="showLicenseDialog">if set to <c>true</c> show license dialog.</param>
        /// <param name="nonUiMode">if set to <c>true</c> non UI mode.</param>
        /// <param name="forceRefresh">if set to <c>true</c> force refresh.</param>
        /// <returns></returns>
        public static LicenseResult UpdateLicense(bool showLicenseDialog, bool nonUiMode, bool forceRefresh)
        {
            LicenseResult result = new LicenseResult(false, Consts.Activation.Failed);
            // Members of the returned license are read directly, with no null checks.
            License license = LicenseHelper.ReadLicense(LicenseFile);


            string serialNumber = license.SerialNumber;
            string licenseVersion = license.Version;
            string currentVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();

            bool processLicense = true;

            // only update once per day, or if the software was upgraded
            if (license.LastUpdated.Date == DateTime.Now.Date && !string.IsNullOrEmpty(licenseVersion) && licenseVersion == currentVersion)
            {
                processLicense = false;
                result = new LicenseResult(true, Consts.Activation.AlreadyChecked);
            }

            #region Update Serial Number

            // The dialog also opens when the stored file has no serial, even if it was already
            // checked today.
            if (showLicenseDialog || string.IsNullOrEmpty(serialNumber))
            {
                // do not show dialog if the app is in console mode
                if (nonUiMode)
                {
                    processLicense = false;
                    result = new LicenseResult(false, Consts.Activation.NonUiMode);
                }
                else
                {
                    using (LicenseForm licenseForm = new LicenseForm())
                    {
                        bool isValid = false;
                        // The loop ends only on a server-accepted serial (return below) or on
                        // cancel. A rejected serial reopens the dialog.
                        while (!isValid)
                        {
                            // Refilled on every pass, so after a rejected serial the box shows
                            // what the user typed rather than an empty field.
                            licenseForm.Serial = serialNumber;
                            if (licenseForm.ShowDialog() == DialogResult.OK)
                            {
                                serialNumber = licenseForm.Serial;

                                // try to validate serial
                                License newLicense;
                                isValid = HttpHelper.GetLicense(serialNumber, out newLicense);
                                if (!isValid || newLicense.LicenseEndpoint == EndpointType.Invalid)
                                {
                                    MessageBox.Show(Consts.Validation.NoSerial);
                                    isValid = false;
                                    continue;
                                }

                                // write license file to disk
                                LicenseHelper.DeleteLicense(LicenseFile);

                                newLicense.LastUpdated = DateTime.Now;
                                LicenseHelper.WriteLicense(newLicense, LicenseFile);

                                result = new LicenseResult(true, Consts.Activation.Updated);

                                // Returns at once, so the forceRefresh and grace-period steps
                                // below do not run for a serial entered here.
                                return result;
                            }
                            else
                            {
                                // do not process license, dlg was cancelled
                                processLicense = false;

                                // Only ends the loop; the serial is not valid. serialNumber still
                                // holds the value read from the file.
                                isValid = true;

                                result = new LicenseResult(false, Consts.Activation.Cancelled);
                            }
                        }
                    }
                }
            }
            #endregion

            // check if we need to force a refresh
            if (forceRefresh)
                processLicense = true;

            // do some updates
            if (string.IsNullOrEmpty(serialNumber))
            {
                result = new LicenseResult(false, Consts.Validation.NoSerial);
            }
            else
            {
                if (processLicense)
                {
                    // try to retrieve license from a server
                    License httpLicense;
                    if (HttpHelper.GetLicense(serialNumber, out httpLicense))
                    {
                        // license found
                        license = httpLicense;
                        license.Version = currentVersion;
                        license.LastUpdated = DateTime.Now;

                        // Deleted before the endpoint is checked. An invalid serial or an empty
                        // component list leaves no file, so the next call finds no serial. A null
                        // component list is accepted.
                        LicenseHelper.DeleteLicense(LicenseFile);

                        if (httpLicense.LicenseEndpoint == EndpointType.Invalid || ((license.Components != null) && (license.Components.Count == 0)))
                        //non active or invalid serial
                        {
                            result = new LicenseResult(false, Consts.Validation.NoSerial);
                        }
                        else
                        {
                            LicenseHelper.WriteLicense(license, LicenseFile);
                            result = new LicenseResult(true, Consts.Activation.Updated);
                        }
                    }
                    else
                    // could not retrieve license, manage grace period
                    {
                        // Server unreachable: the result passed in is returned unchanged inside
                        // the grace period. It is the initial Failed result unless the daily skip
                        // set a success.
                        result = CheckLocalLicenseLastUpdated(result, license);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the local license last updated value
        /// </summary>
        /// <param name="currentLicenseResult">The current license result.</param>
        /// <param name="localLicense">The local license.</param>
        /// <returns></returns>
        private static LicenseResult CheckLocalLicenseLastUpdated(LicenseResult currentLicenseResult, License localLicense)
        {
            // in the future
            if (DateTime.Now < localLicense.LastUpdated)
            {
                // license in the future
                return new LicenseResult(false, Consts.Validation.OutOfDate);
            }
            // invalid date
            else if (localLicense.LastUpdated == DateTime.MinValue)
            {
                return new LicenseResult(false, Consts.Activation.Unable);
            }
            // outside grace period
            else if ((DateTime.Now - localLicense.LastUpdated).Days > Consts.License.GraceDays)
            {
                return new LicenseResult(false, Consts.Validation.GracePeriod);
            }
            // use grace period
            else
            {
                return currentLicenseResult;
            }
        }

        /// <summary>
        /// Deactivates the license.
        /// </summary>
        /// <returns></returns>
        public static LicenseResult DeactivateLicense()
        {
            LicenseResult result = new LicenseResult(false, Consts.Deactivation.Failed);

            // get serial
            string serial = LicenseHelper.ReadLicense(LicenseFile).SerialNumber;

            License license;
            // The local file is removed only when the server reports the license deactivated.
            // Success and message both come from the server reply.
            if (!string.IsNullOrEmpty(serial) && HttpHelper.GetLicense(serial, true, out license))
            {
                if (license.Deactivated)
                {
                    LicenseHelper.DeleteLicense(LicenseFile);
                }

                result = new LicenseResult(license.Deactivated, license.Message);
            }

            return result;
        }

        /// <summary>
        /// Shows the form.
        /// </summary>
        public static void ViewLicense(Form parent = null)
        {
            using (LicenseManager frm = new LicenseManager())
            {
                if (parent != null)
                {
                    frm.Owner = parent;
                    frm.StartPosition = FormStartPosition.CenterParent;
                }
                frm.ShowDialog();
            }
        }


        /// <summary>
        /// Checks the component by using the calling assembly.
        /// </summary>
        /// <returns></returns>
        public static LicenseResult CheckComponent()
        {
            // The component name is the calling assembly's manifest module file name, including
            // its extension.
            return CheckComponent(System.Reflection.Assembly.GetCallingAssembly().ManifestModule.Name);
        }

        /// <summary>
        /// Checks the specific component.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <returns></returns>
        public static LicenseResult CheckComponent(string componentName)
        {
            LicenseResult result = new LicenseResult(false, Consts.Component.NotValid);
            bool found = false;

            // read license
            License license = LicenseHelper.ReadLicense(LicenseFile);

            // check license data
            foreach (Component component in license.Components)
            {
                if (String.Equals(component.Name, componentName, StringComparison.OrdinalIgnoreCase))
                {
                    found = true;
                    // A null IsValid counts as invalid, and the component's own message is
                    // returned.
                    if (component.IsValid != null && component.IsValid.Value)
                    {
                        result = new LicenseResult(true, Consts.Component.Valid);
                    }
                    else
                    {
                        result = new LicenseResult(false, component.Message);
                    }
                }
            }

            // Trial and NotForResale licenses accept only unlisted components. A listed component
            // marked invalid keeps its failure.
            if (!found)
            {
                if (license.Type == LicenseType.Trial)
                    result = new LicenseResult(true, Consts.Component.ValidTrial);
                if(license.Type == LicenseType.NotForResale)
                    result = new LicenseResult(true, Consts.Component.ValidNFR);
            }
            
            // check if using local license
            result = CheckLocalLicenseLastUpdated(result, license);

            return result;
        }

        /// <summary>
        /// Get the setting (metadata) for the specified component
        /// </summary>
        /// <param name="components">The collection of components to search (from the license)</param>
        /// <param name="componentName">The name of the component to retrive the setting for</param>
        /// <param name="key">The name of the setting to retrive</param>
        /// <returns>The value of the setting as a string, will be empty if it doesn't exist</returns>
        private static string GetMetadata(ComponentCollection components, string componentName, string key)
        {
            var result = string.Empty;
            
            if (!string.IsNullOrEmpty(componentName) && !string.IsNullOrEmpty(key))
            {

                // cycle through components looking for the correct settings
                foreach (var comp in components)
                {
                    // find component
                    if (string.Equals(comp.Name, componentName, StringComparison.OrdinalIgnoreCase))
                    {
                        // check that the component is valid
                        if (comp.IsValid != null)
                        {
                            if (comp.IsValid.Value)
                            {
                                // cycle through serttings looking for valid result
                                foreach (var setting in comp.Settings)
                                {
                                    if (setting.Key == key)
                                    {
                                        result = setting.Value;
                                        // Leaves only the settings loop; a later component with
                                        // the same name can overwrite the value.
                                        break;
                                    }
                                }

                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Get the setting metadata value for a specified component
        /// </summary>
        /// <param name="componentName">The name of the component</param>
        /// <param name="key">The name of the setting variable to retrieve</param>
        /// <returns>The value of the setting as a string, will be empty if it doesn't exist</returns>
        public static string GetMetadata(string componentName, string key)
        {
            var result = string.Empty;

            // read license
            var license = LicenseHelper.ReadLicense(LicenseFile);

            result = GetMetadata(license.Components, componentName, key);

            // An empty value cannot be told apart from a missing one, so either falls back to
            // MainComponent.
            if (string.IsNullOrEmpty(result))
                if (!string.IsNullOrEmpty(MainComponent))
                    result = GetMetadata(license.Components, MainComponent, key);

            return result;
        }

        /// <summary>
        /// Get the metadata setting as a bool
        /// </summary>
        /// <param name="componentName">The name of the component</param>
        /// <param name="key">The name of the setting variable to retrieve</param>
        /// <returns>The value of the setting as a bool, will be false if it doesn't exist</returns>
        public static bool GetMetadataBool(string componentName, string key)
        {
            bool result;

            // The TryParse outcome is ignored; unparsable or missing values give false. "1" is not
            // accepted as true.
            bool.TryParse(GetMetadata(componentName, key), out result);

            return result;
        }

        /// <summary>
        /// Get the metadata setting as an int
        /// </summary>
        /// <param name="componentName">The name of the component</param>
        /// <param name="key">The name of the setting variable to retrieve</param>
        /// <returns>The value of the setting as an int, will be 0 if it doesn't exist</returns>
        public static int GetMetadataInt(string componentName, string key)
        {
            int result;

            int.TryParse(GetMetadata(componentName, key), out result);

            return result;
        }

        /// <summary>
        /// Get the metadata setting as a double
        /// </summary>
        /// <param name="componentName">The name of the component</param>
        /// <param name="key">The name of the setting variable to retrieve</param>
        /// <returns>The value of the setting as a double, will be 0 if it doesn't exist</returns>
        public static double GetMetadataDouble(string componentName, string key)
        {
            double result;

            // Uses the current culture, so "1,5" and "1.5" parse differently depending on the
            // machine.
            double.TryParse(GetMetadata(componentName, key), out result);

            return result;
        }

        /// <summary>
        /// Get the metadata setting as a DateTime
        /// </summary>
        /// <param name="componentName">The name of the component</param>
        /// <param name="key">The name of the setting variable to retrieve</param>
        /// <returns>The value of the setting as a DateTime, will be DateTime.MinValue if it doesn't exist</returns>
        public static DateTime GetMetadataDateTime(string componentName, string key)
        {
            DateTime result;

            // Unparsable or missing values give DateTime.MinValue, parsed with the current
            // culture.
            DateTime.TryParse(GetMetadata(componentName, key), out result);

            return result;
        }
    }
}
