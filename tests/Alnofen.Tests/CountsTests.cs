/*
 * Checks how usage counts reach the server and come back. A HostRun phone opens hymns, likes one
 * and sleeps; the test then reads the server file and preferences.json to see when the counts were
 * sent and what stayed local. It also checks that the search tab and the daily verses follow the
 * ranking from seeded counts. Finally it checks that app shortcuts (action commands) switch tabs,
 * including a first start where the hymns only arrive after a DOWNLOAD.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Alnofen.Tests
{
    /// <summary>Counts sent to the server (and held back while the app sleeps), the statistics ranking, the app shortcuts.</summary>
    public class CountsTests
    {
        /// <summary>
        /// Reads one hymn's document from the SothoHymns collection of this phone's server file.
        /// </summary>
        static JObject Hymn(HostRun phone, string id) => (JObject)JObject.Parse(File.ReadAllText(phone.ServerFile))["SothoHymns"][id];

        [Fact]
        public void LikesAndViewsReachTheServerOnlyWhileAwakeAndShowAfterARestart()
        {
            var phone = new HostRun();
            var started = DateTimeOffset.UtcNow;
            // Opens the first hymn, likes it, moves on to the next with RightButton, then sleeps
            // for 45 seconds and resumes.
            phone.Run("answer Keep Ads", "select Thelist 0", "tap LoveButton", "tap RightButton", "sleep", "wait 45", "resume", "wait 1");

            var first = Hymn(phone, "1");
            Assert.Equal(4, (long)first["Likes"]);
            Assert.True((long)first["Views"] > 12);
            Assert.True((long)Hymn(phone, "2")["Views"] > 7);
            // sent at the resume, not by the upload timer while the app slept
            Assert.True(DateTimeOffset.Parse((string)first["LatestTime"]) > started.AddSeconds(45));
            var preferences = File.ReadAllText(Path.Combine(phone.DeviceFolder, "preferences.json"));
            // Once the likes are sent, the local store is left holding an empty JSON object.
            Assert.Contains("\"LocalLikes\": \"{}\"", preferences);

            // A second Run on the same phone is a restart; the rating prompt at this start is put
            // off.
            var screen = phone.Run("answer Remind me later.", "select Thelist 0");
            var hymn = HostRun.After(screen, "select Thelist 0").Split('\n').Select(l => l.Trim()).ToList();
            // The line after the love button holds its count, so a red heart followed by 4 shows
            // the like survived the restart.
            var love = hymn.FindIndex(l => l.StartsWith("[LoveButton"));
            Assert.Equal("[LoveButton (red_love)]", hymn[love]);
            Assert.Equal("4", hymn[love + 1]);

            // an upload that fails keeps the counts it could not send: the view of the run above
            File.WriteAllText(phone.ServerFile, "unreachable");
            phone.Run("wait 1");
            // LocalViews is itself a JSON string stored inside preferences.json, so it is parsed
            // twice.
            var views = (string)JObject.Parse(File.ReadAllText(Path.Combine(phone.DeviceFolder, "preferences.json")))["LocalViews"];
            Assert.Equal(1, (long)JObject.Parse(views)["1"]);
        }

        [Fact]
        public void StatisticsRankTheMostSearchedListAndTheDailyVerses()
        {
            var server = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server-sample.json")));
            // Counts per hymn id, written over the sample server before the phone starts.
            var counts = new (string id, long searches, long views)[] { ("1", 1, 1), ("2", 2, 3), ("3", 0, 0), ("10", 0, 20), ("25", 10, 2), ("Tumelo", 8, 10) };
            foreach (var (id, searches, views) in counts)
            {
                server["SothoHymns"][id]["Searches"] = searches;
                server["SothoHymns"][id]["Views"] = views;
            }
            var phone = new HostRun(server.ToString());
            var screen = phone.Run("answer Keep Ads", "tab Search");

            var search = HostRun.After(screen, "tab Search");
            var titles = new[] { "Tsela e Kgolo", "Aleluya, Tumelo", "Lerato la Ntate", "Re a Go Boka Morena", "Kgotso Hodimo", "Pula ya Mohau" };
            Assert.All(titles, t => Assert.Contains(t, search));
            // Sorting the titles by where they appear must leave them unchanged, so the search tab
            // lists them in this ranking order.
            Assert.Equal(titles, titles.OrderBy(t => search.IndexOf(t)));
            // searches and views ranked together: Tumelo 80+50, 25 100+10, 10 0+100 make the top half that gives the daily verses
            var daily = screen.Split('\n').Where(l => l.Contains("Hymn of the day: Sefela")).Select(l => l.Split("Sefela ")[1].Split(' ')[0]).ToList();
            Assert.NotEmpty(daily);
            Assert.All(daily, id => Assert.Contains(id, new[] { "Tumelo", "25", "10" }));
        }

        [Fact]
        public void ShortcutsOpenTheirTabsAlsoWhenTheyComeBeforeTheHymns()
        {
            var phone = new HostRun();
            // Shortcuts sent while the app is already running.
            var screen = phone.Run("answer Keep Ads", "action Inspiration", "action Search", "action Favourites");

            Assert.Contains("tabs: Alnofen  Search  [Inspiration]  More", HostRun.After(screen, "action Inspiration"));
            Assert.Contains("tabs: Alnofen  [Search]  Inspiration  More", HostRun.After(screen, "action Search"));
            Assert.Contains("top tabs: Alnofen  [Favourites]", HostRun.After(screen, "action Favourites"));
            // the activity created again while the first app is still in memory: the new app takes each shortcut
            screen = new HostRun().Run("answer Keep Ads", "recreate", "answer Remind me later.", "action Search", "action Favourites");
            Assert.Contains("top tabs: Alnofen  [Favourites]", HostRun.After(screen, "action Favourites"));

            // a first start on an empty server: the shortcut waits until the hymns come with DOWNLOAD
            var early = new HostRun("{}");
            var sample = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server-sample.json"));
            // Waits until preferences.json exists, which shows the app has started, and then 3
            // seconds more before writing the hymns. They therefore land during the script's "wait
            // 8".
            var hymnsArrive = Task.Run(() =>
            {
                while (!File.Exists(Path.Combine(early.DeviceFolder, "preferences.json")))
                    Thread.Sleep(100);
                Thread.Sleep(3000);
                File.WriteAllText(early.ServerFile, sample);
            });
            screen = early.Run("action Search", "wait 8", "answer DOWNLOAD");
            hymnsArrive.Wait();

            // The part of the transcript between the shortcut and the DOWNLOAD answer: while there
            // are no hymns, the Alnofen tab stays selected.
            var before = screen.Substring(screen.IndexOf("> action Search"), screen.IndexOf("> answer DOWNLOAD") - screen.IndexOf("> action Search"));
            Assert.Contains("tabs: [Alnofen]  Search", before);
            Assert.Contains("tabs: Alnofen  [Search]  Inspiration  More", HostRun.After(screen, "answer DOWNLOAD"));
        }
    }
}
