/*
 * Builds an identifier for the current Windows machine from WMI and registry values. On a machine
 * detected as virtual, the id is the domain or workgroup name and the computer name joined by a
 * backslash. Otherwise, or when no domain name is found, it concatenates the system volume serial
 * and the first processor's ProcessorId, and each falls back to a registry value when empty. The
 * CPU, volume and registry lookups log exceptions and return empty strings, so parts of the id can
 * be empty. One Win32_ComputerSystem query helper feeds both the virtualisation check and the
 * domain lookup.
 */
using Microsoft.Win32;
using System;
using System.Management;
using Quaberia.Licensing.Helpers;

namespace Belrezo.Licensing.Helpers
{
    public class MachineHelper
    {
        /// <summary>
        /// For example, a virtual machine "VM01" in domain "CORP" gives "CORP\VM01". A physical
        /// machine with volume serial "1A2B3C4D" and ProcessorId "BFEBFBFF000906EA" gives
        /// "1A2B3C4DBFEBFBFF000906EA".
        /// </summary>
        public static string GetMachineId()
        {
            string machineId = string.Empty;

            bool isVirtualised = IsVirtualised();
            string domainOrWorkgroupName = string.Empty;

            if (isVirtualised)
            {
                domainOrWorkgroupName = GetDomainWorkgroupName();
                machineId = string.Format("{0}\\{1}", domainOrWorkgroupName, GetComputerName());
            }

            // A virtual machine whose Domain comes back empty also ends up here, and its earlier
            // "\name" value is overwritten by the hardware id.
            if (!isVirtualised || string.IsNullOrEmpty(domainOrWorkgroupName))
            {
                string volumeSerial = GetVolumeSerial();
                if (string.IsNullOrEmpty(volumeSerial))
                {
                    volumeSerial = GetRegistryKey(@"SOFTWARE\Microsoft\Cryptography", "MachineGuid");
                }

                string cpuId = GetCPUId();
                if (string.IsNullOrEmpty(cpuId))
                {
                    cpuId = GetRegistryKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductId");
                }

                // The two parts are joined with no separator.
                machineId = volumeSerial + cpuId;
            }

            return machineId;
        }

        /// <summary>
        /// Only the first Win32_Processor instance is read. If ProcessorId is missing, its Value is
        /// null and ToString throws; the exception is logged and the method returns an empty
        /// string.
        /// </summary>
        private static string GetCPUId()
        {
            string cpuId = string.Empty;
            try
            {
                using (ManagementClass mc = new ManagementClass("Win32_Processor"))
                {
                    if (mc != null)
                    {
                        ManagementObjectCollection moc = mc.GetInstances();
                        if (moc != null)
                        {
                            foreach (ManagementObject mo in moc)
                            {
                                cpuId = mo.Properties["ProcessorId"].Value.ToString();
                                break;
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                ExceptionManager.Log(e);
            }

            return cpuId;
        }

        private static string GetVolumeSerial()
        {
            string serial = string.Empty;

            try
            {
                // The first character of the System folder path is the drive letter. For example,
                // "C:\Windows\system32" gives "C", and the query becomes
                // win32_logicaldisk.deviceid="C:".
                string systemDrive = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System).Substring(0, 1);

                using (ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + systemDrive + ":\""))
                {
                    disk.Get();
                    serial = disk["VolumeSerialNumber"].ToString();
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Log(e);
            }
            return serial;
        }

        /// <summary>
        /// Reads a value under HKEY_LOCAL_MACHINE. A missing key or value causes a null
        /// dereference, which is logged, and an empty string is returned.
        /// </summary>
        private static string GetRegistryKey(string path, string key)
        {
            string value = string.Empty;
            try
            {
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(path, false))
                    value = rk.GetValue(key).ToString();
            }
            catch (Exception e)
            {
                ExceptionManager.Log(e);
            }
            return value;
        }

        private static string GetComputerName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// The Domain property of Win32_ComputerSystem holds the domain name, or the workgroup name
        /// when the machine is not joined to a domain.
        /// </summary>
        private static string GetDomainWorkgroupName()
        {
            string domainOrWorkgroup = string.Empty;
            ManagementObject mo = GetManagementObject();
            if (mo != null)
                domainOrWorkgroup = mo["Domain"].ToString();
            return domainOrWorkgroup;
        }

        /// <summary>
        /// The machine counts as virtual when the manufacturer is "microsoft corporation" and the
        /// model contains VIRTUAL in any case, when the manufacturer contains "vmware", or when the
        /// model is exactly "VirtualBox". If the query fails, the result is false.
        /// </summary>
        private static bool IsVirtualised()
        {
            bool isVirtualised = false;

            ManagementObject mo = GetManagementObject();

            if (mo != null)
            {
                string manufacturer = mo["Manufacturer"].ToString().ToLower();
                if ((manufacturer == "microsoft corporation" && mo["Model"].ToString().ToUpperInvariant().Contains("VIRTUAL"))
                    || manufacturer.Contains("vmware") || mo["Model"].ToString() == "VirtualBox")
                {
                    isVirtualised = true;
                }
            }

            return isVirtualised;
        }

        /// <summary>
        /// Returns the first Win32_ComputerSystem instance, or null if the query throws. On a
        /// virtual machine it runs twice per GetMachineId, once for the check and once for the
        /// domain.
        /// </summary>
        private static ManagementObject GetManagementObject()
        {
            ManagementObject mo = null;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem"))
                {
                    using (ManagementObjectCollection coll = searcher.Get())
                    {
                        foreach (ManagementObject m in coll)
                        {
                            mo = m;
                            break;
                        }
                    }
                }
            }
            catch { }

            return mo;
        }
    }
}
