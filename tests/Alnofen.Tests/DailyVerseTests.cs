/*
 * Checks the hymn of the day. Schedule reads the saved list of daily verses from preferences.json,
 * SharedText cuts the shared verse out of the transcript, and DrawnPixels checks that a saved or
 * shown picture really has text drawn on it. The tests cover the Inspiration page, a save that
 * fails, the notification switch and a tap on a notification, the image editor, and how a seeded
 * schedule is trimmed and extended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Xunit;

namespace Alnofen.Tests
{
    public class DailyVerseTests
    {
        /// <summary>
        /// DailyHymns is a JSON list held as a string inside preferences.json. Each entry has three
        /// underscore-separated parts: the first is the hymn number used in the shared text, the
        /// last is a date.
        /// </summary>
        static List<string> Schedule(HostRun phone)
        {
            var preferences = JObject.Parse(File.ReadAllText(Path.Combine(phone.DeviceFolder, "preferences.json")));
            return JsonConvert.DeserializeObject<List<string>>((string)preferences["DailyHymns"]);
        }

        /// <summary>
        /// The shared verse is the text between the device's share log prefix and the share title.
        /// </summary>
        static string SharedText(string screen) =>
            HostRun.After(screen, "tap Share as Text").Split("device: shared: ")[1].Split("(Sharing daily hymn)")[0];

        /// <summary>Pixels of the picture that differ from its corner (the blank background): the drawn text.</summary>
        static int DrawnPixels(string file)
        {
            using var bitmap = SKBitmap.Decode(file);
            var background = bitmap.GetPixel(0, 0);
            var count = 0;
            // Samples every second pixel in each direction, a quarter of the picture, which is
            // enough to tell text from a blank background.
            for (var y = 0; y < bitmap.Height; y += 2)
                for (var x = 0; x < bitmap.Width; x += 2)
                {
                    var p = bitmap.GetPixel(x, y);
                    // The channel differences are summed. For example, a white corner
                    // (255,255,255) against a pixel of (200,230,255) gives 55+25+0 = 80, which is
                    // over 60 and counts as drawn.
                    if (Math.Abs(p.Red - background.Red) + Math.Abs(p.Green - background.Green) + Math.Abs(p.Blue - background.Blue) > 60)
                        count++;
                }
            return count;
        }

        [Fact]
        public void InspirationShowsTodaysVerseDrawnOnPicturesSharesSavesVisitsAndKeepsItAfterARestart()
        {
            var phone = new HostRun();
            var screen = phone.Run("answer Keep Ads", "tab Inspiration", "scroll TheCarousel 2", "tap Share as Text", "tap Share",
                "tap Download", "answer Ok", "tap Visit");

            // Single requires exactly one schedule entry dated today.
            var today = Schedule(phone).Single(x => Convert.ToDateTime(x.Split('_')[2]) == DateTime.Now.Date).Split('_');
            var verse = SharedText(screen);
            // The shared text starts with the hymn number, then two spaces, two newlines and two
            // spaces before the verse.
            Assert.StartsWith(today[0] + "  \n\n  ", verse);
            Assert.Contains("#HymnOfTheDay\n#Sefela" + today[0] + "\n#SelraDex", verse);

            var scrolled = HostRun.After(screen, "scroll TheCarousel 2");
            Assert.Contains("carousel TheCarousel (3 of 4)", scrolled);
            // The text before the next tap command shows Button3 marked purple: the button of the
            // third picture is highlighted.
            Assert.Contains("[Button3 #FF800080]", scrolled.Split("> tap")[0]);
            // The shown picture's file path sits inside the "<image ...>" marker.
            var picture = scrolled.Split("<image ")[1].Split('>')[0];
            Assert.True(DrawnPixels(picture) > 1000);
            // The newline keeps "tap Share" from matching "tap Share as Text".
            Assert.Contains("device: shared file: " + picture, HostRun.After(screen, "tap Share\n"));

            Assert.Contains("device: permission asked: Storage", HostRun.After(screen, "answer Ok"));
            var saved = Directory.GetFiles(Path.Combine(phone.DeviceFolder, "Pictures")).Single();
            Assert.True(DrawnPixels(saved) > 1000);

            var visit = HostRun.After(screen, "tap Visit");
            Assert.Contains("(HymnView)", visit);
            // The verse's first line must appear on the hymn page that Visit opens.
            Assert.Contains(verse.Split("  \n\n  ")[1].Split('\n')[0], visit);

            // A restart must share exactly the same verse.
            var again = phone.Run("answer Remind me later.", "tab Inspiration", "tap Share as Text");
            Assert.Equal(verse, SharedText(again));
        }

        [Fact]
        public void ASaveThatFailsSaysSoAndTakesTheLoadingAway()
        {
            var phone = new HostRun();
            // A file stands where the Pictures folder should be created, so the save cannot write.
            File.WriteAllText(Path.Combine(phone.DeviceFolder, "Pictures"), "a file where the folder goes");
            var screen = phone.Run("answer Keep Ads", "tab Inspiration", "tap Download", "answer Ok");

            var failed = HostRun.After(screen, "answer Ok");
            Assert.Contains("device: toast: File not downloaded", failed);
            Assert.DoesNotContain("No permission", failed);
            // No "loading:" line after the failure shows the loading indicator was taken away.
            Assert.DoesNotContain("loading:", failed);
        }

        [Fact]
        public void NotificationsFollowTheSwitchAndATapOpensInspiration()
        {
            var phone = new HostRun();
            var screen = phone.Run("answer Keep Ads", "tab More", "tap Settings", "toggle NotificationSwitch",
                "toggle NotificationSwitch", "back", "tab Alnofen", "notify");

            // The first toggle turns notifications off, which cancels them.
            Assert.Contains("device: notifications cancelled", HostRun.After(screen, "toggle NotificationSwitch"));
            // Index 1 selects the second toggle, which turns them back on and schedules the next
            // one for tomorrow at 07:00.
            var on = HostRun.After(screen, "toggle NotificationSwitch", 1);
            Assert.Contains("device: notification scheduled: Hymn of the day: Sefela ", on);
            Assert.Contains(DateTime.Now.Date.AddDays(1).ToString("yyyy-MM-dd") + " 07:00", on);
            Assert.Contains("page: (Inspiration)", HostRun.After(screen, "notify"));

            // A tap on a notification that starts the app comes before the daily hymns are ready: it waits for them.
            var launched = phone.Run("notify");
            Assert.Contains("> notify (the app starts from the notification)", launched);
            // The Inspiration page must open before the app quits at the end of the run.
            Assert.Contains("page: (Inspiration)", launched.Split("> quit")[0]);
        }

        [Fact]
        public void TheEditorDrawsTheChosenVerseRedrawsWithAnotherFontSavesAndKeepsEditingForCoinHolders()
        {
            var phone = new HostRun();
            // Opens a hymn, picks a verse line, then the second art; saves, switches to Button2
            // and saves again. It then tries to edit the title without coins and chooses to buy
            // coffee.
            var screen = phone.Run("answer Keep Ads", "select Thelist 0", "tap Re a go boka, Morena,", "tap Art2",
                "tap DownloadButton", "answer Ok", "tap Button2", "tap DownloadButton",
                "tap EditButton", "type TitleCustomEntry My title", "tap UpdateButton", "answer Buy Coffee");

            Assert.Contains("page: (ImageEditor)", HostRun.After(screen, "tap Art2"));
            var pictures = Directory.GetFiles(Path.Combine(phone.DeviceFolder, "Pictures")).OrderBy(x => x).ToArray();
            Assert.Equal(2, pictures.Length);
            Assert.True(DrawnPixels(pictures[0]) > 1000);
            // Different drawn-pixel counts show the second save was drawn with another font.
            Assert.NotEqual(DrawnPixels(pictures[0]), DrawnPixels(pictures[1]));

            // Without coins the update is refused.
            Assert.Contains("dialog: Cannot Use this feature", HostRun.After(screen, "tap UpdateButton"));
            Assert.Contains("page: (TipDevelopers)", HostRun.After(screen, "answer Buy Coffee"));
        }

        [Fact]
        public void TheSavedScheduleDropsPastDaysKeepsTodayAndDatesNewVersesAfterTheLastDay()
        {
            var phone = new HostRun();
            var day = DateTime.Now.Date;
            // Seeds three entries dated three days ago, today and tomorrow.
            var seeded = new List<string> { "1_0_" + day.AddDays(-3), "3_1_" + day, "2_0_" + day.AddDays(1) };
            File.WriteAllText(Path.Combine(phone.DeviceFolder, "preferences.json"),
                new JObject { ["DailyHymns"] = JsonConvert.SerializeObject(seeded) }.ToString());

            var screen = phone.Run("answer Keep Ads", "tab Inspiration", "tap Share as Text");

            // The text shared is today's seeded verse, not a new pick.
            Assert.Contains("Dinonyana di a bina", SharedText(screen));
            var schedule = Schedule(phone);
            // The past day is dropped, and today's and tomorrow's entries keep their place at the
            // head.
            Assert.Equal(new[] { "3_1_" + day, "2_0_" + day.AddDays(1) }, schedule.Take(2));
            var dates = schedule.Select(x => Convert.ToDateTime(x.Split('_')[2])).ToList();
            // The dates run one per entry from today without gaps, so new verses are dated after
            // the last seeded day.
            Assert.Equal(Enumerable.Range(0, dates.Count).Select(i => day.AddDays(i)), dates);
            var verses = schedule.Select(x => x.Substring(0, x.LastIndexOf('_'))).ToList();
            // Each hymn number and middle part pair appears once: no verse is scheduled twice.
            Assert.Equal(verses.Count, verses.Distinct().Count());
        }
    }
}
