/*
 * Tests DataSet's update checks and the help desk self-update against the fixture's server and the
 * installed-program list that ServerFixture sets: which installed programs need updating, how
 * hotfix history filters the list, the registry note for a new help desk, and the download, CRC
 * check, unzip and copy steps through Connect and FileProcess, including a broken download. Last
 * come the temp-folder and resource-name helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json;
using Xunit;

namespace General.Tests
{
    [Collection("Server")]
    public class DataSetUpdateTests
    {
        [Fact]
        public void OnlyProgramsInstalledWithAnOlderVersionAreNeeded()
        {
            ServerFixture.ClearInstalled();
            ServerFixture.SetInstalled("PELRAVEL Help Desk", "1.0.1000.0");
            ServerFixture.SetInstalled("Example Chipset Driver", "10.1.2.3");
            ServerFixture.SetInstalled("Example Audio Driver", "7.0.0.0");
            DataSet dataSet = new DataSet();

            dataSet.CheckForDriverAndAppUpdates("Model A15");

            Assert.Equal(new[] { "PELRAVEL Help Desk" }, dataSet.DrvLst_NeedToBeUpdated.Select(x => x.Name));
            Driver helpDesk = dataSet.GetNewVersionOfHelpDesk();
            Assert.Equal("1.0.2000.0", helpDesk.DisplayVersion);
            // SizeInt is expected to equal the 191 bytes that Download fetches for this file.
            Assert.Equal(191, helpDesk.SizeInt);
            Assert.Equal(helpDesk.Link, dataSet.DownloadURL);
        }

        [Fact]
        public void NoNewHelpDeskWhenTheInstalledOneIsCurrent()
        {
            ServerFixture.ClearInstalled();
            ServerFixture.SetInstalled("PELRAVEL Help Desk", "1.0.2000.0");
            ServerFixture.SetInstalled("Example Audio Driver", "6.0.1.0");
            DataSet dataSet = new DataSet();

            dataSet.CheckForDriverAndAppUpdates("Model A15");

            Assert.Equal(new[] { "Example Audio Driver" }, dataSet.DrvLst_NeedToBeUpdated.Select(x => x.Name));
            Assert.Null(dataSet.GetNewVersionOfHelpDesk());
            // With no newer help desk, DownloadURL is expected to be empty rather than null.
            Assert.Equal("", dataSet.DownloadURL);
        }

        [Fact]
        public void SetRegOfNewHelpDeskWritesBesideTheLiveUpdateSettings()
        {
            DataSet dataSet = new DataSet();

            dataSet.SetRegOfNewHelpDesk("1.0.2000.0");

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(dataSet.ConfigSetting.LiveUpdateKeyPath))
            {
                Assert.Equal("1.0.2000.0", key.GetValue(Constants.__REG_KEYNAME_LIVE_UPDATE_EXIST_NEW_HELP_DESK_IN_SERVER__));
                // The period value in the same key shows the note lands beside the live-update
                // settings.
                Assert.NotNull(key.GetValue(Constants.__REG_KEYNAME_LIVE_UPDATE_PERIOD__));
            }
        }

        [Fact]
        public void HotfixesInTheHistoryAreLeftOutAndTheRestSaved()
        {
            // The history names both catalogue hotfixes, the display one at 2.0.0.0.
            File.WriteAllText(Path.Combine(Constants.__FOLDER_PATH_TO_APPLICATION_SETTINGS__, Constants.__FN_DAT_HOTFIX_HISTORY_LIST__),
                "[{\"Name\":\"Battery Calibration Hotfix\",\"DisplayVersion\":\"1.0.0.1\"},{\"Name\":\"Display Color Hotfix\",\"DisplayVersion\":\"2.0.0.0\"}]");
            ServerFixture.DeleteSettingsFile(Constants.__FN_DAT_HOTFIX_NEW_LIST__);
            DataSet dataSet = new DataSet();

            dataSet.CheckForHotfixUpdates();
            dataSet.SaveNewHotfixToFile(dataSet.HotfixLst_NeedToBeUpdated.ToList<Driver>());

            Assert.Equal(new[] { "Display Color Hotfix" }, dataSet.HotfixLst_NeedToBeUpdated.Select(x => x.Name));
            List<Driver> saved = JsonConvert.DeserializeObject<List<Driver>>(
                File.ReadAllText(Path.Combine(Constants.__FOLDER_PATH_TO_APPLICATION_SETTINGS__, Constants.__FN_DAT_HOTFIX_NEW_LIST__)));
            Assert.Equal("2.1.0.0", saved.Single().DisplayVersion);
        }

        [Fact]
        public void SelfUpdateStepsOnTheServersZip()
        {
            ServerFixture.ClearInstalled();
            ServerFixture.SetInstalled("PELRAVEL Help Desk", "1.0.1000.0");
            DataSet dataSet = new DataSet();
            // An empty product still finds the help desk, as the server matches "common" items for
            // any product.
            dataSet.CheckForDriverAndAppUpdates("");
            Driver helpDesk = dataSet.GetNewVersionOfHelpDesk();
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            string folder = FileProcess.CreateTempFolder(helpDesk, root);
            // CreateTempFolder's path has no trailing separator and Download concatenates, so one
            // is added.
            Connect.Download(helpDesk, folder + Path.DirectorySeparatorChar, helpDesk.File);
            string file = FileProcess.CombinePath(folder, helpDesk.File);

            // Lowercase hex must still match, since IsCrc32Match parses it case-blind.
            Assert.True(FileProcess.IsCrc32Match(file, helpDesk.Crc.ToLower()));
            FileProcess.Unzip(helpDesk, root);
            Assert.Equal(Driver.ProcessStatus.UNZIPPED, helpDesk.CurrentStatus);
            Assert.True(File.Exists(Path.Combine(folder, "readme.txt")));

            // Only top-level files are copied, as copySubDirs is false.
            FileProcess.DirectoryCopy(folder, FileProcess.CombinePath(root, Constants.__FOLDER_TEMP_UPDATER__), false);
            Assert.True(File.Exists(Path.Combine(root, Constants.__FOLDER_TEMP_UPDATER__, "readme.txt")));
        }

        [Fact]
        public void WrongCrcIsCaughtAndTheFolderDeleted()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // DOWNLOADED is set by hand so the test can see that a failed Unzip leaves it
            // unchanged.
            Driver driver = new Driver { Name = "PELRAVEL Help Desk", File = "broken.zip", CurrentStatus = Driver.ProcessStatus.DOWNLOADED };
            string folder = FileProcess.CreateTempFolder(driver, root);
            File.WriteAllText(Path.Combine(folder, driver.File), "not a zip");

            Assert.False(FileProcess.IsCrc32Match(Path.Combine(folder, driver.File), "FAB5027D"));
            // Opening text as a zip throws inside Unzip, which logs it and leaves the status.
            FileProcess.Unzip(driver, root);
            Assert.Equal(Driver.ProcessStatus.DOWNLOADED, driver.CurrentStatus);

            FileProcess.DeleteFolder(driver, root, folder);
            // The driver's folder was root's only entry, so root goes too.
            Assert.False(Directory.Exists(root));
            Assert.Equal(Driver.ProcessStatus.READY_FOR_DOWNLOAD, driver.CurrentStatus);
        }

        [Fact]
        public void NoTempFolderWhenNoDriveHasRoom()
        {
            // No drive has more than long.MaxValue bytes free.
            Assert.Null(SysInfo.GetTempFolderPath(long.MaxValue));
        }

        [Theory]
        [InlineData("zh-TW", "Resource_zh-TW")]
        [InlineData("zh-CN", "Resource_zh-CN")]
        [InlineData("ru-RU", "Resource_ru")]
        [InlineData("en-US", "Resource_en")]
        public void ResourceNameKeepsTheRegionOnlyForChinese(string culture, string expected)
        {
            // Chinese cultures keep their region; others are cut to the language.
            Assert.Equal(expected, ServerFixture.InUICulture(culture, MultiLang.GetCurrentUILanguageResourceName));
        }
    }
}
