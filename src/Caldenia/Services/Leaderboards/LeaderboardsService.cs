/*
 * Calls the leaderboard service by numbered actions, 3001 to 3004. Each method builds a request
 * with its action and a stat name or the stat values, then hands it to its own
 * UserManagementService. That service adds the API key and app ID and, for per-user calls, a
 * session token, logging in first when it has none for that user.
 */
using System;
using System.Collections.Generic;
using Caldenia.Services.UserManagement;

namespace Caldenia.Services.Leaderboards {
    public class LeaderboardsService {

        private IProtocol leaderboardServiceConnection;
        private UserManagementService userService;

        public LeaderboardsService(string apiKey, int appID, Protocol protocol) {
            leaderboardServiceConnection = new HttpProtocol(Configuration.HTTP_HOST, Configuration.HTTP_PORT);
            // This is its own user service, so its cached session is kept apart from that of any
            // other UserManagementService.
            userService = new UserManagementService(apiKey, appID, protocol);
        }

        // Each stat keeps the user's highest value saved so far.
        public void SaveUserStats(string username, string password, Dictionary<string,double> stats, Action<LeaderboardResponse> callback) {
            var request = new RequestBuilder()
                .Add("action", 3001)
                .Add("stats", stats);
            userService.AuthorizeAndSend(leaderboardServiceConnection, request, username, password, callback);
        }

        // Needs no log-in: the top users of a stat, from rank start + 1.
        public void GetLeaderBoard(string statsName, long start, long limit, Action<RankingsResponse> callback) {
            var request = new RequestBuilder()
                .Add("action", 3002)
                .Add("stats_name", statsName)
                .Add("start", start)
                .Add("limit", limit);
            // This goes through Send, not AuthorizeAndSend, so no username or session token
            // travels with the request.
            userService.Send(leaderboardServiceConnection, request, callback);
        }

        /// <summary>
        /// The user is identified only by the session token that AuthorizeAndSend adds; the request
        /// itself names just the stat.
        /// </summary>
        public void GetUserStats(string username, string password, string statsName, Action<RankingResponse> callback) {
            var request = new RequestBuilder()
                .Add("action", 3003)
                .Add("stats_name", statsName);
            userService.AuthorizeAndSend(leaderboardServiceConnection, request, username, password, callback);
        }

        public void GetLeaderBoardAroundCurrentUser(string username, string password, string statsName, Action<RankingsResponse> callback) {
            var request = new RequestBuilder()
                .Add("action", 3004)
                .Add("stats_name", statsName);
            userService.AuthorizeAndSend(leaderboardServiceConnection, request, username, password, callback);
        }
    }
}
