/*
 * Reads machine facts: a temp folder on the first fixed drive with room, and the installed
 * programs as Driver objects from the registry's Uninstall keys. An error for one drive or hive is
 * shown through Helpers.ShowDebug and skipped, so results may be partial or empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace General
{
    public static class SysInfo
    {
        private const string UNINSTALL_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// A temp folder on a fixed drive with more free space than size (bytes), created when
        /// missing, e.g. C:\MSE\Temp. Null when no drive has room.
        /// </summary>
        public static string GetTempFolderPath(long size)
        {
            // Drives come in GetDrives order and the first fit wins; the strict > passes over a
            // drive with exactly size bytes free.
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (drive.DriveType == DriveType.Fixed && drive.IsReady && drive.AvailableFreeSpace > size)
                    {
                        return Directory.CreateDirectory(Path.Combine(drive.RootDirectory.FullName, "MSE", "Temp")).FullName;
                    }
                }
                catch (Exception ex)
                {
                    Helpers.ShowDebug(ex.Message, true);
                }
            }
            return null;
        }

        /// <summary>
        /// The installed programs from the Uninstall keys: HKLM in both registry views, and HKCU.
        /// Only subkeys with a DisplayName are listed.
        /// </summary>
        public static IEnumerable<Driver> GetInstalledApplicationList()
        {
            List<Driver> drivers = new List<Driver>();
            // Both HKLM views are read so that 32- and 64-bit installs are found; nothing removes
            // duplicates, so a program in both views, or any HKLM one on 32-bit Windows where both
            // views are the same key, is listed twice.
            ReadUninstallKey(RegistryHive.LocalMachine, RegistryView.Registry64, drivers);
            ReadUninstallKey(RegistryHive.LocalMachine, RegistryView.Registry32, drivers);
            ReadUninstallKey(RegistryHive.CurrentUser, RegistryView.Default, drivers);
            return drivers;
        }

        private static void ReadUninstallKey(RegistryHive hive, RegistryView view, List<Driver> drivers)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (RegistryKey uninstall = baseKey.OpenSubKey(UNINSTALL_KEY))
                {
                    if (uninstall == null) return;

                    foreach (string subkeyName in uninstall.GetSubKeyNames())
                    {
                        using (RegistryKey subkey = uninstall.OpenSubKey(subkeyName))
                        {
                            // A subkey that vanished opens as null, and Convert.ToString gives ""
                            // for that and for a missing value, so both are skipped.
                            string name = Convert.ToString(subkey?.GetValue("DisplayName"));
                            if (string.IsNullOrEmpty(name)) continue;

                            drivers.Add(new Driver
                            {
                                Name = name,
                                DisplayVersion = Convert.ToString(subkey.GetValue("DisplayVersion")),
                                InstallDate = Convert.ToString(subkey.GetValue("InstallDate")),
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure stops only this hive; entries already added stay in the list.
                Helpers.ShowDebug(ex.Message, true);
            }
        }
    }
}
