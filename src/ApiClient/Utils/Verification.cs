/*
 * Licence gate. Check runs the development check under a debugger or designer, and the client
 * check otherwise. Each check builds a hardware fingerprint from WMI queries and encrypts it into
 * a request code (preserial). The licence key is valid when it equals that code encrypted again
 * with the same Cryption. Keys are read from the current user's registry, and a matching key is
 * written back there. Static flags make a passed check return at once on later calls in the same
 * process.
 */
namespace TELVILIO.Licensing
{
    using TELVILIO.Crypto;
    using TELVILIO.Utils;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;

    internal static class Verification
    {
        /// <summary>
        /// One Cryption per purpose: crypDev is used only by the development check, crypClient only
        /// by the client check, crypSystem only by the system-id methods. All three are created
        /// once in the static constructor.
        /// </summary>
        private static Cryption crypDev;
        private static Cryption crypClient;
        private static Cryption crypSystem;
        static  Verification()
        {
            crypDev = new Cryption("developmentauth", "developmentauth");
            crypClient = new Cryption("client", "client");
            crypSystem = new Cryption("systemid", "systemid");
        }
        /// <summary>
        /// If you are in debug mode it will check the development license
        /// Else if you are in Design mode as because assembly is loaded in your IDE, so there is an possibility of Exception while development
        /// Else in release mode it will check the client license
        /// </summary>
        internal static void Check()
        {
            if (Debugger.IsAttached || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                CheckDevLicense();
            else
                CheckEULicense();
        }
        /// <summary>
        /// A flag is set only at the end of a successful check. A failed check throws before that
        /// point, so the next call repeats the full check.
        /// </summary>
        private static bool VerifiedEU;
        private static bool VerifiedDev;

        #region Client Licensing
        private static void CheckEULicense()
        {
            if (VerifiedEU)
                return;

            // The client fingerprint uses only processor and board, joined as
            // "<processor>-<board>", so it survives changes to disks, BIOS or network cards.
            string pid = getProcessorId();
            string bid = getBoardId();
            string hardwareId = pid + "-" + bid;
            if (hardwareId == "" || hardwareId == null)
                throw new Exception("Invalid Hardwares Attached to use this Library");

            // The preserial is the request code placed in ProvideLicenseException; the expected
            // key is the fingerprint encrypted twice.
            string preserial = crypClient.EncryptToAN(hardwareId);
            string serialNo = GetClientRegistryId();

            if (serialNo != crypClient.EncryptToAN(preserial))
            {
                // An empty registry value, which is what GetRegistryId returns when nothing is
                // stored, gives the "Provide" message. Any other mismatch gives "Invalid".
                if (serialNo == "")
                    throw new ProvideLicenseException(LicenseType.Client, preserial, serialNo, "Provide Client License Key");
                else if (serialNo != crypClient.EncryptToAN(preserial))
                    throw new ProvideLicenseException(LicenseType.Client, preserial, serialNo, "Invalid Client License Key");                
                else if (serialNo != crypClient.EncryptToAN(preserial))
                {
                    string filePath = Path.GetFullPath("key.txt");
                    if (File.Exists(filePath))
                        serialNo = File.ReadAllText(filePath);
                    if (serialNo != crypClient.EncryptToAN(preserial))
                        throw new InvalidLicenseException("Invalid Client License Key to operate Application");
                }

                SetClientRegistryId(serialNo);
            }

            VerifiedEU = true;
        }
        #endregion

        #region Development Licensing
        private static void CheckDevLicense()
        {
            if (VerifiedDev)
                return;

            // The entry assembly's GuidAttribute ties the development key to one project. Without
            // that attribute projId is null and adds nothing to the fingerprint.
            Assembly assembly = Assembly.GetEntryAssembly();
            GuidAttribute gattr = assembly.GetCustomAttributes(inherit: true).OfType<GuidAttribute>().FirstOrDefault();
            string projId = null;
            if (gattr != null)
                projId = gattr.Value;
            string pid = getProcessorId();
            string bid = getBoardId();
            string mid = getMacAddresses();
            string biosid = getBiosId();
            string diskid = getDiskId();
            // Six parts joined by hyphens. Adding a disk or a PCI network card changes the text,
            // so a new development key is then needed.
            string hardwareId = projId + "-" + pid + "-" + bid + "-" + mid + "-" + biosid + "-" + diskid;
            if (hardwareId == "" || hardwareId == null)
                throw new Exception("Invalid Hardwares Attached to use this Library");

            string preserial = crypDev.EncryptToAN(hardwareId);
            // The development key is stored under a registry value named after the preserial
            // itself, so each project-and-machine code keeps its own entry.
            string serialNo = GetDevRegistryId(preserial);

            if (serialNo != crypDev.EncryptToAN(preserial))
            {
                // The path is resolved against the process's current directory. File contents are
                // compared exactly as read, with no trimming.
                string filePath = Path.GetFullPath("key.txt");
                if (File.Exists(filePath))
                    serialNo = File.ReadAllText(filePath); 
                if (serialNo == "")
                    throw new ProvideLicenseException(LicenseType.Development, preserial, serialNo, "Provide Development License Key");
                else if (serialNo != crypDev.EncryptToAN(preserial))
                    throw new ProvideLicenseException(LicenseType.Development, preserial, serialNo, "Invalid Development License Key");
                else if (serialNo != crypDev.EncryptToAN(preserial))
                {
                    if (serialNo != crypDev.EncryptToAN(preserial))
                        throw new InvalidLicenseException("Invalid Development License Key");
                }
                // This is reached only after a key from key.txt has matched, so the next run finds
                // that key in the registry.
                SetDevRegistryId(serialNo, preserial);
            }

            VerifiedDev = true;
        }
        #endregion

        #region SystemID
        private static string SystemId;
        private static string ProcessorId;
        private static string BoardId;
        internal static string GetSystemId()
        {
            // The id is computed once and cached. A blank result is recomputed on the next call
            // because of the IsNullOrWhiteSpace test.
            if (string.IsNullOrWhiteSpace(SystemId))
            {
                ProcessorId = getProcessorId();
                BoardId = getBoardId();
                string hardwareId = ProcessorId + "-" + BoardId;
                SystemId = crypSystem.EncryptToAN(hardwareId);
            }
            return SystemId;
        }
        internal static string GetSystemIdEn()
        {
            // Encrypts the system id a second time with the same crypSystem instance.
            return GetSystemIdEn(GetSystemId());
        }
        internal static string GetSystemIdEn(string SystemId)
        {
            return crypSystem.EncryptToAN(SystemId);
        }
        #endregion

        #region Registry Code
        private static string GetClientRegistryId()
        {
            return GetRegistryId("Software\\EvdeNex\\Client\\", "LicenseKey");
        }
        private static string GetDevRegistryId(string serialNo)
        {
            return GetRegistryId("Software\\EvdeNex\\Development\\", serialNo);
        }

        /// <summary>
        /// Reads from the current user's hive only. A missing key or value yields "", which the
        /// licence checks treat as "no key provided".
        /// </summary>
        private static string GetRegistryId(string SubKeyLocation, string KeyName)
        {
            string Id = "";
            // check CurrentUser way
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(SubKeyLocation);
            if (rk != null)
            {
                object value = rk.GetValue(KeyName);
                if (value != null)
                    Id = value.ToString();
                rk.Close();
            }

            return Id;
        }

        internal static void SetClientRegistryId(object value)
        {
            SetRegistryId("Software\\EvdeNex\\Client\\", "LicenseKey", value);
        }
        internal static void SetDevRegistryId(object value, string serialNo)
        {
            SetRegistryId("Software\\EvdeNex\\Development\\", serialNo, value);
        }
        private static void SetRegistryId(string location, string keyname, object value)
        {
            // OpenSubKey returns null when the key does not exist, so it is created before the
            // value is written.
            RegistryKey regkey = Registry.CurrentUser.OpenSubKey(location, true);  // false-ReadOnly , true-ReadandWrite //CurrentUser does not require elevation
            if (regkey == null)
            {
                regkey = Registry.CurrentUser.CreateSubKey(location);
            }
            regkey.SetValue(keyname, value);
            regkey.Close();
        }

        /// <summary>
        /// Writing "" makes the next client check read an empty key and throw the "Provide Client
        /// License Key" error.
        /// </summary>
        internal static void ClearClientRegistryId()
        {
            SetClientRegistryId("");
        }

        internal static void ClearDevRegistryId()
        {

        }
        #endregion

        #region Hardware Devices
        #region get hardwareDevices
        private static string getProcessorId()
        {
            string rtnProcessorId = "";
            // Appends the ProcessorId of every processor with no separator. A null property adds
            // nothing, and a machine where the query finds nothing gives "".
            ManagementObjectSearcher procMulti = new ManagementObjectSearcher("Select * from Win32_Processor");
            foreach (ManagementObject mo in procMulti.Get())
            {
                rtnProcessorId = rtnProcessorId + mo["ProcessorId"];
            }
            return rtnProcessorId;
        }

        private static string getBoardId()
        {
            string rtnString = "";
            // Same pattern using each baseboard's SerialNumber.
            ManagementObjectSearcher procMulti = new ManagementObjectSearcher("Select * from Win32_BaseBoard");
            foreach (ManagementObject mo in procMulti.Get())
            {
                rtnString = rtnString + mo["SerialNumber"];
            }
            return rtnString;
        }

        private static string getMacAddresses()
        {
            string rtnNIC = "";
            // The query already drops adapters without a MAC or PnP id. The loop then keeps only
            // those whose PnP id contains "PCI\", and joins their MACs with no separator.
            ManagementObjectSearcher procMulti = new ManagementObjectSearcher("Select * from Win32_NetworkAdapter WHERE MACAddress IS NOT NULL AND PNPDeviceID IS NOT NULL");

            foreach (ManagementObject mo in procMulti.Get())
            {
                var nicType = mo["PNPDeviceID"].ToString();
                if (nicType.Contains(@"PCI\"))
                {
                    rtnNIC = rtnNIC + mo["MACAddress"];
                }
            }
            return rtnNIC;
        }

        private static string getBiosId()
        {
            string rtnString = "";
            // Six BIOS properties of each entry are appended in a fixed order, so a BIOS update
            // that changes the version or date changes the fingerprint.
            ManagementObjectSearcher mosearcher = new ManagementObjectSearcher("Select * from Win32_BIOS");
            foreach (ManagementObject k in mosearcher.Get())
            {
                rtnString = rtnString + k["Manufacturer"];
                rtnString = rtnString + k["SMBIOSBIOSVersion"];
                rtnString = rtnString + k["IdentificationCode"];
                rtnString = rtnString + k["SerialNumber"];
                rtnString = rtnString + k["ReleaseDate"];
                rtnString = rtnString + k["Version"];
            }
            return rtnString;
        }

        private static string getDiskId()
        {
            string rtnString = "";
            // Model, signature and head count of each drive are appended in the order WMI returns
            // the drives.
            ManagementObjectSearcher mosearcher = new ManagementObjectSearcher("Select * from Win32_DiskDrive");
            foreach (ManagementObject k in mosearcher.Get())
            {
                rtnString = rtnString + k["Model"];
                rtnString = rtnString + k["Signature"];
                rtnString = rtnString + k["TotalHeads"];
            }
            return rtnString;
        }
        #endregion
        #endregion
    }
}
