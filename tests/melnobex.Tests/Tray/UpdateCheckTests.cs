/*
 * Runs NetSparkle's update check against an appcast written to a temporary file. Each version in
 * the comma-separated list becomes one item, and the test checks both whether an update is
 * required and which item is taken as newest.
 */
using System.IO;
using AppLimit.NetSparkle;
using Xunit;

namespace PhotoSync.Tests
{
    public class UpdateCheckTests
    {
        /// <summary>
        /// The check as menuItemCheckForUpdates runs it, against a local appcast; the program's
        /// (and this assembly's) version is 1.0.0.0. The newest item counts, wherever it stands.
        /// </summary>
        [Theory]
        [InlineData("0.9.0.0", false, "0.9.0.0")]
        [InlineData("1.0.0.0", false, "1.0.0.0")]
        [InlineData("1.0.1.0", true, "1.0.1.0")]
        [InlineData("0.5.0.0,1.2.0.0,1.1.0.0", true, "1.2.0.0")]
        public void NewerVersionInAppcast(string versions, bool required, string newest)
        {
            string appcast = Path.GetTempFileName();
            try
            {
                string items = "";
                // Each version becomes an item whose enclosure carries it as sparkle:version.
                foreach (string v in versions.Split(','))
                    items += "<item><title>" + v + "</title><enclosure url=\"https://updates.example/" + v + ".msi\" sparkle:version=\"" + v + "\" /></item>";
                File.WriteAllText(appcast, "<rss xmlns:sparkle=\"http://www.andymatuschak.org/xml-namespaces/sparkle\"><channel>" + items + "</channel></rss>");

                Sparkle sparkle = new Sparkle(appcast);
                NetSparkleAppCastItem latest;
                Assert.Equal(required, sparkle.IsUpdateRequired(sparkle.GetApplicationConfig(), out latest));
                Assert.Equal(newest, latest.Version);
            }
            finally
            {
                // The finally block deletes the temporary appcast even when an assert fails.
                File.Delete(appcast);
            }
        }
    }
}
