/*
 * Keeps a schedule that assigns one hymn verse to each calendar date, persists it in
 * AppSettings.DailyHymns, and builds today's share images from that day's verse. The verse pool
 * comes from CollectAllVerses, so ConstructDailyHymns or ClearAll must fill it before
 * UpdateOurDailyHymn can add new dates. UpdateOurDailyHymn reloads the saved schedule, drops past
 * dates, appends every unscheduled verse in random order one day after another, saves the result
 * and queues notification handling. CreateTodaysImage reads GetTodaysHymn, renders four colour
 * variants and caches them in TodaysHyms for the rest of the day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alnofen.Core.ImageSnap;
using Alnofen.Core.Notification;
using Alnofen.Helper;
using Alnofen.Models;
using SkiaSharp;
using Xamarin.Forms;

namespace Alnofen.Core.LocalData
{
    public static class ManageDailyHymns
    {
        /// <summary>
        /// The schedule holds one DailyHymn per date; it is sorted by date after each update and
        /// mirrored in AppSettings.
        /// </summary>
        private static List<DailyHymn> OurDailyVerses = new List<DailyHymn>();
        /// <summary>
        /// Every verse of the source hymns, rebuilt by CollectAllVerses.
        /// </summary>
        private static List<DailyHymn> AllVerses = new List<DailyHymn>();
        /// <summary>
        /// AllVerses minus the verses already in OurDailyVerses; RemoveRandomHymn drains it.
        /// </summary>
        private static List<DailyHymn> AvailableVerses = new List<DailyHymn>();

        public static List<InspirationModel> TodaysHyms { get; private set; }

        public static DateTime ImageCreationTime { get; private set; }

        public static event EventHandler UpdatingDailyHymnsCompleted;

        public static bool DilyHymnsInitialisationComplete { get; private set; } = false;

        public static event EventHandler<List<InspirationModel>> TodaysImageHymnsLoaded;

        static ManageDailyHymns()
        {
            TodaysHyms = new List<InspirationModel>();
        }

        public static async void ConstructDailyHymns(List<Hymn> AllHymns)
        {
            // Only the first half of the hymns feeds the pool, using integer division, so 11 hymns
            // give Take(5). With one hymn or none, the list from DataProxy is used instead.
            var totalHymns = AllHymns.Count;
            if (totalHymns > 1)
            {
                CollectAllVerses(AllHymns.Take(totalHymns / 2).ToList());
                UpdateOurDailyHymn(); await CreateTodaysImage();
            }
            else
            {
                CollectAllVerses(DataProxy.GetHymnList());
                UpdateOurDailyHymn(); await CreateTodaysImage();
            }
        }

        public static List<DailyHymn> GetDailyHymns ()
        {
            return new List<DailyHymn>(OurDailyVerses);
        }
        /// <summary>
        /// Resets all three lists and reloads only the saved schedule. AllVerses stays empty, so a
        /// later UpdateOurDailyHymn without CollectAllVerses schedules nothing new.
        /// </summary>
        public static void Initialise()
        {
            OurDailyVerses = new List<DailyHymn>();
            AllVerses = new List<DailyHymn>();
            AvailableVerses = new List<DailyHymn>();

            ExtractDailyHymns(); 
        }

        public static async Task<List<InspirationModel>> CreateTodaysImage()
        {
            // Today's images are reused when they were built today; the Count > 1 test treats an
            // empty or single-item cache as missing.
            if (ImageCreationTime.Date == DateTime.Now.Date && TodaysHyms.Count > 1)
            {
                TodaysImageHymnsLoaded?.Invoke(null, TodaysHyms);
                return new List<InspirationModel>(TodaysHyms);
            }

            var todayHymn = GetTodaysHymn();
            // Every variant gets the same text: a heading line with the hymn identifier, blank
            // lines, then the verse paragraph.
            var paragraph = $"Sefela {todayHymn.Identifier}\n\n\n" +
                    todayHymn.HymnVerse.Paragraph;
            List<InspirationModel> images = new List<InspirationModel>();
            var models = new ImageModel[]
            {
                new ImageModel()
                {
                    Paragraph = paragraph,
                    BackgroundImage = ImageSnap.backgroundImages.Artboard4.Value,
                    ColorHex = Color.White.ToHex(),
                    LogoImage =  ImageSnap.LogoImages.WhiteLogo.Value
                },
                new ImageModel()
                {
                    Paragraph = paragraph,
                    BackgroundImage = ImageSnap.backgroundImages.Artboard3.Value,
                    ColorHex = Color.Black.ToHex(),
                    LogoImage = ImageSnap.LogoImages.BlackLogo.Value
                },
                new ImageModel()
                {
                    Paragraph = paragraph,
                    BackgroundImage = ImageSnap.backgroundImages.Artboard2.Value,
                    ColorHex = Color.Black.ToHex(),
                     LogoImage = ImageSnap.LogoImages.BlackLogo.Value
                },
                new ImageModel()
                {
                    Paragraph = paragraph,
                    BackgroundImage = ImageSnap.backgroundImages.Artboard1.Value,
                    ColorHex = Color.White.ToHex(),
                     LogoImage =  ImageSnap.LogoImages.WhiteLogo.Value
                }
            };
            var items = await new Images().LoadImages(models);
            // Loaded images are paired with models by position; the try covers an index past the
            // four models, which leaves MyColor unset.
            for (int i = 0; i < items.Count; i++)
            {
                InspirationModel item = new InspirationModel();
                item.ImageName = items[i];
                try
                {
                    item.MyColor = models[i].ColorHex;
                }
                catch (Exception)
                {
                }
                images.Add(item);
            }

            ImageCreationTime = DateTime.Now;
            TodaysHyms = images;
            return images;
        }

        private static void RemoveOldDates()
        {
            // Entries are compared with midnight today, so today's entry stays. Stored dates are
            // midnights themselves, because scheduling starts from DateTime.Now.Date.
            OurDailyVerses.RemoveAll((p) => p.Date < DateTime.Now.Date);
        }
        private static void CollectAllVerses(List<Hymn> Hymns)
        {
            AllVerses = new List<DailyHymn>();
            foreach (var oneHymn in Hymns)
            {
                var verseNumber = 0;
                foreach (var item in oneHymn.Verses)
                {
                    DailyHymn hymn = new DailyHymn();
                    // Zero-based position in Verses; ExtractDailyHymns indexes Verses with this
                    // same number.
                    hymn.VerseNumber = verseNumber;
                    hymn.Identifier = oneHymn.Identifier;
                    hymn.HymnVerse = item;
                    AllVerses.Add(hymn);
                    verseNumber++;
                }
            }
        }
        private static void CollectAvailables()
        {
            // Keeps only those verses whose HymnVerse differs, by !=, from the HymnVerse of every
            // scheduled entry.
            AvailableVerses = AllVerses.Where((p) => OurDailyVerses.All((p2) => p2.HymnVerse != p.HymnVerse)).ToList(); ;
        }
        private static readonly Random Randomizer = new Random();
        private static DailyHymn RemoveRandomHymn(ref List<DailyHymn> list)
        {
            // Picks an index in 0..Count-1, then removes and returns that item. Both callers loop
            // exactly the starting Count times, so the list is not empty when this runs.
            var random = Randomizer.Next(list.Count);
            var item = list[random];
            list.RemoveAt(random);
            return item;
        }

        public static async void UpdateOurDailyHymn()
        {
            ExtractDailyHymns();
            RemoveOldDates();
            CollectAvailables();

            // A fresh schedule starts yesterday: with three available verses on day D, they get
            // D-1, D and D+1, so today has a verse whenever two or more are available.
            if (OurDailyVerses.Count == 0)
            {
                var requiredVerses = AvailableVerses.Count;
                var a = DateTime.Now.Date - new TimeSpan(1, 0, 0, 0);
                for (int i = 0; i < requiredVerses; i++)
                {
                    var hymn = RemoveRandomHymn(ref AvailableVerses);
                    hymn.Date = a;
                    OurDailyVerses.Add(hymn);
                    a = a.AddDays(1);
                }
                OurDailyVerses = OurDailyVerses.OrderBy((p) => p.Date).ToList();
                SaveDailyHymns(OurDailyVerses);
            }
            else
            {
                // An existing schedule is extended from the day after its last date, so earlier
                // assignments keep their days.
                DateTime max = OurDailyVerses.Max((p) => p.Date);
                max = max.AddDays(1);

                var requiredVerses = AvailableVerses.Count;

                for (int i = 0; i < requiredVerses; i++)
                {
                    var hymn = RemoveRandomHymn(ref AvailableVerses);
                    hymn.Date = max;
                    OurDailyVerses.Add(hymn);
                    max = max.AddDays(1);
                }
                OurDailyVerses = OurDailyVerses.OrderBy((p) => p.Date).ToList();
                SaveDailyHymns(OurDailyVerses);
            }
            DilyHymnsInitialisationComplete = true;
            UpdatingDailyHymnsCompleted?.Invoke(null, null);
            // Notification handling runs on the thread pool after the schedule is saved and the
            // completion event is raised.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                NotificationManager.ManageNotifications();
            });
        }

        public static void ClearAll()
        {
            OurDailyVerses = new List<DailyHymn>();
            SaveDailyHymns(OurDailyVerses);
            AllVerses = new List<DailyHymn>();
            AvailableVerses = new List<DailyHymn>();

            // Rebuilds the pool from the statistics list with the same first-half rule as
            // ConstructDailyHymns. Because the schedule was saved empty above, UpdateOurDailyHymn
            // starts a new one from yesterday.
            var hymns = Core.UserAnalytics.AllStatistics.MainStatsList;
            var totalHymns = hymns.Count;
            if (totalHymns > 1)
            {
                CollectAllVerses(hymns.Take(totalHymns / 2).ToList());
            }
            else
            {
                CollectAllVerses(DataProxy.GetHymnList());
            }
            UpdateOurDailyHymn();
        }
        private static void SaveDailyHymns(List<DailyHymn> list)
        {
            List<string> saves = new List<string>();
            foreach (var item in list)
            {
                // Each entry has the form Identifier_VerseNumber_Date, for example "12_0_"
                // followed by the date text in the current culture; ExtractDailyHymns splits on
                // '_' and parses it back.
                var eachDaySave = item.Identifier + "_" + item.VerseNumber + "_" + item.Date.ToString();
                saves.Add(eachDaySave);
            }
            AppSettings.DailyHymns = saves;
        }
        private static void ExtractDailyHymns()
        {
            var list = AppSettings.DailyHymns;

            OurDailyVerses = new List<DailyHymn>();
            var allHymns = DataProxy.GetRawHymns();

            foreach (var item in list)
            {
                try
                {
                    DailyHymn hymn = new DailyHymn();
                    var values = item.Split('_');
                    hymn.Identifier = values[0];
                    // Entries whose hymn is no longer found are dropped. A bad verse index or an
                    // unparsable number or date throws, and the catch skips that entry.
                    var hymnIndex = allHymns.FindIndex((x) => x.Identifier == hymn.Identifier);
                    if (hymnIndex != -1)
                    {
                        hymn.VerseNumber = Convert.ToInt32(values[1]);
                        hymn.HymnVerse = allHymns[hymnIndex].Verses[Convert.ToInt32(values[1])];
                        hymn.Date = Convert.ToDateTime(values[2]);
                        OurDailyVerses.Add(hymn);
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        public static DailyHymn GetTodaysHymn()
        {
            // When no entry is dated today, for example before the schedule is built, this falls
            // back to the first verse of a fixed hymn.
            var index = OurDailyVerses.FindIndex((p) => p.Date == DateTime.Now.Date);
            if (index != -1)
                return OurDailyVerses[index];
            return new DailyHymn()
            {
                Date = DateTime.Now.Date,
                Identifier = "111",
                HymnVerse = DataProxy.GetHymnWithIdentifier("111").Verses[0],
                VerseNumber = 0
            };
        }
    }
}
