/*
 * Checks favourite groups through HostRun scripts: creating, filling, opening, renaming and
 * deleting a group, refusing bad names and changes to system groups, and keeping groups over
 * restarts. FreshDevice loads the sample hymns and the groups in process, so Initialise can be
 * called a second time to see that groups are not doubled.
 */
using System;
using System.IO;
using System.Linq;
using Alnofen.Core.Favourite;
using Alnofen.Core.LocalData;
using Alnofen.Droid.DeviceInfo;
using Xunit;

namespace Alnofen.Tests
{
    public class FavouriteTests
    {
        /// <summary>
        /// Returns the whole preferences file, where the group names are stored among the other
        /// settings.
        /// </summary>
        static string Groups(HostRun phone) => File.ReadAllText(Path.Combine(phone.DeviceFolder, "preferences.json"));

        /// <summary>Fresh device with the sample hymns loaded and the groups read, as State.Start does.</summary>
        static void FreshDevice()
        {
            var folder = Directory.CreateTempSubdirectory("alnofen-favourite-").FullName;
            // Each call copies the sample into a new folder, so earlier runs leave nothing behind.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "server-sample.json"), Path.Combine(folder, "server.json"));
            Environment.SetEnvironmentVariable("ALNOFEN_DEVICE_DIR", Path.Combine(folder, "device"));
            Environment.SetEnvironmentVariable("ALNOFEN_SERVER_FILE", Path.Combine(folder, "server.json"));
            Xamarin.Forms.DependencyService.Register<CustomAnalyticsDroid>();
            // Start runs on the thread pool, and the test waits for it to report true before the
            // groups are read.
            Assert.True(System.Threading.Tasks.Task.Run(() => DataProxy.Start()).Result);
            FavouriteManager.Initialise();
        }

        [Fact]
        public void AGroupWithAQuestionMarkGetsHymnsFromHymnViewOpensIsRenamedKeptOverARestartAndDeleted()
        {
            var phone = new HostRun();
            // Creates the group "Sunday?", then searches for hymn 1 and adds it to the group at
            // list position 1.
            var first = phone.Run("answer Keep Ads", "tab Favourites", "tap AddGroupButton", "type GroupNameEntry Sunday?",
                "tap SaveBttn", "tab Search", "type Searchbar 1", "search Searchbar", "tap Ha re tsamaya", "tap favourite",
                "select Thelist 1");
            // After a restart, adds a second hymn, opens the group and one of its hymns, then
            // renames it. The first rename is cancelled and the second gives the new name
            // "Evening?".
            var second = phone.Run("answer Remind me later.", "tab Search", "type Searchbar 2", "search Searchbar",
                "tap Lerato la Ntate le leholo", "tap favourite", "select Thelist 1", "tap BackBtnn", "tap BackBtnn",
                "tap BackBtnn", "tab Alnofen", "tab Favourites", "select Thelist 1", "select Thelist 1", "back", "back",
                "swipe Thelist 1 Rename", "type Night", "answer Cancel", "swipe Thelist 1 Rename", "answer Evening?");
            // The first delete is dismissed with a tap beside the question, the second is
            // confirmed.
            var third = phone.Run("tab Favourites", "swipe Thelist 1 Delete", "tap AddGroupButton", "swipe Thelist 1 Delete", "answer yes");

            Assert.Contains("device: toast: Group created successfully", HostRun.After(first, "tap SaveBttn"));
            // The group row shows its name with the hymn count on the next, indented line.
            Assert.Contains("Sunday?\n          0 Hymns", HostRun.After(first, "tap SaveBttn"));
            Assert.Contains("Sunday?\n          2 Hymns", HostRun.After(second, "tab Favourites"));
            // Index 1 selects the second "select Thelist 1" in the run: the group itself opens,
            // with both hymns.
            var group = HostRun.After(second, "select Thelist 1", 1);
            Assert.Contains("page: (FavouriteGroupView)", group);
            Assert.Contains("list Thelist (2 items)", group);
            Assert.Contains("Re a Go Boka Morena", group);
            Assert.Contains("page: Lerato la Ntate (HymnView)", HostRun.After(second, "select Thelist 1", 2));
            Assert.Contains("page: (FavouriteGroupView)", HostRun.After(second, "back"));
            Assert.Contains("Sunday?\n          2 Hymns", HostRun.After(second, "answer Cancel"));
            Assert.Contains("Evening?\n          2 Hymns", HostRun.After(second, "answer Evening?"));
            Assert.Contains("Evening?\n          2 Hymns", HostRun.After(third, "tab Favourites"));
            Assert.Contains("dialog: Delete Evening??", HostRun.After(third, "swipe Thelist 1 Delete"));
            // A touch beside the question cancels it: the group stays.
            Assert.Contains("Evening?\n          2 Hymns", HostRun.After(third, "tap AddGroupButton"));
            // The deletion toast repeats the name, so it is removed before checking that the group
            // is gone.
            Assert.DoesNotContain("Evening?", HostRun.After(third, "answer yes").Replace("toast: Evening? deleted", ""));
            // Only the default group is left in the saved group list.
            Assert.Contains("\"FaverouriteGroupInfo\": \"[\\\"Defaulf group\\\"]\"", Groups(phone));
        }

        [Fact]
        public void BadNamesAndSystemGroupsAreRefusedAndASystemGroupOpensItsSubGroups()
        {
            // Tries an empty name, then the default group's name, then cancels. It then tries to
            // delete the default group, to rename and delete a system group, and opens the system
            // group and one of its sub-groups.
            var screen = new HostRun().Run("answer Keep Ads", "tab Favourites", "tap AddGroupButton",
                "tap SaveBttn", "answer Ok", "type GroupNameEntry Defaulf group", "tap SaveBttn",
                "answer Ok", "tap Cancelbutton", "swipe Thelist 0 Delete", "swipe Thelist 1 Rename", "swipe Thelist 1 Delete",
                "select Thelist 1", "select TheCustomSystemlist 0", "back", "back", "tab Search", "tab Favourites");

            Assert.Contains("dialog: Invalid group name", HostRun.After(screen, "tap SaveBttn"));
            // Index 1 is the second save, the one with the duplicate name.
            Assert.Contains("dialog: group name already exist", HostRun.After(screen, "tap SaveBttn", 1));
            Assert.DoesNotContain("GroupNameEntry", HostRun.After(screen, "tap Cancelbutton"));
            Assert.Contains("toast: Cannot delete the default group", HostRun.After(screen, "swipe Thelist 0 Delete"));
            Assert.Contains("toast: Cannot rename a system group", HostRun.After(screen, "swipe Thelist 1 Rename"));
            Assert.Contains("toast: Cannot delete a system group", HostRun.After(screen, "swipe Thelist 1 Delete"));
            // The system group at position 1 lists three sub-groups, and the first of them holds
            // six hymns.
            var system = HostRun.After(screen, "select Thelist 1");
            Assert.Contains("Modimo, Ntate", system);
            Assert.Contains("list TheCustomSystemlist (3 items)", system);
            Assert.Contains("Hlolo, Popo", system);
            var sub = HostRun.After(screen, "select TheCustomSystemlist 0");
            Assert.Contains("Hlolo, Popo", sub);
            Assert.Contains("list Thelist (6 items)", sub);
            Assert.Contains("list TheCustomSystemlist (3 items)", HostRun.After(screen, "back"));
            Assert.Contains("page: (FavouriteView)", HostRun.After(screen, "back", 1));
            // Index -1 takes the last visit to the Favourites tab.
            var again = HostRun.After(screen, "tab Favourites", -1);
            Assert.Contains("list Thelist (8 items)", again);
            // After all this, the system group appears exactly once in the list.
            Assert.Single(again.Split('\n'), l => l.Trim() == "Modimo, Ntate");

            // Loading the groups again (a DOWNLOAD after "No Hymns Found" starts State again) does not double them.
            FreshDevice();
            FavouriteManager.Initialise();
            // FreshDevice has already called Initialise once, so this second call must leave the
            // count at 3.
            Assert.Equal(3, FavouriteManager.GetGroupsWithName("Modimo, Ntate").Count);
        }
    }
}
