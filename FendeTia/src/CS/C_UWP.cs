/*
 * Lists the packages installed for the current Windows user and turns each one into a UWP_Driver
 * holding its name, four-part version and install date. It also raises the shared static
 * UWPInstallDate to the latest install date it sees, and this method never resets it, so the value
 * keeps its maximum across calls.
 */
using System;
using System.Management;
using System.Security.Principal;
using System.Windows.Forms;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace FendeTia.CS {
    //Universal Windows Package
    public class C_UWP {
        //https://stackoverflow.com/questions/33977458/get-information-about-package-location-for-windows-store-apps
        public static System.DateTime UWPInstallDate = System.DateTime.MinValue;
        public static System.Collections.Generic.List<UWP_Driver> GetInstalledUWPList() {
            System.Collections.Generic.List<UWP_Driver> Drivers = new System.Collections.Generic.List<UWP_Driver>();
            new PackageManager();//微軟-Windows.Management.Deployment
            PackageManager pkgManager = new PackageManager();
            // The current user's SID string limits the search to packages registered for that
            // account.
            var collection = pkgManager.FindPackagesForUser(System.Security.Principal.WindowsIdentity.GetCurrent().User.Value);
            if (collection != null) {
                foreach (var pkg in collection) {
                    if (pkg != null) {
                        try {
                            UWP_Driver Driver = new UWP_Driver();
                            Driver.DisplayName = pkg.Id.Name;
                            Driver.DisplayVersion = pkg.Id.Version.Major + "." + pkg.Id.Version.Minor + "." + pkg.Id.Version.Build + "." + pkg.Id.Version.Revision;
                            try
                            {
                                // The date is formatted as a string and then parsed back below, so
                                // the comparison drops the time of day.
                                Driver.InstallDate = pkg.InstalledDate.ToString("yyyy/MM/dd");
                                // UWPInstallDate starts at the earliest date, so it ends at the
                                // latest install date.
                                if (UWPInstallDate < Convert.ToDateTime(Driver.InstallDate))
                                {
                                    UWPInstallDate = Convert.ToDateTime(Driver.InstallDate);
                                }
                            }
                            catch
                            {
                                // If formatting or parsing fails, the package is still added, with
                                // an empty date.
                                Driver.InstallDate = "";
                            }
                            // If any earlier step in this try throws, the package is skipped
                            // rather than added.
                            Drivers.Add(Driver);
                        }
                        catch { }
                    }
                }
            }
            // Returns an empty list when the package collection is null.
            return Drivers;
        }
    }
}
