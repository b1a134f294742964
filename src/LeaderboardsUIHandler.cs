/*
 * Shows two server leaderboard tabs, most runs and most wins, in a scrollable grid of
 * LeaderboardItem rows. Each tab switch clears the grid, marks its tab by swapping button sprites
 * and asks CaldeniaServerManager for 24 entries of the HighScore or TotalWins stat. The matching
 * callback rebuilds the rows on success. The pressed sprite name doubles as the record of which
 * tab is active, and the callbacks check it before drawing.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardsUIHandler : MonoBehaviour
{
		[SerializeField]
		private UIGrid ItemsGrid;

		[SerializeField]
		private UIScrollView ScrollView;

		[SerializeField]
		private UILabel LoadingLabel;

		[SerializeField]
		private UIButton MostRunsTab;

		[SerializeField]
		private UIButton MostWinsTab;

		private GameUIHandler _parentUI;

		/// <summary>
		/// Current rows; PrePopulation destroys and clears them before each rebuild.
		/// </summary>
		private List<Transform> LeaderboardEntries;
		public GameObject LeaderboardItemPrefab;

		// Use this for initialization
		private void Start()
		{
				_parentUI = FindObjectOfType<GameUIHandler>();
				if (_parentUI == null) {
						GameLogs.Log("GameUIHandler object not found", LogType.Error);
						return;
				}
				// Read before the first load, so the first successful reply can clear the grid's
				// starting children.
				LeaderboardEntries = ItemsGrid.GetChildList();
				LoadSinglePlayerLeaderboard();
		}

		private void Update()
		{
				if (Input.GetKeyDown(KeyCode.Escape)) {
						GoBackToMain();
				}
		}

		private void LoadSinglePlayerLeaderboard()
		{	
				Singleton<AnalyticsManager>.Instance.LogEvent("LeaderboardsMostRuns");
				// These sprite names are compared in the callbacks, so renaming them here means
				// changing those checks too.
				MostRunsTab.normalSprite = "LeftTabPressed";
				MostWinsTab.normalSprite = "RightTab";
				NGUITools.SetActive(LoadingLabel.gameObject, true);
  				Singleton<CaldeniaServerManager>.Instance.GetTopNUsersStats("HighScore", 0,24, OnGetTopNUsersStatsRuns);	
		}

		private void OnGetTopNUsersStatsRuns(Caldenia.Services.Leaderboards.RankingsResponse response)
		{
				// On failure the loading label stays on and the table stays empty. A reply that comes
				// after the player has switched to the other tab is dropped.
				if(response.IsSuccess && MostRunsTab.normalSprite == "LeftTabPressed"){
					NGUITools.SetActive(LoadingLabel.gameObject, false);
					PrePopulation();
					PopulateMostRunsLeaderboard(response.Rankings);
				}
		}

		private void PopulateMostRunsLeaderboard(List<Caldenia.Services.Leaderboards.Ranking> userList)
		{
				// Rows are appended; callers clear the old rows with PrePopulation first, so the
				// two tabs and two replies of one tab do not mix.
				foreach (var user in userList) {
						GameObject item = NGUITools.AddChild(ItemsGrid.gameObject, LeaderboardItemPrefab);
						// Rank and stat are turned into text here; on this tab StatsTopValue is
						// the HighScore figure.
						item.GetComponent<LeaderboardItem>().SetItemData(user.Rank.ToString(), user.Username, user.StatsTopValue.ToString());
						item.GetComponent<UIDragScrollView>().scrollView = ScrollView;
				}
				ItemsGrid.Reposition();
				LeaderboardEntries = ItemsGrid.GetChildList();
		}

		private void LoadMultiplayerLeaderboard()
		{
				Singleton<AnalyticsManager>.Instance.LogEvent("LeaderboardsMostWins");
				MostRunsTab.normalSprite = "LeftTab";
				MostWinsTab.normalSprite = "RightTabPressed";
				NGUITools.SetActive(LoadingLabel.gameObject, true);
				Singleton<CaldeniaServerManager>.Instance.GetTopNUsersStats("TotalWins", 0,24, OnGetTopNUsersStatsWins);	
		}

		private void OnGetTopNUsersStatsWins(Caldenia.Services.Leaderboards.RankingsResponse response)
		{
				// A wins reply that arrives after a switch to Most Runs fails this sprite check
				// and is ignored.
				if(response.IsSuccess && MostWinsTab.normalSprite == "RightTabPressed"){
					NGUITools.SetActive(LoadingLabel.gameObject, false);
					PrePopulation();
					PopulateMostWinsLeaderboard(response.Rankings);
				}
		}

		private void PopulateMostWinsLeaderboard(List<Caldenia.Services.Leaderboards.Ranking> userList)
		{
				foreach (var user in userList) {
						GameObject item = NGUITools.AddChild(ItemsGrid.gameObject, LeaderboardItemPrefab);
						// Same row layout as the runs tab, with StatsTopValue holding the
						// TotalWins figure.
						item.GetComponent<LeaderboardItem>().SetItemData(user.Rank.ToString(), user.Username, user.StatsTopValue.ToString());
						item.GetComponent<UIDragScrollView>().scrollView = ScrollView;
				}
				ItemsGrid.Reposition();
				LeaderboardEntries = ItemsGrid.GetChildList();
		}

		private void PrePopulation()
		{
				List<GameObject> childObjects = new List<GameObject>();
				foreach (Transform child in LeaderboardEntries) {
						childObjects.Add(child.gameObject);
				}
				foreach (GameObject obj in childObjects) {
						DestroyImmediate(obj);
				}
				// Clearing the list makes a second call before the next rebuild do nothing, as
				// when LoadMostRuns clears and its callback clears again.
				LeaderboardEntries.Clear();
		}

		public void LoadMostRuns()
		{
				// Old rows go before the new request, so the grid stays empty while it loads.
				PrePopulation();
				LoadSinglePlayerLeaderboard();
		}

		public void LoadMostWins()
		{
				PrePopulation();
				LoadMultiplayerLeaderboard();
		}

		public void GoBackToMain()
		{
				Singleton<AnalyticsManager>.Instance.LogEvent("LeaderboardsBack");
				// Returns to the main menu through GameUIHandler. Update also calls this on the
				// Escape key.
				_parentUI.ShowUI(GameUI.mainUI, true);
		}
}
