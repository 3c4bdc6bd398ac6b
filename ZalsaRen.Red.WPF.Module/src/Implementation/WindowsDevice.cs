/*
 * Supplies Windows device details, chiefly a device id read through WMI. GetDeviceID first checks
 * a stored setting to choose the id format. When the setting matches, the id is the raw serial of
 * the first disk. Otherwise the id is an MD5 of joined BIOS properties, or of the first disk
 * serial when all BIOS properties are empty. The class also reports the OS text, a fixed device
 * type and a three-part version taken from the executing assembly.
 */
using System;
using System.Management;
using System.Reflection;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Interface;

namespace ZalsaRen.Red.WPF.Module.Implementation
{
    /// <summary>
    /// Implementation for monitoring device
    /// </summary>
    public class WindowsDevice : IDevice
    {
        private const string PreviewVersion = "select distinct value from Settings where name= 'AppPreviewVersion'";

        /// <summary>
        /// Get device id
        /// </summary>
        public string GetDeviceID()
        {
            string deviceID = string.Empty;

            string biosID = biosId();

            // This branch fixes the id format: the raw, unhashed disk serial on one side and an
            // MD5 from the container-resolved ICryptogram on the other. The same machine therefore
            // yields different ids depending on the stored setting.
            if (!IsFromLowVersionUpgrate())
            {
                var cryptogram = IoCContainer.Instance.ResolveInterface<ICryptogram>();
                // biosID is empty only when all six BIOS properties came back empty. Any single
                // non-empty value is enough to hash.
                if (!string.IsNullOrEmpty(biosID))
                {
                    deviceID = cryptogram.GetMD5(biosID);
                }
                else
                {
                    using ManagementObjectSearcher manSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
                    // Only the first physical media entry that reports a serial number is used.
                    foreach (ManagementObject wmi_HD in manSearcher.Get())
                    {
                        // Media without a serial are skipped. If none reports one, deviceID stays
                        // string.Empty and that is what the method returns.
                        if (wmi_HD["SerialNumber"] == null) continue;
                        biosID = wmi_HD["SerialNumber"].ToString().Trim();
                        deviceID = cryptogram.GetMD5(biosID);
                        break;
                    }
                }
            }
            else
            {
                using ManagementObjectSearcher manSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
                foreach (ManagementObject wmi_HD in manSearcher.Get())
                {
                    if (wmi_HD["SerialNumber"] == null) continue;
                    // The serial is trimmed but, unlike the other branch, not hashed.
                    deviceID = wmi_HD["SerialNumber"].ToString().Trim();
                    break;
                }
            }
            return deviceID;
        }

        private bool IsFromLowVersionUpgrate()
        {
            var setting = AppServiceBase<SettingsUtil>.Instance.GetSettingValueBySettingName(SettingsEnum.AppPreviewVersion);
            // The stored value must equal one of these two strings exactly. Any other value,
            // including one with extra spaces, gives false.
            if (setting.Value == "3.2" || setting.Value == "3.02")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private string biosId()
        {
            // The six values are joined with no separator, and a missing property adds nothing.
            // For example, "A"+"B" and "AB"+"" give the same string and so the same hash.
            return identifier("Win32_BIOS", "Manufacturer")
            + identifier("Win32_BIOS", "SMBIOSBIOSVersion")
            + identifier("Win32_BIOS", "IdentificationCode")
            + identifier("Win32_BIOS", "SerialNumber")
            + identifier("Win32_BIOS", "ReleaseDate")
            + identifier("Win32_BIOS", "Version");
        }

        /// <summary>
        /// Returns the named property of the first WMI instance of the class whose value is not
        /// null, or "" if there is none.
        /// </summary>
        private string identifier(string wmiClass, string wmiProperty)
        {
            string result = "";
            using System.Management.ManagementClass mc = new System.Management.ManagementClass(wmiClass);
            using System.Management.ManagementObjectCollection moc = mc.GetInstances();
            foreach (System.Management.ManagementObject mo in moc)
            {
                if (result == "")
                {
                    try
                    {
                        // ToString throws when the property is null, or when its name is unknown.
                        // The empty catch swallows the exception and the loop moves on to the next
                        // instance. Once a value is assigned the loop breaks, even if that value
                        // is an empty string.
                        result = mo[wmiProperty].ToString();
                        break;
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Get device operation system.
        /// </summary>
        public string GetDeviceOS()
        {
            return Environment.OSVersion.ToString();
        }

        /// <summary>
        /// Get tablet use or ebook.
        /// </summary>
        public DeviceTypeEnum GetDeviceType()
        {
            // Fixed value for this implementation, independent of the actual hardware.
            return DeviceTypeEnum.Window;
        }

        public string GetEreaderVersion()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;

            string eReaderVersion = string.Format("{0}.{1}.{2}", version.Major.ToString(), version.Minor.ToString(),
                version.Build.ToString());

            return eReaderVersion;
        }
        public string GetDeviceName()
        {
            // This implementation supplies no device name and always returns null.
            return null;
        }

    }
}
