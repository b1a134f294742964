/*
 * Exercises each service of the backend client: document storage with queries, projections,
 * updates, map-reduce and deletes; registration, app data and user data; leaderboard stats and
 * ranks; and the store. Each test names its users, collections and stats with NewName, so data
 * left from earlier runs cannot change a count or a rank. NewName and Register are internal so
 * that the other test classes create their players the same way. Register always uses the password
 * "pw" and an email built from the name, and later calls depend on both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caldenia.Services;
using Caldenia.Services.Leaderboards;
using Caldenia.Services.store;
using Caldenia.Services.UserManagement;
using Newtonsoft.Json.Linq;
using Xunit;
using static TestBackend;

namespace Tests.Library {
    // One test per job of the backend client library, against the stand-in server.
    public class ServiceTests {

        public ServiceTests() {
            Start();
        }

        internal static string NewName() {
            // "t" plus all 32 hex digits of a new GUID, different on every call.
            return "t" + Guid.NewGuid().ToString("N");
        }

        internal static void Register(string name) {
            var users = new UserManagementService("YOUR_API_KEY", 0, Protocol.HTTP);
            // Fails the calling test at once if registration is refused.
            Assert.True(Call<RegisterUserResponse>(cb => users.RegisterUser(name, "pw", name + "@players.example", cb)).IsSuccess);
        }

        [Fact]
        public void StorageKeepsFindsUpdatesAndReducesDocuments() {
            var storage = new Storage("YOUR_STORAGE_APP_ID", "YOUR_STORAGE_API_KEY", new HttpProtocol("http://203.0.113.10", "8875"));
            // A fresh collection name keeps the three inserted documents the only ones queried and
            // counted.
            string db = "Test", col = NewName();
            var ids = Call<InsertDocumentsResponse>(cb => storage.InsertDocuments(db, col, new List<object> {
                new { Name = "Jordan", AGE = 40, Interest = new[] { "Gaming" }, company = "X" },
                new { Name = "Casey", AGE = 25, Interest = new[] { "Programming", "movies" } },
                new { Name = "Casey", AGE = 20, Interest = new[] { "Gaming" }, Team = new { Captain = "Ali" } } }, cb)).Ids;

            // Jordan has a company, so he matches the first branch. The 25-year-old Casey lists
            // movies and is excluded, while the 20-year-old Casey is over 18 without movies.
            // Documents 0 and 2 match and come back in insert order.
            var query = new Query { Criteria = Criteria.Or(
                Criteria.And(Criteria.Eq("Name", "Jordan"), Criteria.Exists("company")),
                Criteria.And(Criteria.Eq("Name", "Casey"), Criteria.Gt("AGE", 18), Criteria.Nin("Interest", "movies"))) };
            var found = Call<FindDocumentsResponse>(cb => storage.FindDocuments(db, col, query, cb)).Documents;
            Assert.Equal(new[] { ids[0], ids[2] }, found.Select(d => (string)((JObject)d)["_id"]));

            // Query text, as StorageTest sends it, with a dotted path and a projection.
            var byText = new Query { Criteria = new CriteriaBuilder().Build("{\"Team.Captain\": \"Ali\"}"), Projection = new List<string> { "AGE" } };
            var projected = Call<FindDocumentsResponse>(cb => storage.FindDocuments(db, col, byText, cb)).Documents;
            // The dotted path reaches into Team, so only the third document matches, and the
            // projection leaves just _id and AGE.
            Assert.Equal("{\"_id\":\"" + ids[2] + "\",\"AGE\":20}", FGJson.ToJson(projected.Single()));

            // Sets Checked on both Casey documents, so the count that follows is 2.
            Assert.True(Call<ServiceResponse>(cb => storage.UpdateDocuments(db, col, "Name", "Casey", new { Checked = true }, cb)).IsSuccess);
            var count = Call<DocumentsCountResponse>(cb => storage.DocumentsCount(db, col, new Query { Criteria = Criteria.Eq("Checked", true) }, cb));
            Assert.Equal(2, count.Count);

            // Emits each age under its name and sums per name: Jordan 40, Casey 25 + 20 = 45.
            var reduced = Call<MapReduceResponse>(cb => storage.MapReduce(db, col, "function () { emit(this.Name, this.AGE); }",
                "function (key, values) { return values.reduce(function (a, b) { return a + b; }); }", cb));
            Assert.Equal("[{\"_id\":\"Jordan\",\"value\":40},{\"_id\":\"Casey\",\"value\":45}]", FGJson.ToJson(reduced.MapReduceResult));

            Assert.True(Call<ServiceResponse>(cb => storage.DeleteDocuments(db, col, "Name", "Casey", cb)).IsSuccess);
            // Deleting both Casey documents leaves only Jordan.
            Assert.Equal(1, Call<DocumentsCountResponse>(cb => storage.DocumentsCount(db, col, cb)).Count);
        }

        [Fact]
        public void UserServiceServesAppDataAndKeepsTheUsersData() {
            var users = new UserManagementService("YOUR_API_KEY", 0, Protocol.HTTP);
            var name = NewName();
            Register(name);
            // The meta data carries the ball list, and the innings tests index at least ten balls
            // in it.
            var meta = Call<MetaDataResponse>(cb => users.GetAppMetaData(name, "pw", 1.5f, cb));
            Assert.True(meta.Data.userData["BallList"].Count() >= 10);
            var state = Call<InitUserWithDefaultDataResponse>(cb => users.InitUserWithDefaultData(name, "pw", cb)).Data;
            // A new user's initial data matches the app's default data exactly.
            Assert.Equal(state.ToString(), Call<DefaultDataResponse>(cb => users.GetAppDefaultData(name, "pw", cb)).Data.userData.ToString());

            // The edited name is saved and read back; the account keeps the email given at
            // registration.
            state["Player"]["Name"] = name;
            Assert.True(Call<UserManagementResponse>(cb => users.SaveUserData(name, "pw", state, cb)).IsSuccess);
            Assert.Equal(name, (string)Call<UserDataResponse>(cb => users.GetUserData(name, "pw", cb)).Data["Player"]["Name"]);
            Assert.Equal(name + "@players.example", Call<AccountInfoResponse>(cb => users.GetAccountInfo(name, "pw", cb)).Account.email);
        }

        [Fact]
        public void LeaderboardsRankEachUsersTopValue() {
            string a = NewName(), b = NewName(), stat = NewName();
            Register(a);
            Register(b);
            var board = new LeaderboardsService("YOUR_API_KEY", 0, Protocol.HTTP);
            // a posts 50 and then 30, and only a's top value of 50 is ranked.
            foreach (var (user, value) in new[] { (a, 50.0), (b, 80.0), (a, 30.0) }) {
                var stats = new Dictionary<string, double> { { stat, value } };
                Assert.True(Call<LeaderboardResponse>(cb => board.SaveUserStats(user, "pw", stats, cb)).IsSuccess);
            }

            var top = Call<RankingsResponse>(cb => board.GetLeaderBoard(stat, 0, 10, cb)).Rankings;
            // b leads with 80 and a comes second with 50, not 30.
            Assert.Equal(new[] { "1 " + b + " 80", "2 " + a + " 50" }, top.Select(r => r.Rank + " " + r.Username + " " + r.StatsTopValue));
            Assert.Equal(2, Call<RankingResponse>(cb => board.GetUserStats(a, "pw", stat, cb)).Ranking.Rank);
            // Around a, the board holds only the two users who have this fresh stat.
            Assert.Equal(2, Call<RankingsResponse>(cb => board.GetLeaderBoardAroundCurrentUser(a, "pw", stat, cb)).Rankings.Count);
        }

        [Fact]
        public void StoreListsItemsAndRefusesPurchases() {
            var name = NewName();
            Register(name);
            var store = new StoreService("YOUR_API_KEY", 0, name, "pw", Protocol.HTTP);
            Assert.True(Call<StoreServiceResponse>(cb => store.GetStoreItems(cb)).IsSuccess);
            // Verifying a purchase with an empty receipt object and an arbitrary signature is
            // refused with STORE001.
            var verified = Call<StoreServiceResponse>(cb => store.VerifyGooglePlayPurchase("{}", "sig", "com.beltenor.supercricket.ashesruns", cb));
            Assert.Equal("STORE001", verified.ErrorCode);
        }
    }
}
