/*
 * Checks that Helpers.Log writes the message, prefixed with today's date, as the last line of the
 * log file.
 */
using System;
using System.IO;
using Xunit;

namespace General.Tests
{
    public class HelpersTests
    {
        [Fact]
        public void LogAppendsATimeStampedLine()
        {
            // A fresh Guid makes the message unique, so the matched line comes from this call.
            string message = "test line " + Guid.NewGuid();

            Helpers.Log(message);

            string[] lines = File.ReadAllLines(Path.Combine(Constants.__FOLDER_PATH_TO_APPLICATION_SETTINGS__, Constants.__FN_LOG__));
            Assert.EndsWith(message, lines[lines.Length - 1]);
            Assert.StartsWith(DateTime.Now.ToString("yyyy/MM/dd"), lines[lines.Length - 1]);
        }
    }
}
