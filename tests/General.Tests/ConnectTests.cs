/*
 * Tests Connect against the update server of the "Server" collection fixture: catalogue queries,
 * an unreachable server, and how Download sets the driver's status for a good file, a CRC
 * mismatch, a missing file and a driver that isn't ready. Being in one collection, these tests run
 * one at a time with the other classes in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace General.Tests
{
    [Collection("Server")]
    public class ConnectTests
    {
        /// <summary>
        /// The server answers "Empty result." unless code is exactly 32 hex digits, so a real
        /// GenerateEncryptCode value is needed.
        /// </summary>
        private static List<KeyValuePair<string, string>> HotfixQuery()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("dType", "get_hotfix_list"),
                new KeyValuePair<string, string>("productName", "Model A15"),
                new KeyValuePair<string, string>("code", Connect.GenerateEncryptCode()),
                new KeyValuePair<string, string>("lang", "us"),
            };
        }

        /// <summary>
        /// A new folder, with the separator that Download expects at its end.
        /// </summary>
        private static string NewFolder()
        {
            // The trailing separator matters because the tests join folder + driver.File by
            // concatenation.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName + Path.DirectorySeparatorChar;
        }

        [Fact]
        public void QueryServerGetsTheCatalogueItems()
        {
            JArray items = JArray.Parse(Connect.QueryServer(HotfixQuery()));

            Assert.Equal(2, items.Count);
            Assert.Equal("Battery Calibration Hotfix", items[0].Value<string>("Name"));
            Assert.StartsWith(ServerFixture.Prefix + "files/", items[0].Value<string>("Link"));
        }

        [Fact]
        public void QueryServerAnswersEmptyWhenTheServerIsUnreachable()
        {
            // Reflection swaps the private static URL for a port where nothing listens; finally
            // restores it so later tests in the collection still reach the server.
            FieldInfo url = typeof(Connect).GetField("URL_LIVEUPDATE", BindingFlags.NonPublic | BindingFlags.Static);
            object saved = url.GetValue(null);
            url.SetValue(null, "http://127.0.0.1:1/App/liveupdate");
            try
            {
                Assert.Equal("", Connect.QueryServer(HotfixQuery()));
            }
            finally
            {
                url.SetValue(null, saved);
            }
        }

        [Fact]
        public void DownloadWritesTheFileAndMarksItDownloaded()
        {
            string folder = NewFolder();
            // Crc matches the file the server sends, so the download is kept.
            Driver driver = new Driver { Link = ServerFixture.Prefix + "files/HelpDesk_1.0.2000.0.zip", File = "HelpDesk_1.0.2000.0.zip", Crc = "FAB5027D" };

            Connect.Download(driver, folder, driver.File);

            Assert.Equal(Driver.ProcessStatus.DOWNLOADED, driver.CurrentStatus);
            Assert.Equal(191, new FileInfo(folder + driver.File).Length);
        }

        [Fact]
        public void DownloadNotMatchingItsCrcIsDeletedAndFailed()
        {
            string folder = NewFolder();
            // Same file with another Crc: it is expected to be deleted and the status set to
            // DOWNLOADED_FAILED.
            Driver driver = new Driver { Link = ServerFixture.Prefix + "files/HelpDesk_1.0.2000.0.zip", File = "HelpDesk_1.0.2000.0.zip", Crc = "0BADC0DE" };

            Connect.Download(driver, folder, driver.File);

            Assert.Equal(Driver.ProcessStatus.DOWNLOADED_FAILED, driver.CurrentStatus);
            Assert.False(File.Exists(folder + driver.File));
        }

        [Fact]
        public void DownloadOfAMissingFileStaysReady()
        {
            string folder = NewFolder();
            // The server answers 404; a new Driver with no status set is expected to stay
            // READY_FOR_DOWNLOAD.
            Driver driver = new Driver { Link = ServerFixture.Prefix + "files/missing.zip", File = "missing.zip" };

            Connect.Download(driver, folder, driver.File);

            Assert.Equal(Driver.ProcessStatus.READY_FOR_DOWNLOAD, driver.CurrentStatus);
        }

        [Fact]
        public void DownloadSkipsADriverThatIsNotReady()
        {
            string folder = NewFolder();
            // An UNZIPPED driver is expected to be left alone, so nothing is written under its
            // File name.
            Driver driver = new Driver { Link = ServerFixture.Prefix + "files/HelpDesk_1.0.2000.0.zip", File = "x.zip", CurrentStatus = Driver.ProcessStatus.UNZIPPED };

            Connect.Download(driver, folder, driver.File);

            Assert.False(File.Exists(folder + driver.File));
        }
    }
}
