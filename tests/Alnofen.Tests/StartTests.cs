/*
 * Two tests drive a simulated phone through HostRun with scripted commands and check the resulting
 * screen transcript. The transcript echoes each command as "> command", which lets the tests slice
 * out what appeared before or after a given step.
 */
using System.IO;
using Xunit;

namespace Alnofen.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartDownloadsTheHymnsAndListsThemInBothOrders()
        {
            var phone = new HostRun();
            var screen = phone.Run("tab Search", "tab Alnofen");

            // Everything before the first command is the start screen.
            var home = screen.Substring(0, screen.IndexOf("> tab Search"));
            Assert.Contains("dialog: Use of Ads", home);
            var numeric = home.IndexOf("Pula ya Mohau");
            // In the numeric list, this hymn must fall between the other two.
            Assert.True(home.IndexOf("Re a Go Boka Morena") < numeric && numeric < home.IndexOf("Kgotso Hodimo"));
            // Searching only past this marker keeps the alphabetical check from matching the
            // numeric list.
            var alpha = home.Substring(home.IndexOf("beside: Alphabetical"));
            Assert.True(alpha.IndexOf("Aleluya, Tumelo") < alpha.IndexOf("Kgotso Hodimo"));
            Assert.Contains("page: (SearchView)", HostRun.After(screen, "tab Search"));
            Assert.Contains("Tumelo", File.ReadAllText(Path.Combine(phone.DeviceFolder, "preferences.json")));
        }

        [Fact]
        public void AnEmptyServerOffersToDownloadAgainWithoutCrashing()
        {
            var phone = new HostRun("{}");
            var screen = phone.Run("answer Keep Ads", "answer DOWNLOAD");

            Assert.Contains("dialog: No Hymns Found", HostRun.After(screen, "answer DOWNLOAD"));
            // No loading text may follow the retry.
            Assert.DoesNotContain("loading:", HostRun.After(screen, "answer DOWNLOAD"));
            Assert.DoesNotContain("app error", screen);
        }
    }
}
