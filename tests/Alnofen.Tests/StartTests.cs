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
            var screen = phone.Run("answer Keep Ads", "tab Alphabetical");

            Assert.Contains("dialog: Use of Ads", screen);
            var numeric = screen.IndexOf("Pula ya Mohau");
            Assert.True(screen.IndexOf("Re a Go Boka Morena") < numeric && numeric < screen.IndexOf("Kgotso Hodimo"));
            var alpha = screen.Substring(screen.IndexOf("> tab Alphabetical"));
            Assert.True(alpha.IndexOf("Aleluya, Tumelo") < alpha.IndexOf("Kgotso Hodimo"));
            Assert.Contains("Tumelo", File.ReadAllText(Path.Combine(phone.DeviceFolder, "preferences.json")));
        }

        [Fact]
        public void AnEmptyServerOffersToDownloadAgainWithoutCrashing()
        {
            var phone = new HostRun("{}");
            var screen = phone.Run("answer Keep Ads", "answer DOWNLOAD");

            Assert.Contains("dialog: No Hymns Found", screen.Substring(screen.IndexOf("> answer DOWNLOAD")));
            Assert.DoesNotContain("app error", screen);
        }
    }
}
