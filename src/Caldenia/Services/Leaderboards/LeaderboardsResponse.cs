/*
 * Shapes of the leaderboard service's JSON replies: RankingsResponse carries a list of Rankings
 * and RankingResponse carries one. Each Ranking has a rank, a user name and a top stat value,
 * mapped from the server's field names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Caldenia.Services.Leaderboards {
    public class Ranking {

        [JsonProperty("rank")]
        public long Rank { get; set; }

        [JsonProperty("userName")]
        public string Username { get; set; }

        [JsonProperty("statsTopValue")]
        public double StatsTopValue { get; set; }
    }

    public class LeaderboardResponse : ServiceResponse {
    }

    public class RankingsResponse : LeaderboardResponse {

        [JsonProperty("rankings")]
        public List<Ranking> Rankings { get; set; }
    }

    public class RankingResponse : LeaderboardResponse {

        [JsonProperty("ranking")]
        public Ranking Ranking { get; set; }
    }
}
