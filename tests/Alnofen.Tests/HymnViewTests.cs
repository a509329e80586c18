/*
 * Drives the app the way a user would. Each test starts a fresh HostRun, feeds it a script of
 * screen commands and uses HostRun.After to cut out the part of the printed screen that follows
 * one command. Saved state is then read back from preferences.json in the device folder. Calling
 * Run again on the same HostRun reuses that folder, so a second run is a restart on the same
 * phone. The last test does not start the host. It points the two environment variables at a
 * temporary folder, calls DataProxy.Start, and then calls UserManager directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alnofen.Core.LocalData;
using Alnofen.Core.UserManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Alnofen.Tests
{
    public class HymnViewTests
    {
        /// <summary>
        /// FaverouriteGroupInfo holds a JSON string inside the preferences JSON, so it is parsed
        /// twice: once as part of the file and once as a list of strings. Test 202 expects a
        /// group's entry to be its name, a newline, and then the hymn ids separated by spaces.
        /// </summary>
        static List<string> Groups(HostRun phone)
        {
            return JsonConvert.DeserializeObject<List<string>>((string)Preferences(phone)["FaverouriteGroupInfo"]);
        }

        /// <summary>
        /// Reads the file again on every call, so the result reflects the state left by the last
        /// finished Run.
        /// </summary>
        static JObject Preferences(HostRun phone)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(phone.DeviceFolder, "preferences.json")));
        }

        [Fact]
        public void SelectingAHymnInEitherListOpensItThroughShellAndRecordsAView()
        {
            var phone = new HostRun();
            // "answer Keep Ads" answers the ads dialog that a first start shows. "tap T" on the
            // Alphabetical tab jumps the list to the titles under that letter.
            var screen = phone.Run("answer Keep Ads", "select Thelist 1", "tap BackBtnn", "tab Alphabetical", "tap T",
                "select Thelist 5", "back");

            var hymn = HostRun.After(screen, "select Thelist 1");
            Assert.Contains("page: Lerato la Ntate (HymnView)", hymn);
            Assert.Contains("SAMPLE AUTHOR B", hymn);
            Assert.Contains("list SongView (3 items)", hymn);
            Assert.Contains("Bokang, lona bohle,", hymn);
            Assert.Contains("page: Numerical (ContentPage)", HostRun.After(screen, "tap BackBtnn"));
            // The jump lands on item #5 of the 6 hymns, and the "select Thelist 5" after it opens
            // that same hymn.
            Assert.Contains("list Thelist (6 items, scrolled to #5)", HostRun.After(screen, "tap T"));
            Assert.Contains("page: Tsela e Kgolo (HymnView)", HostRun.After(screen, "select Thelist 5"));
            Assert.Contains("page: Alphabetical (ContentPage)", HostRun.After(screen, "back"));
            // LocalViews is another dictionary stored as a JSON string, keyed by hymn id. Each of
            // the two hymns opened once counts exactly one view.
            var views = JsonConvert.DeserializeObject<Dictionary<string, long>>((string)Preferences(phone)["LocalViews"]);
            Assert.Equal(1, views["2"]);
            Assert.Equal(1, views["25"]);
        }

        [Fact]
        public void NextAndPreviousFollowTheNumericOrderAndStopAtTheEnds()
        {
            var phone = new HostRun();
            // This script tries to move past both ends of the numeric list. LeftButtn is tapped on
            // item 0, the first hymn, and RightButton is tapped on item 5, the last one.
            var screen = phone.Run("answer Keep Ads", "select Thelist 2", "tap RightButton", "tap LeftButtn", "back",
                "select Thelist 0", "tap LeftButtn", "back", "select Thelist 5", "tap RightButton");

            Assert.Contains("page: Kgotso Hodimo (HymnView)", HostRun.After(screen, "tap RightButton"));
            Assert.Contains("page: Pula ya Mohau (HymnView)", HostRun.After(screen, "tap LeftButtn"));
            // With n = -1, After takes the last occurrence of the command. Going left from the
            // first hymn leaves that hymn on the screen.
            Assert.Contains("page: Re a Go Boka Morena (HymnView)", HostRun.After(screen, "tap LeftButtn", -1));
            Assert.Contains("page: Aleluya, Tumelo (HymnView)", HostRun.After(screen, "tap RightButton", -1));
            // No "app error" text may appear anywhere, so tapping past an end must do nothing
            // rather than fail.
            Assert.DoesNotContain("app error", screen);
        }

        [Fact]
        public void ALikeChangesTheCountAndButtonIsSavedAndSurvivesARestart()
        {
            var phone = new HostRun();
            // The three taps like, unlike and like again. The label reads "Love" while the hymn is
            // not liked and shows the count once it is.
            var screen = phone.Run("answer Keep Ads", "select Thelist 2", "tap LoveButton", "tap LoveButton", "tap LoveButton");

            Assert.Contains("[LoveButton (twotone_favorite_border_black_18)]\n          Love", HostRun.After(screen, "select Thelist 2"));
            Assert.Contains("[LoveButton (red_love)]\n          1", HostRun.After(screen, "tap LoveButton"));
            // n = 1 picks the second tap, which is the unlike. The border icon and the "Love"
            // label come back.
            Assert.Contains("[LoveButton (twotone_favorite_border_black_18)]\n          Love", HostRun.After(screen, "tap LoveButton", 1));
            Assert.Contains("[LoveButton (red_love)]\n          1", HostRun.After(screen, "tap LoveButton", -1));
            // Thelist item 2 is hymn "3". After the net single like, its local like count is 1.
            Assert.Equal(1, JsonConvert.DeserializeObject<Dictionary<string, long>>((string)Preferences(phone)["LocalLikes"])["3"]);

            // This is a restart on the same device folder. The start dialog is now the rate
            // question, answered "Remind me later.", and the like is still shown.
            var again = phone.Run("answer Remind me later.", "select Thelist 2");
            Assert.Contains("[LoveButton (red_love)]\n          1", HostRun.After(again, "select Thelist 2"));
        }

        [Fact]
        public void SelectedVersesFeedTheSheetsCopyShareFavouriteAndWallpaper()
        {
            var phone = new HostRun();
            // Verses are ticked by tapping their first words. The script then copies them, selects
            // and deselects all, ticks one verse and shares it, and saves to a new group named
            // Morning. It then moves right twice and favourites one verse of each hymn into that
            // group, and finally opens Art4.
            var screen = phone.Run("answer Keep Ads", "select Thelist 1", "tap Bokang", "tap Lerato la Ntate le leholo",
                "tap Copy Text", "tap Select All", "tap Deselect All", "tap Re tla phela", "tap Share",
                "tap favourite", "tap AddGroupButton", "tap Save", "answer Ok", "type GroupNameEntry Morning", "tap Save",
                "back", "back", "tap RightButton", "tap Dinonyana", "tap favourite", "select Thelist 1",
                "back", "back", "tap RightButton", "tap Ha bosiu", "tap favourite", "select Thelist 1", "tap Art4");

            var copied = HostRun.After(screen, "tap Copy Text");
            // Bokang was ticked before the "Lerato la Ntate" verse, but the copied text puts
            // "Lerato" first. The text follows the hymn's verse order, not the tap order, after a
            // "2" header and a blank line.
            Assert.Contains("device: copied: 2\n\nLerato la Ntate le leholo,\nle fihla dithabeng;\nle tlatsa dipelo tsa rona\nka kgotso e ntle.\nBokang, lona bohle,", copied);
            Assert.Contains("#Sefela2\n#SelraDex", copied);
            Assert.Contains("device: toast: Copying Successful", copied);
            Assert.Contains("Deselect All", HostRun.After(screen, "tap Select All"));
            Assert.DoesNotContain("sheet:", HostRun.After(screen, "tap Deselect All"));
            var shared = HostRun.After(screen, "tap Share");
            Assert.Contains("device: shared: 2\n\nRe tla phela ka tshepo,", shared);
            // The search starts at the shared text, because the Bokang verse is also printed
            // higher up on the screen. Only the verse ticked after Deselect All is shared.
            Assert.DoesNotContain("Bokang", shared.Substring(shared.IndexOf("device: shared")));
            Assert.Contains("Defaulf group", HostRun.After(screen, "tap favourite"));
            // The first Save is pressed before any group name is typed, so it is refused with an
            // "Invalid Name" dialog.
            Assert.Contains("dialog: Invalid Name", HostRun.After(screen, "tap Save"));
            var saved = HostRun.After(screen, "tap Save", -1);
            Assert.Contains("[baseline_star_black_18]", saved);
            Assert.Contains("unfavourite", saved);
            // Picking the same group again, for the next hymns, saves each of them and closes the panel.
            Assert.DoesNotContain("SAVE TO GROUP", HostRun.After(screen, "select Thelist 1", -1));
            // The one Morning entry holds all three favourited hymns, 2, 3 and 10, in the order
            // they were added.
            Assert.Contains("Morning\n2 3 10", Groups(phone));
            Assert.Contains("page: (ImageEditor)", HostRun.After(screen, "tap Art4"));
        }

        [Fact]
        public void TheSheetStaysOpenExactlyWhileAVerseIsTicked()
        {
            var screen = new HostRun().Run("answer Keep Ads", "select Thelist 1", "tap Bokang", "back", "back",
                "tap Bokang", "tap Bokang", "tap Re tla phela", "tap Select All", "tap Bokang");

            // n = 2 picks the third tap on Bokang, which unticks it while no other verse is
            // ticked. The sheet closes. The last tap unticks Bokang while Select All keeps the
            // other verses ticked, so the sheet stays open.
            Assert.DoesNotContain("sheet:", HostRun.After(screen, "tap Bokang", 2));
            Assert.Contains("sheet:", HostRun.After(screen, "tap Bokang", -1));
        }

        [Fact]
        public void UnfavouritingAFavouriteHymnRemovesIt()
        {
            var phone = new HostRun();
            // Favouriting with no new group puts the hymn in the existing default group, and
            // reopening the hymn then shows "unfavourite".
            var screen = phone.Run("answer Keep Ads", "select Thelist 0", "tap Ha re tsamaya", "tap favourite",
                "select Thelist 0", "tap unfavourite");

            Assert.Contains("unfavourite", HostRun.After(screen, "select Thelist 0", -1));
            Assert.DoesNotContain("sheet:", HostRun.After(screen, "tap unfavourite"));
            Assert.Contains("Defaulf group", Groups(phone));
            // No entry may still contain a newline, so the default group is left with its name and
            // no hymn ids.
            Assert.All(Groups(phone), g => Assert.DoesNotContain("\n", g));
        }

        [Fact]
        public void TheFullScreenAdShowsOnEverySecondExitFromAHymn()
        {
            var phone = new HostRun();
            // Three exits from a hymn: BackBtnn, then "back", then BackBtnn again. The ad is
            // expected on the first and third exits and not on the second.
            var screen = phone.Run("answer Keep Ads", "select Thelist 0", "tap BackBtnn", "select Thelist 1", "back",
                "select Thelist 2", "tap BackBtnn");

            Assert.Contains("device: full-screen ad shown", HostRun.After(screen, "tap BackBtnn"));
            Assert.DoesNotContain("full-screen ad", HostRun.After(screen, "back"));
            Assert.Contains("device: full-screen ad shown", HostRun.After(screen, "tap BackBtnn", -1));
            Assert.Contains("page: Numerical (ContentPage)", HostRun.After(screen, "tap BackBtnn", -1));
        }

        [Fact]
        public void ALikeCountJustUnderAMillionShowsInThousands()
        {
            // Only hymn "1" in a copy of the sample server gets a changed like count. That text
            // becomes the test's server file.
            var server = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server-sample.json")));
            server["SothoHymns"]["1"]["Likes"] = 999999;
            var screen = new HostRun(server.ToString()).Run("answer Keep Ads", "select Thelist 0");

            // 999999 likes must read "999k", so the count is cut down to whole thousands rather
            // than rounded up.
            Assert.Contains("999k", HostRun.After(screen, "select Thelist 0"));
        }

        [Fact]
        public void UnlikingNeverTakesTheCountBelowZero()
        {
            // Same setup as HostRun, but done by hand for an in-process test: a temporary folder,
            // the sample server copied into it, and the two environment variables pointing there.
            var folder = Directory.CreateTempSubdirectory("alnofen-hymnview-").FullName;
            File.Copy(Path.Combine(AppContext.BaseDirectory, "server-sample.json"), Path.Combine(folder, "server.json"));
            Environment.SetEnvironmentVariable("ALNOFEN_DEVICE_DIR", Path.Combine(folder, "device"));
            Environment.SetEnvironmentVariable("ALNOFEN_SERVER_FILE", Path.Combine(folder, "server.json"));
            // DataProxy.Start runs on a pool thread and must report true before any UserManager
            // call.
            Assert.True(System.Threading.Tasks.Task.Run(() => DataProxy.Start()).Result);

            UserManager.AddLike("3");
            Assert.Equal(1L, UserManager.GetLoveCount("3").Value);
            UserManager.RemoveLike("3");
            // Two unlikes after one like bring the count to 0, not -1.
            UserManager.RemoveLike("3");
            Assert.Equal(0L, UserManager.GetLoveCount("3").Value);
            // Hymn "2" was never liked here, so unliking it twice also leaves 0.
            UserManager.RemoveLike("2");
            UserManager.RemoveLike("2");
            Assert.Equal(0L, UserManager.GetLoveCount("2").Value);
        }
    }
}
