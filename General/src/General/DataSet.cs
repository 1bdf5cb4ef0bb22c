using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace General
{
    /// <summary>
    /// What the programs know about the machine and the server: the update and hotfix lists for
    /// the update agent, the FAQ list and system information for the help desk.
    /// </summary>
    public class DataSet
    {
        #region Variables

        private ConfigSettings m_ConfigSetting = null;
        private string m_sMarketingName = null;
        private string m_sProductSerialNumber = null;
        private string m_sOsVersionCaptionAndArchitecture = null;
        private string m_sOsSerialNumber = null;
        private string m_sHdiVersion = null;
        private string m_sBiosVersion = null;
        private string m_sBiosReleaseDate = null;
        private string m_sEcVersion = null;
        private string m_sVBiosVersion = null;

        #endregion

        public DataSet()
        {
            FaqLst = new ObservableCollection<Driver>(ReadListFromFile(Constants.__FN_DAT_FAQ_HISTORY_LIST__));
            DrvLst_NeedToBeUpdated = new List<Driver>();
            HotfixLst_NeedToBeUpdated = new List<Driver>();
        }

        #region Update

        public ConfigSettings ConfigSetting
        {
            get
            {
                if (m_ConfigSetting == null)
                {
                    m_ConfigSetting = new ConfigSettings();
                }
                return m_ConfigSetting;
            }
        }

        public List<Driver> DrvLst_NeedToBeUpdated { get; private set; }
        public List<Driver> HotfixLst_NeedToBeUpdated { get; private set; }

        /// <summary>
        /// Link of the new help desk version found by the last check; empty before a check.
        /// </summary>
        public string DownloadURL
        {
            get
            {
                Driver helpDesk = GetNewVersionOfHelpDesk();
                return helpDesk == null ? "" : helpDesk.Link;
            }
        }

        /// <summary>
        /// True when the machine's manufacturer contains one of the manufacturer list, case
        /// ignored.
        /// </summary>
        public bool IsPelravelProduct
        {
            get
            {
                string manufacturer = ReadWmi("Win32_ComputerSystem", "Manufacturer");
                return Constants.__MANUFACTURER_LIST__.Any(x => manufacturer.IndexOf(x, StringComparison.OrdinalIgnoreCase) >= 0);
            }
        }

        /// <summary>
        /// Asks the server for the drivers and applications of the product (the machine's own
        /// when empty); an item is needed when an installed program of the same name has an older
        /// version.
        /// </summary>
        public void CheckForDriverAndAppUpdates(string productName)
        {
            List<Driver> installed = SysInfo.GetInstalledApplicationList().ToList();

            DrvLst_NeedToBeUpdated = QueryList("get_driver_list", string.IsNullOrEmpty(productName) ? MarketingName : productName)
                .Where(item => installed.Any(app => string.Equals(app.Name, item.Name, StringComparison.OrdinalIgnoreCase)
                                                    && IsOlderVersion(app.DisplayVersion, item.DisplayVersion)))
                .ToList();
        }

        public Driver GetNewVersionOfHelpDesk()
        {
            return DrvLst_NeedToBeUpdated.FirstOrDefault(x => string.Equals(x.Name, Constants.__FN_EXE_FENDETIA__, StringComparison.OrdinalIgnoreCase));
        }

        public void SetRegOfNewHelpDesk(string version)
        {
            try
            {
                using (RegistryKey subkey = Registry.CurrentUser.CreateSubKey(ConfigSetting.LiveUpdateKeyPath))
                {
                    subkey.SetValue(Constants.__REG_KEYNAME_LIVE_UPDATE_EXIST_NEW_HELP_DESK_IN_SERVER__, version ?? "");
                }
            }
            catch (Exception ex)
            {
                Helpers.ShowDebug(ex.Message, false);
            }
        }

        /// <summary>
        /// Hotfixes of the server that the history file does not list with the same name and
        /// version.
        /// </summary>
        public void CheckForHotfixUpdates()
        {
            List<Driver> history = ReadListFromFile(Constants.__FN_DAT_HOTFIX_HISTORY_LIST__);

            HotfixLst_NeedToBeUpdated = QueryList("get_hotfix_list", MarketingName)
                .Where(item => !history.Any(h => h.Name == item.Name && h.DisplayVersion == item.DisplayVersion))
                .ToList();
        }

        /// <summary>
        /// Writes the hotfixes for the hotfix manager.
        /// </summary>
        public void SaveNewHotfixToFile(List<Driver> hotfixes)
        {
            WriteListToFile(Constants.__FN_DAT_HOTFIX_NEW_LIST__, hotfixes);
        }

        private List<Driver> QueryList(string dType, string productName)
        {
            string result = Connect.QueryServer(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("dType", dType),
                new KeyValuePair<string, string>("productName", productName),
                new KeyValuePair<string, string>("code", Connect.GenerateEncryptCode()),
                new KeyValuePair<string, string>("lang", UiLanguage),
            });

            try
            {
                // "Empty result." and an empty answer after an error mean no items.
                return JsonConvert.DeserializeObject<List<Driver>>(result) ?? new List<Driver>();
            }
            catch (JsonException)
            {
                return new List<Driver>();
            }
        }

        private static bool IsOlderVersion(string installed, string offered)
        {
            Version vInstalled, vOffered;
            if (Version.TryParse(installed, out vInstalled) && Version.TryParse(offered, out vOffered))
            {
                return vInstalled < vOffered;
            }
            return string.CompareOrdinal(installed, offered) < 0;
        }

        #endregion

        #region FAQ

        /// <summary>
        /// FAQ entries: Name is the title, Link the URL. Starts with the cached list.
        /// </summary>
        public ObservableCollection<Driver> FaqLst { get; private set; }

        /// <summary>
        /// The UI language's region letters, as the pop-up sends them: "zh-tw" gives "tw", "en-us"
        /// gives "us".
        /// </summary>
        public string UiLanguage
        {
            get
            {
                string languageName = CultureInfo.CurrentUICulture.Name.ToLower();
                return languageName.Length > 2 ? languageName.Substring(3, 2) : languageName;
            }
        }

        /// <summary>
        /// Replaces the FAQ list with the server's entries (title, url) whose title contains the
        /// keyword, or all when the keyword is empty.
        /// </summary>
        public void GetFaqListFromServer(string json, string keyword)
        {
            FaqLst.Clear();
            foreach (JObject item in JsonConvert.DeserializeObject<JArray>(json))
            {
                string title = item.Value<string>("title");
                if (string.IsNullOrEmpty(keyword) || (title != null && title.Contains(keyword)))
                {
                    FaqLst.Add(new Driver { Name = title, Link = item.Value<string>("url") });
                }
            }
        }

        public void SaveFaqLstToFile(List<Driver> faqs)
        {
            WriteListToFile(Constants.__FN_DAT_FAQ_HISTORY_LIST__, faqs);
        }

        #endregion

        #region System information

        public string MarketingName
        {
            get { return m_sMarketingName ?? (m_sMarketingName = ReadWmi("Win32_ComputerSystemProduct", "Name")); }
        }

        public string ProductSerialNumber
        {
            get { return m_sProductSerialNumber ?? (m_sProductSerialNumber = ReadWmi("Win32_BIOS", "SerialNumber")); }
        }

        public string OsVersionCaptionAndArchitecture
        {
            get
            {
                return m_sOsVersionCaptionAndArchitecture ?? (m_sOsVersionCaptionAndArchitecture =
                    (ReadWmi("Win32_OperatingSystem", "Caption") + " " + ReadWmi("Win32_OperatingSystem", "OSArchitecture")).Trim());
            }
        }

        /// <summary>
        /// The Windows product key held in the firmware.
        /// </summary>
        public string OsSerialNumber
        {
            get { return m_sOsSerialNumber ?? (m_sOsSerialNumber = ReadWmi("SoftwareLicensingService", "OA3xOriginalProductKey")); }
        }

        /// <summary>
        /// The factory image build that the OEM information key records.
        /// </summary>
        public string HdiVersion
        {
            get
            {
                return m_sHdiVersion ?? (m_sHdiVersion = ReadRegistry(
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\OEMInformation", "HDI"));
            }
        }

        public string BiosVersion
        {
            get { return m_sBiosVersion ?? (m_sBiosVersion = ReadWmi("Win32_BIOS", "SMBIOSBIOSVersion")); }
        }

        public string BiosReleaseDate
        {
            get { return m_sBiosReleaseDate ?? (m_sBiosReleaseDate = ReadWmi("Win32_BIOS", "ReleaseDate")); }
        }

        public string EcVersion
        {
            get
            {
                if (m_sEcVersion == null)
                {
                    string major = ReadWmi("Win32_BIOS", "EmbeddedControllerMajorVersion");
                    m_sEcVersion = string.IsNullOrEmpty(major) ? "" : major + "." + ReadWmi("Win32_BIOS", "EmbeddedControllerMinorVersion");
                }
                return m_sEcVersion;
            }
        }

        /// <summary>
        /// The video BIOS string of the first display adapter.
        /// </summary>
        public string VBiosVersion
        {
            get
            {
                return m_sVBiosVersion ?? (m_sVBiosVersion = ReadRegistry(
                    @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}\0000",
                    "HardwareInformation.BiosString"));
            }
        }

        /// <summary>
        /// The property of the first WMI object of the class; "" when there is none or WMI fails.
        /// </summary>
        private static string ReadWmi(string wmiClass, string property)
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT " + property + " FROM " + wmiClass))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        return Convert.ToString(obj[property]).Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                Helpers.ShowDebug(ex.Message, true);
            }
            return "";
        }

        private static string ReadRegistry(string keyName, string valueName)
        {
            try
            {
                object value = Registry.GetValue(keyName, valueName, null);
                byte[] bytes = value as byte[];
                return bytes != null ? Encoding.Unicode.GetString(bytes).TrimEnd('\0') : Convert.ToString(value);
            }
            catch (Exception ex)
            {
                Helpers.ShowDebug(ex.Message, true);
                return "";
            }
        }

        #endregion

        #region Files

        private static List<Driver> ReadListFromFile(string filename)
        {
            try
            {
                string path = Path.Combine(Constants.__FOLDER_PATH_TO_APPLICATION_SETTINGS__, filename);
                if (File.Exists(path))
                {
                    return JsonConvert.DeserializeObject<List<Driver>>(File.ReadAllText(path)) ?? new List<Driver>();
                }
            }
            catch (Exception ex)
            {
                Helpers.Log("[ERROR]: Failed to read " + filename + ". " + ex.Message);
            }
            return new List<Driver>();
        }

        private static void WriteListToFile(string filename, List<Driver> drivers)
        {
            try
            {
                Directory.CreateDirectory(Constants.__FOLDER_PATH_TO_APPLICATION_SETTINGS__);
                File.WriteAllText(Path.Combine(Constants.__FOLDER_PATH_TO_APPLICATION_SETTINGS__, filename), JsonConvert.SerializeObject(drivers, Formatting.Indented));
            }
            catch (Exception ex)
            {
                Helpers.Log("[ERROR]: Failed to write " + filename + ". " + ex.Message);
            }
        }

        #endregion
    }
}
