/*
 * Holds the user's custom favourite hymn groups in memory and mirrors them into a stored list of
 * strings, while built-in system groups are loaded beside them but never saved here. Initialise
 * should run first: it rebuilds the custom list from the stored rows, then fetches the system
 * groups. Methods that change groups edit the shared Groups list, usually refresh the group's "N
 * hymns" label in Type, and rewrite the whole stored list through SaveGroupInfo. Lookups search
 * custom groups by exact name; where results are combined, system groups come after the custom
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alnofen.Helper;
using Alnofen.Models;
using Xamarin.Forms;
using Alnofen.Core.LocalData;

namespace Alnofen.Core.Favourite
{
    public static class FavouriteManager
    {
        /// <summary>
        /// Custom groups, the only list written to settings; lookups use FindIndex with ==, so if
        /// two groups share a name the first one wins.
        /// </summary>
        static List<FaveGroup> Groups;

        static List<FaveGroup> SystemGroups;

        static List<FaveGroup> CustomSystemGroups;

        /// <summary>
        /// Starts the lists empty rather than null, so lookups made before Initialise return
        /// nothing instead of throwing.
        /// </summary>
        static FavouriteManager()
        {
            Groups = new List<FaveGroup>();
            SystemGroups = new List<FaveGroup>();
            CustomSystemGroups = new List<FaveGroup>();
        }

       /// <summary>
       /// Each stored row holds a group name, optionally followed on a second line by
       /// space-separated hymn identifiers; rows that split into more than two parts add no group.
       /// </summary>
       public static void InitialiseCustomgroups()
        {
            Groups = new List<FaveGroup>();
            var info = AppSettings.FaverouriteGroupInfo;
            // With nothing stored, one default group labelled "0 hymns" is created and saved at
            // once, so later starts take the parsing path.
            if(info.Count == 0)
            {
                Groups.Add(new FaveGroup
                {
                    GroupName = "Defaulf group",
                    HasSubGroup = false,
                    AssociatedHymns = new List<Hymn>(),
                    Type = $"{0} hymns"
                }) ;
                SaveGroupInfo();
                return;
            }
            foreach(string row in info)
            {
                string[] data = row.Split(new string[] { Environment.NewLine}, StringSplitOptions.None);
                if (data.Length == 1)
                {
                    FaveGroup g = new FaveGroup();
                    g.GroupName = data[0].Trim();
                    g.HasSubGroup = false;
                    g.AssociatedHymns = new List<Hymn>();
                    g.Type = $"{0} hymns";
                    Groups.Add(g);
                }

                if(data.Length == 2)
                {
                    FaveGroup g = new FaveGroup();
                    g.GroupName = data[0].Trim();
                    g.HasSubGroup = false;
                    // Extra spaces give empty entries, which the blank check below skips.
                    var ids = data[1].Split(' ');
                    var hymns = new List<Hymn>();
                    foreach(string id in ids)
                    {
                        // An exception from the lookup drops only that identifier: for ids "12 x
                        // 40" where x throws, the group keeps two hymns and Type becomes "2
                        // hymns".
                        try
                        {
                            string idd = id.Trim();
                            if (idd != "")
                            {
                                var hymn = DataProxy.GetHymnWithIdentifier(idd);
                                hymns.Add(hymn);
                            }
                        }
                        catch (Exception) { }
                    }
                    g.AssociatedHymns = hymns;
                    g.Type = $"{hymns.Count} hymns";
                    Groups.Add(g);
                }
            }
        }

        public static void Initialise()
        {
            InitialiseCustomgroups();
            InitialiseSystemGroups();
        }

        public static void InitialiseSystemGroups()
        {
            SystemGroups = SystemFavourites.GetSystemGroups();
        }

        public static void CreateGroup(string Name)
        {
            FaveGroup g = new FaveGroup
            {
                GroupName = Name,
                HasSubGroup = false,
                AssociatedHymns = new List<Hymn>()
            };
            g.Type = $"{g.AssociatedHymns.Count} hymns";
            Groups.Add(g);
            SaveGroupInfo();
            MyAnalytics.TrackEvent("Created a New Group");
        }

        /// <summary>
        /// Searches custom groups only; system groups never count as favourites here.
        /// </summary>
        public static bool IsFavourite(string id)
        {
            return Groups.Any(item => item.AssociatedHymns.Any(x => x.Identifier == id));
        }

        public static void RenameGroup(string oldname, string newname)
        {
            // Both names are trimmed before matching, unlike the other methods; the new name is
            // not checked against existing groups, which IsGroupNameTaken can do beforehand.
            oldname = oldname.Trim();
            newname = newname.Trim();
            var index = Groups.FindIndex(item => item.GroupName == oldname);
            if(index != -1)
            {
                Groups[index].GroupName = newname;
                SaveGroupInfo();
            }
            
        }

        /// <summary>
        /// Removes the hymn from every custom group and refreshes each label, then saves even when
        /// nothing was removed.
        /// </summary>
        public static void RemoveHymn(string id)
        {
            foreach(FaveGroup f in Groups)
            {
                f.AssociatedHymns.RemoveAll(x => x.Identifier == id);
                f.Type = $"{f.AssociatedHymns.Count} hymns";
            }
            SaveGroupInfo();
        }

        /// <summary>
        /// Adds to the named group, or creates it holding just this hymn when the name is unknown;
        /// an existing entry is not checked for, so a hymn can appear twice. Any exception returns
        /// false before anything is saved.
        /// </summary>
        public static bool AddHymnInGroup(string groupName, string id)
        {
            try
            {
                var index = Groups.FindIndex(item => item.GroupName == groupName);
                if(index != -1)
                {
                    Groups[index].AssociatedHymns.Add(DataProxy.GetHymnWithIdentifier(id));
                    Groups[index].Type = $"{Groups[index].AssociatedHymns.Count} hymns";
                }
                else
                {
                    FaveGroup g = new FaveGroup
                    {
                        GroupName = groupName,
                        HasSubGroup = false,
                        AssociatedHymns = new List<Hymn>
                    {
                                    DataProxy.GetHymnWithIdentifier(id)
                    }
                    };
                    g.Type = $"{g.AssociatedHymns.Count} hymns";
                    Groups.Add(g);
                }
                SaveGroupInfo();
                return true;
            }
            catch { return false; }

        }

        public static void RemoveGroup(string groupName)
        {
            var index = Groups.FindIndex(x => x.GroupName == groupName);
            if(index != -1)
            {
                Groups.RemoveAt(index);
                SaveGroupInfo();
            }

        }

        public static void RemoveHymnInGroup(string groupName, string id)
        {
            var index = Groups.FindIndex(x => x.GroupName == groupName);
            if(index != -1)
            {
                var hymnindex = Groups[index].AssociatedHymns.FindIndex(p => p.Identifier == id);
                if(hymnindex != -1)
                {
                    Groups[index].AssociatedHymns.RemoveAt(hymnindex);
                    Groups[index].Type = $"{Groups[index].AssociatedHymns.Count} hymns";
                    SaveGroupInfo();
                }
            }
        }

        /// <summary>
        /// Each row is the name, "\n", then identifiers followed by spaces; Trim removes the
        /// trailing space. Group "Sunday" with hymns 12 and 40 gives "Sunday\n12 40"; with no hymns
        /// Trim also removes the "\n", leaving "Sunday".
        /// </summary>
        private static void SaveGroupInfo()
        {
            List<string> data = new List<string>();
            foreach (FaveGroup g in Groups)
            {
                string row = g.GroupName + "\n";
                foreach (Hymn h in g.AssociatedHymns)
                {
                    row += h.Identifier + " ";
                }
                row = row.Trim();
                data.Add(row);
            }
            AppSettings.FaverouriteGroupInfo = data;
        }

        /// <summary>
        /// Returns at most one custom group, the first match, followed by every system group with
        /// the same name.
        /// </summary>
        public static List<FaveGroup> GetGroupsWithName(string groupName)
        {
            List<FaveGroup> groups = new List<FaveGroup>();
            var index = Groups.FindIndex(x => x.GroupName == groupName);
            if(index != -1)
            {
                groups.Add(Groups[index]);
            }
            var gs = SystemGroups.FindAll(x => x.GroupName == groupName);
            groups.AddRange(gs);
            return groups;
        }

        public static FaveGroup GetGroupInfo(string Name)
        {
            var index = Groups.FindIndex(item => item.GroupName == Name);
            if(index != -1)
            {
                return Groups[index];
            }
            // A missing name yields a fresh group with an empty hymn list so callers can enumerate
            // it without a null check; it is not added to Groups.
            return new FaveGroup { AssociatedHymns = new List<Hymn>() };
        }

        public static List<FaveGroup> GetAllGroups()
        {
            // Copies the list so callers can add or remove entries without touching Groups, though
            // the FaveGroup objects themselves are shared.
            List<FaveGroup> g = new List<FaveGroup>(Groups);
            g.AddRange(SystemGroups);
            return g;
        }

        public static bool IsGroupNameTaken(string groupname)
        {
            if(Groups.FindIndex(x => x.GroupName == groupname) != -1)
            {
                return true;
            }
            return false;
        }

        public static List<FaveGroup> GetCustomGroups()
        {
            // Returns the live list; changes made through it are stored only when a method here
            // next calls SaveGroupInfo.
            return Groups;
        }
    }
}
