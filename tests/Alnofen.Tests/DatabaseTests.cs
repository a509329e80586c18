/*
 * Runs the app's Firestore helpers, DatabaseOperation and DatabaseManager, in process against a
 * JSON server file that each test writes fresh. Doc and Time read documents back from that file,
 * so each write can be checked field by field together with the LatestTime it stamps. The tests
 * cover reads, ordering, limits, date filters, adds, merges and increments, and what each helper
 * does with missing documents or one that cannot be read. The last test checks
 * BackgroundWorker.ReloadUsers against the saved user lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alnofen.Core.LocalData;
using Alnofen.Core.ServerDatabase;
using Alnofen.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Alnofen.Tests
{
    /// <summary>The app's two Firestore helpers and the users' reload, in process, on a server file of the test's own.</summary>
    public class DatabaseTests
    {
        /// <summary>
        /// Three users whose ContriCoin and LatestTime orders differ, one purchase, and a Broken
        /// document whose ContriCoin is text rather than a number.
        /// </summary>
        const string Server = @"{
  ""Users"": {
    ""u1"": { ""Username"": ""Ann"", ""ContriCoin"": 5, ""LatestTime"": ""2026-01-01T00:00:00+00:00"" },
    ""u2"": { ""Username"": ""Ben"", ""ContriCoin"": 30, ""LatestTime"": ""2026-03-01T00:00:00+00:00"" },
    ""u3"": { ""Username"": ""Cat"", ""ContriCoin"": 12, ""LatestTime"": ""2026-02-01T00:00:00+00:00"" }
  },
  ""Purchases"": { ""p1"": { ""Contributions"": 7, ""PurchaseDate"": ""2026-04-01T00:00:00+00:00"" } },
  ""Broken"": { ""b1"": { ""ContriCoin"": ""lots"", ""LatestTime"": ""2026-05-01T00:00:00+00:00"" } }
}";

        /// <summary>
        /// Set by FreshPhone and read by Doc. The assembly runs tests one at a time, so this single
        /// static is not shared by two tests at once.
        /// </summary>
        static string serverFile;

        static void FreshPhone()
        {
            var folder = Directory.CreateTempSubdirectory("alnofen-db-").FullName;
            serverFile = Path.Combine(folder, "server.json");
            File.WriteAllText(serverFile, Server);
            Environment.SetEnvironmentVariable("ALNOFEN_DEVICE_DIR", Path.Combine(folder, "device"));
            Environment.SetEnvironmentVariable("ALNOFEN_SERVER_FILE", serverFile);
        }

        /// <summary>
        /// Gives null when either the collection or the document is missing, which the
        /// missing-document checks rely on.
        /// </summary>
        static JObject Doc(string collection, string id) => JObject.Parse(File.ReadAllText(serverFile))[collection]?[id] as JObject;

        static DateTimeOffset Time(JObject doc) => DateTimeOffset.Parse((string)doc["LatestTime"]);

        [Fact]
        public async Task DatabaseOperationReadsAndWritesTheServer()
        {
            FreshPhone();
            // A second's margin, so timestamps written within the current second still count as at
            // or after the start.
            var start = DateTimeOffset.UtcNow.AddSeconds(-1);

            // Users come back in document id order.
            Assert.Equal(new[] { "u1", "u2", "u3" }, (await DatabaseOperation.GetAlldocumentsServer<Users>("Users")).Select(u => u.DocumentName));
            Assert.Equal(3, (await DatabaseOperation.GetAlldocumentsCache<Users>("Users")).Count);
            // A batch of one returns only the first user.
            Assert.Equal(new[] { "Ann" }, (await DatabaseOperation.GetBatchDocumentsServer("Users", 1, new Users())).Select(u => u.Username));
            Assert.Equal("u2", (await DatabaseOperation.GetAlldocumentsSnapshotServer<Users>("Users"))[1].Reference.Id);
            // With a limit of 2, DocumentIds still lists all three ids ordered by ContriCoin from
            // high to low (30, 12, 5), while LimitedUsers holds only the top two.
            var top = await DatabaseOperation.GetLimitedDocumentsServer<Users>("Users", 2);
            Assert.Equal(new[] { "u2", "u3", "u1" }, top.DocumentIds);
            Assert.Equal(new[] { "Ben", "Cat" }, top.LimitedUsers.Select(u => u.Username));
            // A limit of 0 gives no ids but every user.
            var all = await DatabaseOperation.GetLimitedDocumentsServer<Users>("Users", 0);
            Assert.Empty(all.DocumentIds);
            Assert.Equal(3, all.LimitedUsers.Count);
            Assert.Equal(new[] { "Ben", "Ann" }, (await DatabaseOperation.GetDocumentsWithIdsServer<Users>("Users", new List<string> { "u2", "u1" })).Select(u => u.Username));
            // Only Ben's LatestTime, March 1, is after February 15.
            Assert.Equal(new[] { "Ben" }, (await DatabaseOperation.GetAllLatestdocumentsServer<Users>("Users", new DateTimeOffset(2026, 2, 15, 0, 0, 0, TimeSpan.Zero))).Select(u => u.Username));
            Assert.Equal("Cat", (await DatabaseOperation.GetDocumentServer<Users>("Users", "u3")).Username);
            Assert.Equal("Cat", (await DatabaseOperation.GetDocumentCache<Users>("Users", "u3")).Username);

            await DatabaseOperation.AddDocumentToCollectionCustomId("Purchases", "p2", new PurchaseInfo { PurchaseId = "x", Contributions = 20 });
            Assert.Equal(20, (long)Doc("Purchases", "p2")["Contributions"]);
            Assert.True(Time(Doc("Purchases", "p2")) >= start);
            var id = await DatabaseOperation.AddDocumentToCollectionAutoId("Purchases", new PurchaseInfo { Contributions = 40 });
            Assert.Equal(40, (long)Doc("Purchases", id)["Contributions"]);
            Assert.True(Time(Doc("Purchases", id)) >= start);
            // The update merges into the document: Username stays next to the new field.
            await DatabaseOperation.UpdateDocument("Users", "u1", new Dictionary<string, object> { { "UserMessage", "thanks" } });
            Assert.Equal("Ann", (string)Doc("Users", "u1")["Username"]);
            Assert.Equal("thanks", (string)Doc("Users", "u1")["UserMessage"]);
            Assert.True(Time(Doc("Users", "u1")) >= start);
            await DatabaseOperation.UpdateDocument("Users", "u2", "Score", 9L);
            Assert.Equal(9, (long)Doc("Users", "u2")["Score"]);
            // Increments add to the stored values: 5+3 = 8 for u1 and 12-2 = 10 for u3. A Score
            // field that was absent starts from 0, giving 4.
            await DatabaseOperation.WriteIncreament<Users>("Users", "u1", "ContriCoin", 3);
            await DatabaseOperation.WriteIncreament("Users", "u3", new Dictionary<string, long> { { "ContriCoin", -2 }, { "Score", 4 } });
            Assert.Equal(8, (long)Doc("Users", "u1")["ContriCoin"]);
            Assert.Equal(10, (long)Doc("Users", "u3")["ContriCoin"]);
            Assert.Equal(4, (long)Doc("Users", "u3")["Score"]);
            Assert.True(Time(Doc("Users", "u3")) >= start);
        }

        [Fact]
        public async Task DatabaseManagerReadsAndWritesTheServer()
        {
            FreshPhone();
            var start = DateTimeOffset.UtcNow.AddSeconds(-1);

            // Connects once before any DatabaseManager read or write.
            DatabaseManager.Connect();
            Assert.Equal("u1", (await DatabaseManager.ReadOnlineDocument<Users>("Users", "u1")).DocumentName);
            // The extra argument names the property that receives the document id, so PurchaseId
            // comes back as "p1".
            Assert.Equal("p1", (await DatabaseManager.ReadOnlineDocument<PurchaseInfo>("Purchases", "p1", "PurchaseId")).PurchaseId);
            Assert.Equal(7, (await DatabaseManager.ReadLocalDocument<PurchaseInfo>("Purchases", "p1")).Contributions);
            Assert.Equal(new[] { "Ann", "Ben", "Cat" }, (await DatabaseManager.ReadOnlineData<Users>("Users")).Select(u => u.Username));
            Assert.Equal(new[] { "p1" }, (await DatabaseManager.ReadLocalData<PurchaseInfo>("Purchases", "PurchaseId")).Select(p => p.PurchaseId));
            // Users after January 15, oldest first: u3 (February) and then u2 (March).
            var latest = await DatabaseManager.ReadOnlineDataLatest<Users>("Users", "LatestTime", new DateTimeOffset(2026, 1, 15, 0, 0, 0, TimeSpan.Zero));
            Assert.Equal(new[] { "u3", "u2" }, latest.Select(u => u.DocumentName));
            var bought = await DatabaseManager.ReadOnlineDataLatest<PurchaseInfo>("Purchases", "PurchaseDate", new DateTimeOffset(2026, 3, 1, 0, 0, 0, TimeSpan.Zero), "PurchaseId");
            Assert.Equal(new[] { "p1" }, bought.Select(p => p.PurchaseId));

            var searches = new Dictionary<string, long> { { "3", 2 } };
            // The SearchNums dictionary is stored on the server as a JSON string.
            var id = await DatabaseManager.AddDocument(new Users { Username = "Dan", ContriCoin = 1, SearchNums = searches }, "Users");
            Assert.Equal("Dan", (string)Doc("Users", id)["Username"]);
            Assert.True(Time(Doc("Users", id)) >= start);
            Assert.Equal("{\"3\":2}", (string)Doc("Users", id)["SearchNums"]);
            // Adding with an existing id overwrites p1's Contributions.
            await DatabaseManager.AddDocumentWithCustomID(new PurchaseInfo { PurchaseId = "x", Contributions = 60 }, "Purchases", "p1");
            Assert.Equal(60, (long)Doc("Purchases", "p1")["Contributions"]);
            Assert.True(Time(Doc("Purchases", "p1")) >= start);
            await DatabaseManager.AddDocumentWithCustomID(new PurchaseInfo { Contributions = 70 }, "Purchases", "p3");
            Assert.Equal(70, (long)Doc("Purchases", "p3")["Contributions"]);
            // The update writes every given property, including PurchaseId, into the document.
            await DatabaseManager.UpdateDocument(new PurchaseInfo { PurchaseId = "y", Contributions = 80 }, "Purchases", "p1");
            Assert.Equal(80, (long)Doc("Purchases", "p1")["Contributions"]);
            Assert.Equal("y", (string)Doc("Purchases", "p1")["PurchaseId"]);
            await DatabaseManager.UpdateDocument(new Users { Username = "Ann", SearchNums = searches }, "Users", "u1");
            Assert.Equal("{\"3\":2}", (string)Doc("Users", "u1")["SearchNums"]);
        }

        [Fact]
        public async Task MissingDocumentsAndFailedCallsAreHandledAsEachHelperSays()
        {
            FreshPhone();

            // updates of a missing document fail (the increments are dropped), nothing is created
            await Assert.ThrowsAnyAsync<Exception>(() => DatabaseOperation.UpdateDocument("Users", "nobody", "Score", 1L));
            await DatabaseOperation.WriteIncreament<Users>("Users", "nobody", "Score", 1);
            await DatabaseOperation.WriteIncreament("Users", "nobody", new Dictionary<string, long> { { "Score", 1 } });
            await Assert.ThrowsAnyAsync<Exception>(() => DatabaseManager.UpdateDocument(new PurchaseInfo(), "Purchases", "nobody"));
            // An empty custom id is rejected with an ArgumentException.
            await Assert.ThrowsAnyAsync<ArgumentException>(() => DatabaseManager.AddDocumentWithCustomID(new PurchaseInfo(), "Purchases", ""));
            Assert.Null(Doc("Users", "nobody"));
            Assert.Null(Doc("Purchases", "nobody"));
            // a document that cannot be written leaves nothing behind
            Assert.Equal("", await DatabaseOperation.AddDocumentToCollectionAutoId("Feedback", "just text"));
            await Assert.ThrowsAnyAsync<Exception>(() => DatabaseOperation.AddDocumentToCollectionCustomId("Feedback", "f1", "just text"));
            Assert.Null(JObject.Parse(File.ReadAllText(serverFile))["Feedback"]?.First);
            // reading a missing document gives null; a bad path is passed on
            Assert.Null(await DatabaseOperation.GetDocumentServer<Users>("Users", "nobody"));
            Assert.Null(await DatabaseOperation.GetDocumentCache<Users>("Users", "nobody"));
            Assert.Null(await DatabaseManager.ReadOnlineDocument<Users>("Users", "nobody"));
            // A missing id gives null at its place in the list, and the requested order is kept.
            Assert.Equal(new[] { "Ann", null }, (await DatabaseOperation.GetDocumentsWithIdsServer<Users>("Users", new List<string> { "u1", "nobody" })).Select(u => u?.Username));
            await Assert.ThrowsAnyAsync<ArgumentException>(() => DatabaseOperation.GetDocumentServer<Users>("Users", ""));
            // a document that cannot be read: the list readers with a catch give an empty list, the others pass it on
            Assert.Empty(await DatabaseOperation.GetAlldocumentsServer<Users>("Broken"));
            Assert.Empty(await DatabaseOperation.GetAllLatestdocumentsServer<Users>("Broken", DateTimeOffset.MinValue));
            // The limited reader gives no ids for the unreadable collection.
            Assert.Empty((await DatabaseOperation.GetLimitedDocumentsServer<Users>("Broken", 5)).DocumentIds);
            Assert.Empty(await DatabaseManager.ReadOnlineDataLatest<Users>("Broken", "LatestTime", DateTimeOffset.MinValue));
            await Assert.ThrowsAnyAsync<Exception>(() => DatabaseManager.ReadOnlineData<Users>("Broken"));
        }

        [Fact]
        public async Task ReloadUsersMovesTheSnapshotUsersIntoTheSavedUserList()
        {
            FreshPhone();
            // The snapshot holds the ids of the users to reload.
            AppSettings.UsersSnapshot = new List<string> { "u2", "u3" };

            await BackgroundWorker.ReloadUsers();

            // Each reloaded id is taken out of the snapshot.
            Assert.Empty(AppSettings.UsersSnapshot);
            Assert.Contains(DataProxy.GetAllUsers(), u => u.DocumentName == "u2" && u.Username == "Ben");
            Assert.Contains(DataProxy.GetAllUsers(), u => u.DocumentName == "u3" && u.ContriCoin == 12);
            Assert.Contains(AppSettings.SavedOnlineUsers.AllUsers, u => u.DocumentName == "u3");
        }
    }
}
