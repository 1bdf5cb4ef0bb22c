/*
 * Keeps three groups of per-user settings (live update, hotfix and notice) as string arrays
 * mirrored in HKCU registry keys, and builds the paths of shared data folders. The constructor
 * first makes sure the parent key and the three child keys exist, then LoadAppSettings reads each
 * group into its array, fills gaps with defaults and writes the group back when any value was
 * missing. SetConfigSetting changes one array slot and at once rewrites that group's key. The Get
 * methods parse the cached strings and fall back to fixed values when parsing fails. Registry and
 * folder errors go to Helpers.ShowDebug instead of being thrown.
 */
using System.IO;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace General
{
    public class ConfigSettings
    {
        #region ENUMs

        /// <summary>
        /// Selects a slot in a group's array: LastNotifyTime is slot 0, CheckPeriod slot 1 and
        /// LastUpdateFaq slot 2, as SetConfigSetting maps them.
        /// </summary>
        public enum CfgKey
        {
            LastNotifyTime,
            CheckPeriod,
            LastUpdateFaq,
        };

        /// <summary>
        /// Selects which registry child key and which settings array a call works on.
        /// </summary>
        public enum CfgType
        {
            LiveUpdate,
            Hotfix,

            /// <summary>
            /// Notice = News + FAQ
            /// </summary>
            Notice,
        }

        #endregion

        #region ENUMs

        /// <summary>
        /// The period getters return plain ints, so callers can compare the result with these
        /// values; Never is what they return when a stored period can't be converted.
        /// </summary>
        public enum CheckingPeriod : int
        {
            Weekly = 7,
            Monthly = 30,
            Quarterly = 90,
            Never = 65535,
        }

        #endregion

        #region Variables

        /// <summary>
        /// Cached values for each group, null until ReadRegistryToVariables or WriteRegistry fills
        /// them. Live update holds last update and period; hotfix has the same two slots; notice
        /// holds news last update, period and FAQ last update.
        /// </summary>
        private string[] m_sLiveUpdateSettings = null;
        private string[] m_sHotfixSettings = null;
        private string[] m_sNoticeSettings = null;

        /// <summary>
        /// Root of every key path this class builds. The constructor may extend it, so it must be
        /// final before any registry access, which is why that step comes first.
        /// </summary>
        private string m_sReg_key_software = @"SOFTWARE";

        #endregion

        public ConfigSettings()
        {
            // Exception for 64-bit system.
            if (Environment.Is64BitOperatingSystem)
            {
                // Appended once here, so every later path, LiveUpdateKeyPath included, points
                // below the Wow6432Node node of HKCU\SOFTWARE.
                m_sReg_key_software += @"\Wow6432Node";
            }

            try
            {
                // CreateSubKey opens the key or creates it when missing. The parent is made before
                // the children, and each handle is closed straight away because only the key's
                // existence matters here.
                using (RegistryKey subkey = Registry.CurrentUser.CreateSubKey(
                    m_sReg_key_software + @"\MSI\" + Constants.__WINDOW_TITLE_OF_HELP_DESK__))
                {
                    subkey.Close();
                }

                using (RegistryKey subkey = Registry.CurrentUser.CreateSubKey(
                    m_sReg_key_software + @"\MSI\" + Constants.__WINDOW_TITLE_OF_HELP_DESK__ +
                    @"\" + Constants.__REG_SUBKEY_LIVE_UPDATE__))
                {
                    subkey.Close();
                }

                using (RegistryKey subkey = Registry.CurrentUser.CreateSubKey(
                    m_sReg_key_software + @"\MSI\" + Constants.__WINDOW_TITLE_OF_HELP_DESK__ +
                    @"\" + Constants.__REG_SUBKEY_HOTFIX__))
                {
                    subkey.Close();
                }

                using (RegistryKey subkey = Registry.CurrentUser.CreateSubKey(
                    m_sReg_key_software + @"\MSI\" + Constants.__WINDOW_TITLE_OF_HELP_DESK__ +
                    @"\" + Constants.__REG_SUBKEY_NOTICE__))
                {
                    subkey.Close();
                }

            }
            catch (Exception ex)
            {
                // A failure here is only reported; LoadAppSettings still runs, and its own
                // CreateSubKey calls try again.
                Helpers.ShowDebug(ex.Message, false);
            }

            // Must run after the path is final. It leaves each array non-null unless both reading
            // and writing of a group throw, and SetConfigSetting and the getters rely on that.
            LoadAppSettings();
        }

        ~ConfigSettings()
        {
            
        }

        /// <summary>
        /// Opens the parent under HKCU with write access, creates the child when no child of that
        /// name exists, and returns the child opened read-only. The parent is disposed on return,
        /// but the returned child is a separate key that the caller must close. Returns null when
        /// the parent is missing or any call throws.
        /// </summary>
        private RegistryKey OpenSubKey(string parentkeyname, string subkeyname)
        {
            try
            {
                using (RegistryKey subkey = Registry.CurrentUser.OpenSubKey(parentkeyname, true))
                {
                    if (subkey != null)
                    {
                        string[] subkeyNames = subkey.GetSubKeyNames();
                        if (!subkeyNames.Contains(subkeyname))
                        {
                            subkey.CreateSubKey(subkeyname);
                            return subkey.OpenSubKey(subkeyname);
                        }
                        else
                        {
                            return subkey.OpenSubKey(subkeyname);
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Helpers.ShowDebug(ex.Message, false);
                return null;
            }
        }

        /// <summary>
        /// Stores value in the slot selected by cstype and cskey, then rewrites every value of that
        /// group to the registry. Pairs without a case, such as Hotfix with CheckPeriod, change
        /// nothing and write nothing. The arrays must already exist, which the constructor
        /// arranges.
        /// </summary>
        public void SetConfigSetting(CfgType cstype, CfgKey cskey, string value, bool SaveNow = false)
        {
            switch (cstype)
            {

                case CfgType.LiveUpdate:
                    switch (cskey)
                    {
                        case CfgKey.LastNotifyTime:
                            m_sLiveUpdateSettings[0] = value;
                            // WriteRegistry saves the whole group from the array, not just this
                            // slot.
                            WriteRegistry(CfgType.LiveUpdate);
                            break;
                        case CfgKey.CheckPeriod:
                            m_sLiveUpdateSettings[1] = value;
                            WriteRegistry(CfgType.LiveUpdate);
                            break;
                    }
                    break;

                case CfgType.Hotfix:
                    switch (cskey)
                    {
                        case CfgKey.LastNotifyTime:
                            m_sHotfixSettings[0] = value;
                            WriteRegistry(CfgType.Hotfix);
                            break;
                    }
                    break;

                case CfgType.Notice:
                    switch (cskey)
                    {
                        case CfgKey.LastNotifyTime:
                            m_sNoticeSettings[0] = value;
                            WriteRegistry(CfgType.Notice);
                            break;
                        case CfgKey.CheckPeriod:
                            m_sNoticeSettings[1] = value;
                            WriteRegistry(CfgType.Notice);
                            break;
                        case CfgKey.LastUpdateFaq:
                            m_sNoticeSettings[2] = value;
                            WriteRegistry(CfgType.Notice);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads each group's key into its array. A false result (a value missing or empty, or an
        /// error) leads to WriteRegistry, which saves the loaded values plus defaults for the gaps,
        /// so the next load finds every value. For example, a notice key with no period entry makes
        /// the read return false, slot 1 keeps its default, and all three values are then written.
        /// </summary>
        internal void LoadAppSettings()
        {
            if (!this.ReadRegistryToVariables(CfgType.LiveUpdate))
            {
                WriteRegistry(CfgType.LiveUpdate);
            }

            if (!this.ReadRegistryToVariables(CfgType.Hotfix))
            {
                WriteRegistry(CfgType.Hotfix);
            }

            if (!this.ReadRegistryToVariables(CfgType.Notice))
            {
                WriteRegistry(CfgType.Notice);
            }
        }
        
        /// <summary>
        /// The HKCU path of the Live Update key that this class writes.
        /// </summary>
        internal string LiveUpdateKeyPath
        {
            get { return m_sReg_key_software + @"\MSI\" + Constants.__WINDOW_TITLE_OF_HELP_DESK__ +
                         @"\" + Constants.__REG_SUBKEY_LIVE_UPDATE__; }
        }

        /// <summary>
        /// Sits inside CompanyFolderPath, so CreateFolders has to create the company folder first.
        /// </summary>
        public string ApplicationFolderPath
        {
            get { return Path.Combine(this.CompanyFolderPath,
                                      Constants.__FOLDER_NAME_APPLICATION__); }
        }
        
        public string CompanyFolderPath
        {
            get { return Path.Combine(Constants.__FOLDER_PATH_CommonApplicationData__,
                                      Constants.__FOLDER_NAME_COMPANY__); }
        }
        
        /// <summary>
        /// Creates the company folder and then the application folder below it, each only when
        /// missing, so access rules are added only on the call that creates the folder. An error is
        /// reported through ShowDebug, and the rest of the method is skipped.
        /// </summary>
        private void CreateFolders(bool allUsers)
        {
            try
            {
                DirectoryInfo di;
                DirectorySecurity ds;
                FileSystemAccessRule rule;
                bool isModified;
                
                // The built-in Users group; both access rules grant it Modify.
                SecurityIdentifier si = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                
                if (!Directory.Exists(this.CompanyFolderPath))
                {
                    di = Directory.CreateDirectory(this.CompanyFolderPath);
                    ds = di.GetAccessControl();    
                    // No inheritance flags, so this rule covers the company folder itself and not
                    // what is created inside it.
                    rule = new FileSystemAccessRule(si, FileSystemRights.Modify, AccessControlType.Allow);
                    ds.ModifyAccessRule(AccessControlModification.Add, rule, out isModified);
                    di.SetAccessControl(ds);
                }
                
                if (!Directory.Exists(this.ApplicationFolderPath))
                {
                    di = Directory.CreateDirectory(this.ApplicationFolderPath);
                    
                    // The application folder's contents get the extra rule only for an all-users
                    // setup.
                    if (allUsers)
                    {
                        ds = di.GetAccessControl();
                        // InheritOnly with object and container inheritance makes the rule apply
                        // to files and subfolders created inside the folder, not to the folder
                        // itself.
                        rule = new FileSystemAccessRule(si, FileSystemRights.Modify, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                        ds.ModifyAccessRule(AccessControlModification.Add, rule, out isModified);
                        di.SetAccessControl(ds);
                    }
                }    
            }
            catch (Exception ex)
            {
                Helpers.ShowDebug(ex.Message, false);
            }
        }

        /// <summary>
        /// Saves one group's array to its HKCU key, creating the key if needed. When the array is
        /// still null it is first filled with defaults, so this call also seeds a fresh key.
        /// </summary>
        private void WriteRegistry(CfgType cstype)
        {
            try
            {
                switch (cstype)
                {
                    case CfgType.LiveUpdate:                        
                        using (RegistryKey subkey =
                               Registry.CurrentUser.CreateSubKey(
                                   m_sReg_key_software + @"\MSI\" + Constants.__WINDOW_TITLE_OF_HELP_DESK__ +
                                   @"\" + Constants.__REG_SUBKEY_LIVE_UPDATE__))
                        {
                            if (subkey != null)
                            {
                                if (m_sLiveUpdateSettings == null)
                                {
                                    // Default order matches the slots: last update in 0 and period
                                    // in 1.
                                    m_sLiveUpdateSettings = new string[2] {Constants.__DEFAULT_LAST_UPDATE__, Constants.__DEFAULT_CHECK_UPDATE_PERIOD__};
                                }
                                
                                subkey.SetValue(Constants.__REG_KEYNAME_LIVE_UPDATE_LAST_UPDATE__, m_sLiveUpdateSettings[0]);
                                subkey.SetValue(Constants.__REG_KEYNAME_LIVE_UPDATE_PERIOD__, m_sLiveUpdateSettings[1]);
                                
                                subkey.Close();
                            }
                        }
                        break;
                    
                    case CfgType.Hotfix:
                        using (RegistryKey subkey =
                            Registry.CurrentUser.CreateSubKey(
                                   m_sReg_key_software + @"\MSI\" + Constants.__WINDOW_TITLE_OF_HELP_DESK__ +
                                   @"\" + Constants.__REG_SUBKEY_HOTFIX__))
                        {
                            if (subkey != null)
                            {
                                if (m_sHotfixSettings == null)
                                {
                                    m_sHotfixSettings = new string[2] { Constants.__DEFAULT_LAST_UPDATE__, Constants.__DEFAULT_CHECK_UPDATE_PERIOD__ };
                                }
                                
                                // Only slot 0 is stored for hotfix; slot 1 keeps the default from
                                // the initializer.
                                subkey.SetValue(Constants.__REG_KEYNAME_HOTFIX_LAST_UPDATE__, m_sHotfixSettings[0]);
                                
                                subkey.Close();
                            }
                        }
                        break;
                    
                    case CfgType.Notice:
                        using (RegistryKey subkey =
                            Registry.CurrentUser.CreateSubKey(
                                   m_sReg_key_software + @"\MSI\" + Constants.__WINDOW_TITLE_OF_HELP_DESK__ +
                                   @"\" + Constants.__REG_SUBKEY_NOTICE__))
                        {
                            if (subkey != null)
                            {
                                if (m_sNoticeSettings == null)
                                {
                                    // Slots 0 and 2 share the same last-update default; slot 1
                                    // uses the news period default.
                                    m_sNoticeSettings = new string[3]{Constants.__DEFAULT_LAST_UPDATE__, Constants.__DEFAULT_CHECK_NEWS_PERIOD__, Constants.__DEFAULT_LAST_UPDATE__};
                                }
                                
                                subkey.SetValue(Constants.__REG_KEYNAME_NOTICE_NEWS_LAST_UPDATE__, m_sNoticeSettings[0]);
                                subkey.SetValue(Constants.__REG_KEYNAME_NOTICE_PERIOD__, m_sNoticeSettings[1]);
                                subkey.SetValue(Constants.__REG_KEYNAME_NOTICE_FAQ_LAST_UPDATE__, m_sNoticeSettings[2]);
                                
                                subkey.Close();
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Helpers.ShowDebug(ex.Message, false);
            }
        }
        
        /// <summary>
        /// Loads one group's values into its array and returns true only when every value the group
        /// uses exists and is non-empty. The array is created with defaults first, so a missing
        /// value keeps its default while the other values still load. Returns false if the key
        /// can't be obtained or anything throws.
        /// </summary>
        private bool ReadRegistryToVariables(CfgType cstype)
        {
            bool isSuccessful = true;

            try
            {
                switch (cstype)
                {
                    case CfgType.LiveUpdate:
                        using (RegistryKey subkey =
                               Registry.CurrentUser.CreateSubKey(
                                   m_sReg_key_software + @"\MSI\" + Constants.__WINDOW_TITLE_OF_HELP_DESK__ +
                                   @"\" + Constants.__REG_SUBKEY_LIVE_UPDATE__))
                        {
                            if (subkey != null)
                            {
                                if (m_sLiveUpdateSettings == null)
                                {
                                    m_sLiveUpdateSettings = new string[2] {Constants.__DEFAULT_LAST_UPDATE__, Constants.__DEFAULT_CHECK_UPDATE_PERIOD__};
                                }
                                
                                // An empty string counts as missing: the slot keeps its default
                                // and the result becomes false, yet the next value is still read.
                                if (subkey.GetValue(Constants.__REG_KEYNAME_LIVE_UPDATE_LAST_UPDATE__) == null ||
                                    string.IsNullOrEmpty(subkey.GetValue(Constants.__REG_KEYNAME_LIVE_UPDATE_LAST_UPDATE__).ToString()))
                                {
                                    isSuccessful = false;
                                }
                                else
                                {
                                    m_sLiveUpdateSettings[0] = subkey.GetValue(Constants.__REG_KEYNAME_LIVE_UPDATE_LAST_UPDATE__).ToString();
                                }
                                
                                if (subkey.GetValue(Constants.__REG_KEYNAME_LIVE_UPDATE_PERIOD__) == null ||
                                    string.IsNullOrEmpty(subkey.GetValue(Constants.__REG_KEYNAME_LIVE_UPDATE_PERIOD__).ToString()))
                                {
                                    isSuccessful = false;
                                }
                                else
                                {
                                    m_sLiveUpdateSettings[1] = subkey.GetValue(Constants.__REG_KEYNAME_LIVE_UPDATE_PERIOD__).ToString();
                                }

                                subkey.Close();
                                
                                // Returning inside the using block still disposes the key.
                                return isSuccessful;
                            }
                        }
                        break;
                    
                    case CfgType.Hotfix:
                        using (RegistryKey subkey =
                            Registry.CurrentUser.CreateSubKey(
                                   m_sReg_key_software + @"\MSI\" + Constants.__WINDOW_TITLE_OF_HELP_DESK__ +
                                   @"\" + Constants.__REG_SUBKEY_HOTFIX__))
                        {
                            if (subkey != null)
                            {
                                if (m_sHotfixSettings == null)
                                {
                                    m_sHotfixSettings = new string[2] { Constants.__DEFAULT_LAST_UPDATE__, Constants.__DEFAULT_CHECK_UPDATE_PERIOD__ };
                                }
                                
                                if (subkey.GetValue(Constants.__REG_KEYNAME_HOTFIX_LAST_UPDATE__) == null ||
                                    string.IsNullOrEmpty(subkey.GetValue(Constants.__REG_KEYNAME_HOTFIX_LAST_UPDATE__).ToString()))
                                {
                                    isSuccessful = false;
                                }
                                else
                                {
                                    m_sHotfixSettings[0] = subkey.GetValue(Constants.__REG_KEYNAME_HOTFIX_LAST_UPDATE__).ToString();
                                }
                                
                                subkey.Close();
                                
                                return isSuccessful;
                            }
                        }
                        break;
                    
                    case CfgType.Notice:
                        using (RegistryKey subkey =
                            Registry.CurrentUser.CreateSubKey(
                                   m_sReg_key_software + @"\MSI\" + Constants.__WINDOW_TITLE_OF_HELP_DESK__ +
                                   @"\" + Constants.__REG_SUBKEY_NOTICE__))
                        {
                            if (subkey != null)
                            {
                                if (m_sNoticeSettings == null)
                                {
                                    m_sNoticeSettings = new string[3]{Constants.__DEFAULT_LAST_UPDATE__, Constants.__DEFAULT_CHECK_NEWS_PERIOD__, Constants.__DEFAULT_LAST_UPDATE__};
                                }
                                
                                if (subkey.GetValue(Constants.__REG_KEYNAME_NOTICE_NEWS_LAST_UPDATE__) == null ||
                                    string.IsNullOrEmpty(subkey.GetValue(Constants.__REG_KEYNAME_NOTICE_NEWS_LAST_UPDATE__).ToString()))
                                {
                                    isSuccessful = false;
                                }
                                else
                                {
                                    m_sNoticeSettings[0] = subkey.GetValue(Constants.__REG_KEYNAME_NOTICE_NEWS_LAST_UPDATE__).ToString();
                                }
                                
                                if (subkey.GetValue(Constants.__REG_KEYNAME_NOTICE_PERIOD__) == null ||
                                    string.IsNullOrEmpty(subkey.GetValue(Constants.__REG_KEYNAME_NOTICE_PERIOD__).ToString()))
                                {
                                    isSuccessful = false;
                                }
                                else
                                {
                                    m_sNoticeSettings[1] = subkey.GetValue(Constants.__REG_KEYNAME_NOTICE_PERIOD__).ToString();
                                }
                                
                                if (subkey.GetValue(Constants.__REG_KEYNAME_NOTICE_FAQ_LAST_UPDATE__) == null ||
                                    string.IsNullOrEmpty(subkey.GetValue(Constants.__REG_KEYNAME_NOTICE_FAQ_LAST_UPDATE__).ToString()))
                                {
                                    isSuccessful = false;
                                }
                                else
                                {
                                    m_sNoticeSettings[2] = subkey.GetValue(Constants.__REG_KEYNAME_NOTICE_FAQ_LAST_UPDATE__).ToString();
                                }
                                
                                subkey.Close();
                                
                                return isSuccessful;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Helpers.ShowDebug(ex.Message, false);
            }
            // Reached after an exception, or when CreateSubKey returned null and the case broke
            // out of the switch.
            return false;
        }
        
        /// <summary>
        /// Parses live update slot 0, which must be exactly eight digits: four for the year, then
        /// two each for month and day. Any failure, including a null array or slot, falls back to
        /// the fixed date parsed from the literal in the catch.
        /// </summary>
        public DateTime GetLastUpdateDatetime()
        {
            DateTime dtResult = new DateTime();
            try
            {
                dtResult = DateTime.ParseExact(m_sLiveUpdateSettings[0], @"yyyyMMdd", null);
            }
            catch (Exception ex)
            {
                Helpers.ShowDebug(ex.Message, false);
                dtResult = DateTime.ParseExact(@"20110101", @"yyyyMMdd", null);
            }
            return dtResult;
        }

        /// <summary>
        /// Converts live update slot 1 with Convert.ToInt32. For example, "30" gives 30, equal to
        /// CheckingPeriod.Monthly; a null string gives 0; text such as "abc" throws
        /// FormatException, so Never is returned.
        /// </summary>
        public int GetLiveUpdateCheckingPeriod()
        {
            try
            {
                return Convert.ToInt32(m_sLiveUpdateSettings[1]);
            }
            catch (Exception ex)
            {
                Helpers.ShowDebug(ex.Message, false);
                return (int) CheckingPeriod.Never;
            }
        }

        /// <summary>
        /// Same conversion on notice slot 1, which holds the value read from the notice period
        /// entry or its default.
        /// </summary>
        public int GetNoticeCheckingPeriod()
        {
            try
            {
                return Convert.ToInt32(m_sNoticeSettings[1]);
            }
            catch (Exception ex)
            {
                Helpers.ShowDebug(ex.Message, false);
                return (int) CheckingPeriod.Never;
            }
        }

        /// <summary>
        /// Hotfix slot 1 is never read from or written to the registry, so this converts the
        /// default period placed there when the array was created.
        /// </summary>
        public int GetHotfixCheckingPeriod()
        {
            try
            {
                return Convert.ToInt32(m_sHotfixSettings[1]);
            }
            catch (Exception ex)
            {
                Helpers.ShowDebug(ex.Message, false);
                return (int) CheckingPeriod.Never;
            }
        }

    }
}
