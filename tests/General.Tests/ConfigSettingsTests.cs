/*
 * Tests ConfigSettings against the live HKCU registry: each test first deletes the settings tree
 * so that a new instance starts empty, then checks first-run defaults, values kept across
 * instances, fallbacks for unparsable text and that a hotfix period is not kept.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace General.Tests
{
    public class ConfigSettingsTests
    {
        private static void DeleteSettingsKeys()
        {
            string liveUpdate = new ConfigSettings().LiveUpdateKeyPath;
            // Cuts the last segment off LiveUpdateKeyPath, so for a path A\B\C the whole A\B tree
            // goes; false means no error when it is already gone.
            Registry.CurrentUser.DeleteSubKeyTree(liveUpdate.Substring(0, liveUpdate.LastIndexOf('\\')), false);
        }

        [Fact]
        public void FirstRunWritesTheDefaults()
        {
            DeleteSettingsKeys();

            // Construction alone is expected to write the default last-update and period values.
            ConfigSettings settings = new ConfigSettings();

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(settings.LiveUpdateKeyPath))
            {
                Assert.Equal(Constants.__DEFAULT_LAST_UPDATE__, key.GetValue(Constants.__REG_KEYNAME_LIVE_UPDATE_LAST_UPDATE__));
                Assert.Equal(Constants.__DEFAULT_CHECK_UPDATE_PERIOD__, key.GetValue(Constants.__REG_KEYNAME_LIVE_UPDATE_PERIOD__));
            }
            Assert.Equal(new DateTime(2010, 1, 1), settings.GetLastUpdateDatetime());
            Assert.Equal((int)ConfigSettings.CheckingPeriod.Never, settings.GetLiveUpdateCheckingPeriod());
            Assert.Equal(7, settings.GetNoticeCheckingPeriod());
        }

        [Fact]
        public void ValueSetIsReadBackByANewInstance()
        {
            DeleteSettingsKeys();

            // A separate instance for each write and for the read proves the values travel through
            // the registry, not instance state.
            new ConfigSettings().SetConfigSetting(ConfigSettings.CfgType.Notice, ConfigSettings.CfgKey.CheckPeriod, "30");
            new ConfigSettings().SetConfigSetting(ConfigSettings.CfgType.LiveUpdate, ConfigSettings.CfgKey.LastNotifyTime, "20240315");

            ConfigSettings settings = new ConfigSettings();
            Assert.Equal(30, settings.GetNoticeCheckingPeriod());
            Assert.Equal(new DateTime(2024, 3, 15), settings.GetLastUpdateDatetime());
        }

        [Fact]
        public void UnparsableDateAndPeriodFallBack()
        {
            DeleteSettingsKeys();
            ConfigSettings settings = new ConfigSettings();

            // Day-first text that doesn't parse is expected to give a fixed fallback date, which
            // differs from the first-run default.
            settings.SetConfigSetting(ConfigSettings.CfgType.LiveUpdate, ConfigSettings.CfgKey.LastNotifyTime, "15/03/2024");
            settings.SetConfigSetting(ConfigSettings.CfgType.LiveUpdate, ConfigSettings.CfgKey.CheckPeriod, "weekly");

            Assert.Equal(new DateTime(2011, 1, 1), settings.GetLastUpdateDatetime());
            Assert.Equal((int)ConfigSettings.CheckingPeriod.Never, settings.GetLiveUpdateCheckingPeriod());
        }

        [Fact]
        public void HotfixPeriodIsNotStored()
        {
            DeleteSettingsKeys();

            // The write is expected to be dropped, so the hotfix period still reads as Never.
            new ConfigSettings().SetConfigSetting(ConfigSettings.CfgType.Hotfix, ConfigSettings.CfgKey.CheckPeriod, "30");

            Assert.Equal((int)ConfigSettings.CheckingPeriod.Never, new ConfigSettings().GetHotfixCheckingPeriod());
        }
    }
}
