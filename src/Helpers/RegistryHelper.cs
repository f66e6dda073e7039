/*
 * Writes and reads per-user values under HKEY_CURRENT_USER\Software\author\application.
 */
using Microsoft.Win32;

namespace Belrezo.Licensing.Helpers
{
    internal static class RegistryHelper
    {
        /// <summary>
        /// CreateSubKey opens the author and application keys if they exist and creates them if
        /// they do not.
        /// </summary>
        internal static void SetRegistryKey(string author, string application, string valueName, object value)
        {
            RegistryKey currentUserKey = Registry.CurrentUser;
            using (RegistryKey softwareKey = currentUserKey.OpenSubKey("Software", true))
            using (RegistryKey authorKey = softwareKey.CreateSubKey(author))
            using (RegistryKey appKey = authorKey.CreateSubKey(application))
                appKey.SetValue(valueName, value);
        }

        /// <summary>
        /// Registry paths ignore case, so SOFTWARE here is the same key as Software above. The
        /// result is null when the key or the value is missing.
        /// </summary>
        internal static object ReadRegistryKey(string author, string application, string valueName)
        {
            string key = "HKEY_CURRENT_USER\\SOFTWARE\\" + author + "\\" + application;
            return Registry.GetValue(key, valueName, null);
        }
    }
}
