/*
 * Tests search on the Search tab through HostRun scripts. Typed words come back lowercased and
 * marked with asterisks, and choosing a result opens the hymn. The last test calls SearchEngine
 * and Song directly after starting DataProxy in this process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alnofen.Core.HymnPack;
using Alnofen.Core.LocalData;
using Alnofen.Core.Search;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Alnofen.Tests
{
    public class SearchTests
    {
        /// <summary>The screen printed after the first (or last) command that starts with <paramref name="command"/>.</summary>
        [Fact]
        public void TitleSearchMarksTheTypedWordAndOpensTheHymn()
        {
            var phone = new HostRun();
            // A title search for "Boka" finds a single hymn, and the typed word is wrapped in
            // asterisks in the lowercased title.
            var screen = phone.Run("answer Keep Ads", "tab Search", "type Searchbar Boka", "select SearchListView 0");

            var results = HostRun.After(screen, "type Searchbar Boka");
            Assert.Contains("SearchListView (1 items)", results);
            Assert.Contains("re a go *boka* morena", results);
            Assert.Contains("page: Re a Go Boka Morena (HymnView)", HostRun.After(screen, "select SearchListView 0"));
            var prefs = JObject.Parse(File.ReadAllText(Path.Combine(phone.DeviceFolder, "preferences.json")));
            // Opening a hymn from the results counts a search for that hymn, "1", in
            // LocalSearches.
            Assert.Equal(1, JsonConvert.DeserializeObject<Dictionary<string, long>>((string)prefs["LocalSearches"])["1"]);
        }

        [Fact]
        public void AnyTextSearchListsVersesRefreshesOnSwitchingAndOpensTheHymn()
        {
            var phone = new HostRun();
            // "thabo" appears in a verse but not in any title. Title Only lists nothing, and each
            // switch of mode reruns the search.
            var screen = phone.Run("answer Keep Ads", "tab Search", "type Searchbar thabo", "tap Any Text",
                "tap Title Only", "tap Any Text", "select SearchListView 0");

            Assert.Contains("SearchListView (0 items)", HostRun.After(screen, "type Searchbar thabo"));
            Assert.Contains("re tla bina ka *thabo* ho fihlela mantsiboya", HostRun.After(screen, "tap Any Text"));
            Assert.Contains("re tla bina ka *thabo*", HostRun.After(screen, "tap Any Text", -1));
            Assert.Contains("SearchListView (0 items)", HostRun.After(screen, "tap Title Only"));
            Assert.Contains("page: Re a Go Boka Morena (HymnView)", HostRun.After(screen, "select SearchListView 0"));
        }

        [Fact]
        public void SearchButtonOpensTheNumberedHymnAndSearchesTextWithoutANumber()
        {
            var phone = new HostRun();
            // "10" opens hymn 10 directly, "tumelo" stays on SearchView and lists text matches,
            // and an 11-digit number is handled as text.
            var screen = phone.Run("answer Keep Ads", "tab Search", "type Searchbar 10", "search Searchbar", "back",
                "type Searchbar tumelo", "search Searchbar", "type Searchbar 12345678901", "search Searchbar");

            Assert.Contains("page: Kgotso Hodimo (HymnView)", HostRun.After(screen, "search Searchbar"));
            var text = HostRun.After(screen, "search Searchbar", 1);
            Assert.Contains("page: (SearchView)", text);
            Assert.Contains("aleluya *tumelo*", text);
            // a number too long to be a hymn's is searched as text
            var tooLong = HostRun.After(screen, "search Searchbar", 2);
            Assert.DoesNotContain("app error", tooLong);
            Assert.Contains("SearchListView (0 items)", tooLong);
        }

        [Fact]
        public void AWordFoundNowhereGivesNoneAndClearingShowsTheMostSearched()
        {
            var phone = new HostRun();
            // A "type Searchbar" with no text clears the bar and brings back the most-searched
            // list.
            var screen = phone.Run("answer Keep Ads", "tab Search", "type Searchbar zzzz", "type Searchbar", "select MostSeachedView 0");

            var none = HostRun.After(screen, "type Searchbar zzzz");
            Assert.Contains("SearchListView (0 items)", none);
            Assert.DoesNotContain("MostSeachedView", none);
            // The "\n" makes the match the bare command. Without it, "> type Searchbar" would
            // first match the "zzzz" line.
            var cleared = HostRun.After(screen, "type Searchbar\n");
            Assert.Contains("MostSeachedView (6 items)", cleared);
            // The most-searched list puts "Pula ya Mohau" above "Re a Go Boka Morena".
            Assert.True(cleared.IndexOf("Pula ya Mohau") < cleared.IndexOf("Re a Go Boka Morena"));
            Assert.Contains("page: Pula ya Mohau (HymnView)", HostRun.After(screen, "select MostSeachedView 0"));
            Assert.DoesNotContain("app error", screen);
        }

        [Fact]
        public void AnyTextMatchesAllWordsWithinOneVerseAndGivesTheVerseThatGetsHighlighted()
        {
            var folder = Directory.CreateTempSubdirectory("alnofen-search-").FullName;
            File.Copy(Path.Combine(AppContext.BaseDirectory, "server-sample.json"), Path.Combine(folder, "server.json"));
            Environment.SetEnvironmentVariable("ALNOFEN_DEVICE_DIR", Path.Combine(folder, "device"));
            Environment.SetEnvironmentVariable("ALNOFEN_SERVER_FILE", Path.Combine(folder, "server.json"));
            // DataProxy.Start must return true before SearchEngine is used.
            Assert.True(System.Threading.Tasks.Task.Run(() => DataProxy.Start()).Result);
            var engine = new SearchEngine();

            // Case and the comma are ignored. Both words occur in verse 1 of hymn "1", which gives
            // exactly one result.
            var found = engine.PerformAdvSearch("Bina, THABO").Single();
            Assert.Equal("1", found.Identifier);
            Assert.Equal(1, found.Versenum);
            Assert.StartsWith("Ha re tsamaya", found.Paragraph);
            // Hymn 3 has the two words in different verses, so it is not a match.
            Assert.Empty(engine.PerformAdvSearch("bina mohau")); // hymn 3 holds both, in different verses
            // Adding a lone "-" to a query that matches on its own gives no result.
            Assert.Empty(engine.PerformAdvSearch("thabo -"));

            // Both colours are put in a new Application's resources before the Song is built.
            var app = new Xamarin.Forms.Application();
            app.Resources["HighlightColor"] = "#FFD32F2F";
            app.Resources["MyForegroundColor"] = Xamarin.Forms.Color.FromHex("#212121");
            var verses = new Song(found.Identifier, found.Versenum).GetSefelaVerseList();
            // Versenum 1 highlights the second verse and not the first, so verse numbers count
            // from 0.
            Assert.Equal(new[] { false, true }, verses.Select(v => v.Highlightcolor == "#FFD32F2F"));
        }
    }
}
