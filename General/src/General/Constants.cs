/*
 * Holds the shared names and values that the program's tools agree on: window titles, data and
 * executable file names, folder and registry paths, command-line argument words, scheduled task
 * names and default settings. All fields are mutable statics whose initializers run in textual
 * order when the class is first used. Fields built from other fields, such as the executable list,
 * the settings folder and the registry path, therefore capture the values present at that moment.
 * Initializing the class also registers a window message through NativeMethods, and the numbered
 * codes below are sent with that message.
 */
using System;

namespace General
{
    public class Constants
    {
        // 目前正在執行的產品目錄名稱
        public static string __PROJECT_NAME_OF_HELP_DESK__ = "HELP DESK";

        // Window Title
        public static string __WINDOW_TITLE_OF_NOTICE__ = "PELRAVEL Notification";
        public static string __WINDOW_TITLE_OF_LIVE_UPDATE__ = "PELRAVEL LIVE UPDATE";
        /// <summary>
        /// __FOLDER_NAME_APPLICATION__ and __REG_HELP_DESK__ both reuse this title, so changing it
        /// also moves the settings folder and the registry path.
        /// </summary>
        public static string __WINDOW_TITLE_OF_HELP_DESK__ = "PELRAVEL HELP DESK";
        public static string __WINDOW_TITLE_OF_LIVE_UPDATE_AGENT__ = "PELRAVEL UPDATE AGENT";
        public static string __WINDOW_TITLE_OF_UPDATER__ = "PELRAVEL UPDATER";
        public static string __WINDOW_TITLE_OF_HOTFIX_MANAGER__ = "PELRAVEL HOTFIX MANAGER";

        // File Path
        public static string __FN_DAT_UPDATE_NEW_LIST__ = "NewUpdates.dat";
        /// <summary>
        /// The .dat names are bare file names, and no folder is joined to them here.
        /// </summary>
        public static string __FN_DAT_UPDATE_HISTORY_LIST__ = "UpdateHistory.dat";
        public static string __FN_DAT_UPDATE_PROGRESS__ = "UpdateProgress.dat";
        public static string __FN_DAT_HOTFIX_NEW_LIST__ = "NewHotfix.dat";
        public static string __FN_DAT_HOTFIX_HISTORY_LIST__ = "HotfixHistory.dat";
        public static string __FN_DAT_HOTFIX_PROGRESS__ = "HotfixProgress.dat";
        public static string __FN_DAT_FAQ_HISTORY_LIST__ = "FaqHistory.dat";
        public static string __FN_CONFIG_SETTINGS__ = "ConfigSettings.dat";

        // Executable File Names
        public static string __FN_EXE_PELRAVEL_LIVE_UPDATE__ = "PELRAVEL Live Update";
        public static string __FN_EXE_FENDETIA__ = "PELRAVEL Help Desk";
        public static string __FN_EXE_PELRAVEL_LIVE_UPDATE_AGENT__ = "PELRAVEL Update Agent";
        public static string __FN_EXE_PELRAVEL_NOTICE__ = "PELRAVEL Notification";
        public static string __FN_EXE_PELRAVEL_GUID_TOOL__ = "GUID Tool";
        /// <summary>
        /// Built during type initialization from the five names above. It holds their values at
        /// that moment, so assigning a new value to one of those fields later leaves the array
        /// unchanged.
        /// </summary>
        public static string[] __EXE_FILENAMES__ = { __FN_EXE_PELRAVEL_LIVE_UPDATE__, __FN_EXE_FENDETIA__, __FN_EXE_PELRAVEL_LIVE_UPDATE_AGENT__, __FN_EXE_PELRAVEL_NOTICE__, __FN_EXE_PELRAVEL_GUID_TOOL__ };
        public static string __FN_EXE_PELRAVEL_UPDATER__ = "PELRAVEL Updater";
        public static string __FN_EXE_PELRAVEL_HOTFIX_MANAGER__ = "PELRAVEL Hotfix Manager";
        public static string __FN_EXE_PELRAVEL_UNINSTALLSCM__ = "UninstallSCM";

        public static string __FN_HOTFIX_TEST_FLAG__ = "hotfixtesting.bin";
        public static string __FN_LOG__ = "HelpDesk.log";
        public static string __FN_LIVEUPDATE_TEST_FLAG__ = "liveupdatetesting.bin";
        public static string __FN_LIVEUPDATE_SHOW_MISSING_ITEM_FLAG__ = "showmissingdrivers.bin";

        // Folder Path 
        public static string __FOLDER_PATH_CommonApplicationData__ = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static string __FOLDER_NAME_COMPANY__ = "PELRAVEL";
        /// <summary>
        /// Works only because __WINDOW_TITLE_OF_HELP_DESK__ is declared earlier; if this line came
        /// first, it would read null.
        /// </summary>
        public static string __FOLDER_NAME_APPLICATION__ = Constants.__WINDOW_TITLE_OF_HELP_DESK__;
        /// <summary>
        /// Path.Combine joins the common application data folder, the company folder and the
        /// application folder. __FILE_PATH_APP_SETTINGS__ then appends "\Settings.config" to this
        /// path.
        /// </summary>
        public static string __FOLDER_PATH_TO_APPLICATION_SETTINGS__ = System.IO.Path.Combine(__FOLDER_PATH_CommonApplicationData__, __FOLDER_NAME_COMPANY__, __FOLDER_NAME_APPLICATION__);

        // APP CONFIG SETTINGS
        public static string __FILE_PATH_APP_SETTINGS__ = __FOLDER_PATH_TO_APPLICATION_SETTINGS__ + "\\Settings.config";
        public static string __FOLDER_TEMP_UPDATER__ = "old";

        // Window Message
        public static uint __WM_PELRAVEL_CONTROL_MESSAGE__ = General.NativeMethods.RegisterWindowMessage("PELRAVEL.ControlMessage");
        /// <summary>
        /// RegisterWindowMessage returns the same ID in every process that registers the same
        /// string, so all the programs share one message. The codes sent with it are ACK = 1,
        /// NEWUPDATE = 0x100, REQUEST_TO_SHUTDOWN = 0x200 and OPEN_TO_SETTINGS_TAB = 0x400, and the
        /// rest are ORs of these. BUSY is 0x300 and the MAXIMIZE codes are 0x500, 0x600 and 0x700,
        /// so a single-bit test for NEWUPDATE also matches BUSY, 0x500 and 0x700.
        /// </summary>
        public static int __WM_HELPDESK_ACK__ = 1;
        public static int __WM_HELPDESK_NEWUPDATE__ = 1 << 8;
        public static int __WM_HELPDESK_REQUEST_TO_SHUTDOWN__ = 1 << 9;
        public static int __WM_HELPDESK_BUSY__ = 1 << 9 | 1 << 8;
        public static int __WM_HELPDESK_OPEN_TO_SETTINGS_TAB__ = 1 << 10;
        public static int __WM_HELPDESK_MAXIMIZE_MAINWINDOW__ = 1 << 10 | 1 << 8;
        public static int __WM_HELPDESK_MAXIMIZE_MAINWINDOW_AND_OPEN_TO_SETTINGS_TAB__ = 1 << 10 | 1 << 9;
        public static int __WM_HELPDESK_MAXIMIZE_MAINWINDOW_AND_NEWUPDATE__ = 1 << 10 | 1 << 9 | 1 << 8;

        // Arguments
        public static string __ARGUMENT_NEW_UPDATE__ = "newupdate";
        public static string __ARGUMENT_SELF_UPDATE__ = "selfupdate";
        public static string __ARGUMENT_AFTER_SELF_UPDATE__ = "afterselfupdate";
        public static string __ARGUMENT_HOTFIX__ = "hotfix";
        public static string __ARGUMENT_OPEN_TO_SETTINGS_TAB__ = "settings";
        public static string __ARGUMENT_INSTALL_TASK_SCHEDULE__ = "installTaskSchedule";
        public static string __ARGUMENT_RESUME_UPDATE__ = "resumeupdate";
        public static string __ARGUMENT_NO_PROXY__ = "noproxy";
        public static string __ARGUMENT_DEBUG__ = "msidebug";

        //Task Schedule Name
        public static string __TASK_SCHEDULE_NAME_LIVE_UPDATE__ = "PELRAVEL_Live_Update_Agent";
        public static string __TASK_SCHEDULE_NAME_HELP_DESK__ = "FendeTia_Agent";
        public static string __TASK_SCHEDULE_NAME_UPDATE__ = "GalleLix";

        // Registry - /SOFTWARE/PELRAVEL/Help Desk/
        public static string __REG_HELP_DESK__ = @"SOFTWARE\Wow6432Node\PELRAVEL\" + __WINDOW_TITLE_OF_HELP_DESK__;

        // Registry - /SOFTWARE/PELRAVEL/Help Desk/Live Update
        public static string __REG_SUBKEY_LIVE_UPDATE__ = "Live Update";
        public static string __REG_KEYNAME_LIVE_UPDATE_LAST_UPDATE__ = "LastUpdate";
        public static string __REG_KEYNAME_LIVE_UPDATE_PERIOD__ = "Period";
        public static string __REG_KEYNAME_LIVE_UPDATE_EXIST_NEW_HELP_DESK_IN_SERVER__ = "ExistsNewHelpDeskInServer";

        // Registry - /SOFTWARE/PELRAVEL/Help Desk/Hotfix
        public static string __REG_SUBKEY_HOTFIX__ = "Hotfix";
        /// <summary>
        /// Shares the value name "LastUpdate" with the Live Update key, so the two values are kept
        /// apart only by their different subkeys.
        /// </summary>
        public static string __REG_KEYNAME_HOTFIX_LAST_UPDATE__ = "LastUpdate";
        public static string __REG_SUBKEY_HOTFIX_ITEM__ = "";

        // Registry - /SOFTWARE/PELRAVEL/Help Desk/Notice
        public static string __REG_SUBKEY_NOTICE__ = "Notice";
        public static string __REG_KEYNAME_NOTICE_NEWS_LAST_UPDATE__ = "LastUpdateNews";
        public static string __REG_KEYNAME_NOTICE_FAQ_LAST_UPDATE__ = "LastUpdateFAQ";
        public static string __REG_KEYNAME_NOTICE_PERIOD__ = "Period";
        public static string __REG_KEYNAME_NOTICE_PERIOD_FAQ__ = "Period_FAQ";

        // Default Value
        public static string __DEFAULT_LAST_UPDATE__ = "20100101";
        public static string __DEFAULT_CHECK_UPDATE_PERIOD__ = "65535";
        /// <summary>
        /// Stored as a string like the other defaults, so any numeric use needs parsing first.
        /// </summary>
        public static string __DEFAULT_CHECK_NEWS_PERIOD__ = "7";

        // Variables initial values
        public static string[] __MANUFACTURER_LIST__ = { "SyvaNo International", "PELRAVEL", "SYVANO" };
    }
}
