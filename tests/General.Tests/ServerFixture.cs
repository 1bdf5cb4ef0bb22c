using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace General.Tests
{
    /// <summary>
    /// Starts the update server stand-in on the address that the test .config gives the code.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public static readonly string Prefix = new Uri(ConfigurationManager.AppSettings["LiveUpdateUrl"]).GetLeftPart(UriPartial.Authority) + "/";
        private readonly UpdateServer.Server m_server;

        public ServerFixture()
        {
            Directory.CreateDirectory(Constants.__FOLDER_PATH_TO_APPLICATION_SETTINGS__);
            m_server = new UpdateServer.Server(Prefix, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            m_server.Start();
        }

        public void Dispose()
        {
            m_server.Dispose();
        }

        public static void DeleteSettingsFile(string filename)
        {
            File.Delete(Path.Combine(Constants.__FOLDER_PATH_TO_APPLICATION_SETTINGS__, filename));
        }

        /// <summary>
        /// Lists a program under HKCU's Uninstall key, as an installer would.
        /// </summary>
        public static void SetInstalled(string name, string version)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + name))
            {
                key.SetValue("DisplayName", name);
                key.SetValue("DisplayVersion", version);
                key.SetValue("InstallDate", "20260101");
            }
        }

        /// <summary>
        /// Reads a value with the UI culture set to the one given, then puts the old one back.
        /// </summary>
        public static T InUICulture<T>(string culture, Func<T> read)
        {
            CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            try
            {
                return read();
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }

        public static void ClearInstalled()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", false);
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
