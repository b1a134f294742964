/*
 * Runs an in-app purchase screen. It fills a scrollable, center-snapping grid with one item per
 * entry in the metadata's InApps list, and each time the grid centers an item it shows that
 * entry's name, price and reward. Next and Previous step the centering along the child list. Buy
 * asks for confirmation, and OnYes purchases the centered item through SmartIAP. The score labels
 * follow GameState's change event and SmartIAPListener's purchase notice, each subscribed and
 * removed in paired lifecycle methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class InAppsUIHandler : MonoBehaviour
{
		private GameUIHandler _parentUI;

		[SerializeField]
		private UIButton BuyButton;

		[SerializeField]
		private UILabel ItemName;

		[SerializeField]
		private UILabel ItemPrice;

		[SerializeField]
		private UILabel ItemReward;

		[SerializeField]
		private UIGrid ItemsGrid;

		[SerializeField]
		private UIScrollView ScrollView;

		[SerializeField]
		private UILabel PlayerName;

		[SerializeField]
		private UILabel PlayerScore;

		/// <summary>
		/// Children of ItemsGrid in grid order, rebuilt after loading and used both for clearing
		/// the grid and for Next/Previous index lookups.
		/// </summary>
		private List<Transform> InAppsItems;
		public GameObject InAppsItemPrefab;

		/// <summary>
		/// Set by Refresh on every centering; OnYes buys whatever this points to.
		/// </summary>
		private InAppsItem currentItem;

		private SmartIAPListener _smartIAPListener;

		// Use this for initialization
		private void Start()
		{
				_parentUI = FindObjectOfType<GameUIHandler>();
				// Subscribed before the parent check, so the score labels still update when
				// GameUIHandler is missing; OnDestroy removes it.
				GameState.Instance._valueChangedEvent += RefreshScore;
				RefreshScore();
				if (_parentUI == null) {
						GameLogs.Log("GameUIHandler object not found", LogType.Error);
						return;
				}
				// Must be read before LoadInApps, because PrePopulation walks this list to clear
				// the grid's starting children.
				InAppsItems = ItemsGrid.GetChildList();

				ItemsGrid.GetComponent<UICenterOnChild>().onCenter += Refresh;

				LoadInApps();
		}

		private void Update()
		{
				if (Input.GetKeyDown(KeyCode.Escape)) {
						GoBackToMain();
				}
		}

		private void OnDestroy()
		{
				GameState.Instance._valueChangedEvent -= RefreshScore;
		}

		private void RefreshScore()
		{
				PlayerName.text = GameState.Instance.Player.Name;
				PlayerScore.text = GameState.Instance.Player.TotalScore.ToString();
		}

		private void Refresh(GameObject centeredItem)
		{
				// The centered child's ItemName is the key back into the metadata.
				currentItem = centeredItem.GetComponent<InAppsItem>();
				var inapp = Singleton<GameDataHandler>.Instance.MetaData.GetInAppByName(currentItem.ItemName);
				ItemName.text = inapp.Name;
				// A zero reward hides the reward label rather than showing 0.
				if (inapp.Reward != 0) {
						ItemReward.text = inapp.Reward.ToString();
						NGUITools.SetActive(ItemReward.gameObject, true);
				}
				else {
						NGUITools.SetActive(ItemReward.gameObject, false);
				}
				ItemPrice.text = "$" + inapp.Price;
		}

		private void LoadInApps()
		{
				PrePopulation();
				foreach (var inapp in Singleton<GameDataHandler>.Instance.MetaData.InApps) {
						GameObject item = NGUITools.AddChild(ItemsGrid.gameObject, InAppsItemPrefab);
						item.GetComponent<InAppsItem>().SetItemData(inapp.Name, inapp.Reward, inapp.Price);
						item.GetComponent<UIDragScrollView>().scrollView = ScrollView;
				}
				ItemsGrid.Reposition();
				InAppsItems = ItemsGrid.GetChildList();
		}

		private void PrePopulation()
		{
				List<GameObject> childObjects = new List<GameObject>();
				foreach (Transform child in InAppsItems) {
						childObjects.Add(child.gameObject);
				}
				// DestroyImmediate removes the children at once, so Reposition and GetChildList in
				// LoadInApps see only the new items; a deferred Destroy would keep them in the
				// grid until the end of the frame.
				foreach (GameObject obj in childObjects) {
						DestroyImmediate(obj);
				}
		}

		public void GoBackToMain()
		{
				Singleton<AnalyticsManager>.Instance.LogEvent("InAppsBack");
				_parentUI.ShowUI(GameUI.mainUI, true);
		}

		public void NextItem()
		{
				Singleton<AnalyticsManager>.Instance.LogEvent("InAppsNext");
				// With three items, centering at index 0 moves to 1, and at index 2 nothing
				// happens. A centered object not in the list gives IndexOf -1, which moves to
				// index 0.
				if (InAppsItems.Count > 1) {
						var center = ItemsGrid.GetComponent<UICenterOnChild>().centeredObject.transform;
						if (InAppsItems.IndexOf(center) < InAppsItems.Count - 1) {
								ItemsGrid.GetComponent<UICenterOnChild>().CenterOn(InAppsItems[InAppsItems.IndexOf(center) + 1]);
						}
				}
		}

		public void PreviousItem()
		{
				Singleton<AnalyticsManager>.Instance.LogEvent("InAppsPrevious");
				if (InAppsItems.Count > 1) {
						var center = ItemsGrid.GetComponent<UICenterOnChild>().centeredObject.transform;
						// Index 0, or -1 when the centered object is not listed, leaves the
						// centering unchanged.
						if (InAppsItems.IndexOf(center) >= 1) {
								ItemsGrid.GetComponent<UICenterOnChild>().CenterOn(InAppsItems[InAppsItems.IndexOf(center) - 1]);
						}
				}
		}

		public void Buy()
		{
				Singleton<AnalyticsManager>.Instance.LogEvent("InAppsBuy");
				Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.TwoButton, "Do you want to make this purchase?", new KeyValuePair<string, EventDelegate.Callback>("Yes", OnYes), new KeyValuePair<string, EventDelegate.Callback>("No", OnNo));
		}

		public void Restore()
		{
				Singleton<AnalyticsManager>.Instance.LogEvent("InAppsRestore");
				SmartIAP.Instance().RestoreCompletedTransactions();
		}

		private void OnYes()
		{
				Singleton<AnalyticsManager>.Instance.LogEvent("InAppsYes");
				var inapp = Singleton<GameDataHandler>.Instance.MetaData.GetInAppByName(currentItem.ItemName);
				SmartIAP.Instance().Purchase(inapp.ID);
		}

		private void OnNo()
		{
				Singleton<AnalyticsManager>.Instance.LogEvent("InAppsNo");
		}

		private void OnPurchaseMade()
		{
				RefreshScore();
		}

		/// <summary>
		/// Public and static, so a value set before the screen is enabled picks the item to center.
		/// The delayed action resets it to 0, so the next opening starts at the first item.
		/// </summary>
		public static int indexOfItem = 0;

		private void OnEnable()
		{
				_smartIAPListener = FindObjectOfType<SmartIAPListener>();
				_smartIAPListener.purchaseMade += OnPurchaseMade;
				this.PerformActionWithDelay(0.5f, () =>
						                                {
                    ItemsGrid.GetComponent<UICenterOnChild>().CenterOn(InAppsItems[indexOfItem]);
                    indexOfItem = 0;
            }, null);
		}

		private void OnDisable()
		{
				_smartIAPListener.purchaseMade -= OnPurchaseMade;
		}
}
