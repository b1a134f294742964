/// <summary>
/// On start, this registers a new user whose name is a fresh GUID. When the registration callback
/// fires, it creates a leaderboards service and starts four tests. Each test saves stats for that
/// user and logs every response as JSON. Three of the tests then send a query from inside the save
/// callback. The four tests are launched back to back without waiting on one another, so their
/// requests and log lines can interleave in any order. Within one test, the query always follows
/// its own save. All tests share the leaderboard field, which must be set before any of them runs.
/// </summary>
public class LeaderboardTest : UnityEngine.MonoBehaviour {
    private Caldenia.Services.Protocol httpProtocol;

    private Caldenia.Services.Leaderboards.LeaderboardsService leaderboard;

    private string DEFAULT_API_KEY = "YOUR_API_KEY";

    private int DEFAULT_APP_ID = 0;

    public LeaderboardTest() {
    }

    private void Start() {
        // Registration uses the same key, app id and protocol field that the leaderboards service
        // receives later.
        Caldenia.Services.UserManagement.UserManagementService userManagementService = new Caldenia.Services.UserManagement.UserManagementService(DEFAULT_API_KEY, DEFAULT_APP_ID, httpProtocol);
        // A new GUID each run keeps the username from matching an earlier registration, and the
        // email address is derived from it.
        string username = System.Guid.NewGuid().ToString();
        // The callback does not inspect the response, so the leaderboard tests start after any
        // reply, whatever it contains.
        userManagementService.RegisterUser(username, "test-password", username + "@gmail.com", delegate(Caldenia.Services.UserManagement.RegisterUserResponse response) {
            UnityEngine.Debug.Log("RegisterUser Response" + Caldenia.Services.FGJson.ToJson(response));
            StartLeaderBoardTest(username, "test-password");
        });
    }

    private void StartLeaderBoardTest(string username, string password) {
        // Every test dereferences this field, including inside later callbacks, so it has to be
        // assigned before the calls below.
        leaderboard = new Caldenia.Services.Leaderboards.LeaderboardsService(DEFAULT_API_KEY, DEFAULT_APP_ID, httpProtocol);
        // These calls only issue requests and return at once, so the four saves may reach the
        // server and answer in any order.
        TestSaveUserStats(username, password);
        TestGetLeaderBoardAroundCurrentUser(username, password);
        TestGetLeaderBoard(username, password);
        TestGetUserStats(username, password);
    }

    private void TestGetLeaderBoardAroundCurrentUser(string username, string password) {
        System.Collections.Generic.Dictionary<string, double> stats = new System.Collections.Generic.Dictionary<string, double> {
            {
                "cat",
                5.0
            }
        };
        // The ranking query is nested in the save callback so it is sent only after the save has
        // answered, with "cat" at 5.0 already submitted.
        leaderboard.SaveUserStats(username, password, stats, delegate(Caldenia.Services.Leaderboards.LeaderboardResponse response) {
            UnityEngine.Debug.Log("TestSaveUserStats " + Caldenia.Services.FGJson.ToJson(response));
            leaderboard.GetLeaderBoardAroundCurrentUser(username, password, "cat", delegate(Caldenia.Services.Leaderboards.RankingsResponse response2) {
                UnityEngine.Debug.Log("GetLeaderBoardAroundCurrentUser " + Caldenia.Services.FGJson.ToJson(response2));
            });
        });
    }

    private void TestGetLeaderBoard(string username, string password) {
        System.Collections.Generic.Dictionary<string, double> stats = new System.Collections.Generic.Dictionary<string, double> {
            {
                "cat",
                5.0
            }
        };
        leaderboard.SaveUserStats(username, password, stats, delegate(Caldenia.Services.Leaderboards.LeaderboardResponse response) {
            UnityEngine.Debug.Log("TestSaveUserStats " + Caldenia.Services.FGJson.ToJson(response));
            // Unlike the other queries, this one passes no credentials, only the stat name and two
            // numeric arguments.
            leaderboard.GetLeaderBoard("cat", 0L, 20L, delegate(Caldenia.Services.Leaderboards.RankingsResponse response2) {
                UnityEngine.Debug.Log("GetLeaderBoard " + Caldenia.Services.FGJson.ToJson(response2));
            });
        });
    }

    private void TestSaveUserStats(string username, string password) {
        System.Collections.Generic.Dictionary<string, double> stats = new System.Collections.Generic.Dictionary<string, double> {
            {
                "cat",
                5.0
            }
        };
        leaderboard.SaveUserStats(username, password, stats, delegate(Caldenia.Services.Leaderboards.LeaderboardResponse response) {
            UnityEngine.Debug.Log("TestSaveUserStats " + Caldenia.Services.FGJson.ToJson(response));
        });
    }

    private void TestGetUserStats(string username, string password) {
        // Three stats are saved in one call, but only "cat" is read back afterwards.
        System.Collections.Generic.Dictionary<string, double> stats = new System.Collections.Generic.Dictionary<string, double> {
            {
                "cat",
                5.0
            },
            {
                "dog",
                10.0
            },
            {
                "bunny",
                20.0
            }
        };
        leaderboard.SaveUserStats(username, password, stats, delegate(Caldenia.Services.Leaderboards.LeaderboardResponse response) {
            UnityEngine.Debug.Log("TestSaveUserStats " + Caldenia.Services.FGJson.ToJson(response));
            leaderboard.GetUserStats(username, password, "cat", delegate(Caldenia.Services.Leaderboards.RankingResponse response2) {
                UnityEngine.Debug.Log("TestGetUserStats " + Caldenia.Services.FGJson.ToJson(response2));
            });
        });
    }
}
