/*
 * Runs the shop screen, where player skins and stadiums are browsed in a centred grid and then
 * bought with score or selected. Loading a category destroys the grid's children, builds one item
 * per metadata entry, repositions them and centres the first. Centring calls Refresh, which fills
 * the labels and sets the button to Select or Unlock. SelectUnlock reads that button sprite to
 * choose its action, so Refresh must run first. Every purchase or selection is sent to the server.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopUIHandler : MonoBehaviour {

	private GameUIHandler _parentUI;

	[SerializeField]
	private UIButton SelectUnlockButton;
	
	[SerializeField]
	private UIButton PlayersButton;

	[SerializeField]
	private UIButton StadiumsButton;

	[SerializeField]
	private UILabel ItemName;

	[SerializeField]
	private UILabel ItemPrice;
	
	[SerializeField]
	private UILabel ItemDescription;
	
	[SerializeField]
	private UIScrollView ScrollView;
	
	[SerializeField]
	private UIGrid ItemsGrid;

	[SerializeField]
	private UILabel PlayerName;
	
	[SerializeField]
	private UILabel PlayerScore;

	/// <summary>
	/// The grid's child transforms in grid order. Next, Previous and the stadium order rule look up
	/// indexes here, so the list is re-read after every rebuild.
	/// </summary>
	private List<Transform> ShopItems;

	public GameObject ShopItemPrefab;

	private ShopItem currentItem;

	private UITexture stadium;

	// Use this for initialization
	void Start () {

		_parentUI = FindObjectOfType<GameUIHandler>();
		// Paired with the unsubscribe in OnDestroy, so the score labels follow score changes while
		// the shop exists.
		GameState.Instance._valueChangedEvent +=RefreshScore;
		RefreshScore ();

		if (_parentUI == null)
		{
			GameLogs.Log("GameUIHandler object not found", LogType.Error);	
			return;
		}

		// Needs an object tagged "Stadium" that has a UITexture; selecting a stadium swaps that
		// texture.
		stadium = GameObject.FindGameObjectWithTag ("Stadium").GetComponent<UITexture> ();

		// Captures the grid's existing children so the first PrePopulation call can remove them.
		ShopItems = ItemsGrid.GetChildList();

		// Every centring change calls Refresh with the newly centred item, which keeps currentItem
		// in step with the view.
		ItemsGrid.GetComponent<UICenterOnChild>().onCenter += Refresh;

		LoadPlayerSkins ();
	}

	void Update()
	{
		// processing keyboard
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// go back to main window
			GoBackToMain();
		}
	}

	void OnDestroy ()
	{
		GameState.Instance._valueChangedEvent -=RefreshScore;
	}
	void OnEnable()
	{
		RefreshScore ();
	}

	void RefreshScore()
	{
		PlayerName.text = GameState.Instance.Player.Name;
		PlayerScore.text = GameState.Instance.Player.TotalScore.ToString();
	}
	
	/// <summary>
	/// Reads name, price and description from metadata by item name, not from the ShopItem fields.
	/// Skins can always be selected or unlocked, but stadiums unlock only in grid order.
	/// </summary>
	private void Refresh(GameObject centeredItem)
	{
		currentItem = centeredItem.GetComponent<ShopItem>();

		if (currentItem.ItemType == ShopItemType.PlayerSkin)
		{
			// Skins are never greyed out or hidden, whatever their position.
			NGUITools.SetActive(SelectUnlockButton.gameObject, true);	
			NGUITools.SetActive(ItemPrice.gameObject, true);	

			PlayerSkin skin = GameDataHandler.Instance.MetaData.GetPlayerSkinByName(currentItem.ItemName);
			ItemName.text = skin.Name;
			ItemPrice.text = skin.Price.ToString();
			ItemDescription.text = skin.Description;

			if (GameState.Instance.Player.Skins.Contains(skin.Name))
			{
				SelectUnlockButton.normalSprite = "SelectButton";
				SelectUnlockButton.pressedSprite = "SelectButtonPressed";
			}
			else
			{
				SelectUnlockButton.normalSprite = "UnlockButton";
				SelectUnlockButton.pressedSprite = "UnlockButtonPressed";
			}
		}
		else
		{
			Stadium s = GameDataHandler.Instance.MetaData.GetStaidumByName(currentItem.ItemName);
			ItemName.text = s.Name;
			ItemPrice.text = s.Price.ToString();
			ItemDescription.text = s.Description;

			if (GameState.Instance.Player.Stadiums.Contains(s.Name))
			{
				// The sprite keeps whatever colour it was last given, so each stadium branch sets
				// one explicitly.
				currentItem.GetComponent<UISprite>().color = Color.white;
				NGUITools.SetActive(SelectUnlockButton.gameObject, true);	
				NGUITools.SetActive(ItemPrice.gameObject, true);	

				SelectUnlockButton.normalSprite = "SelectButton";
				SelectUnlockButton.pressedSprite = "SelectButtonPressed";
			}
			else
			{
				SelectUnlockButton.normalSprite = "UnlockButton";
				SelectUnlockButton.pressedSprite = "UnlockButtonPressed";

				// With stadiums A, B and C in grid order, C can be unlocked only once B is owned;
				// A, at index 0, always can.
				if (CheckIfPreviousItemBought(ShopItemType.Stadium))
				{
					currentItem.GetComponent<UISprite>().color = Color.white;
					NGUITools.SetActive(SelectUnlockButton.gameObject, true);	
					NGUITools.SetActive(ItemPrice.gameObject, true);	
				}
				else
				{
					currentItem.GetComponent<UISprite>().color = Color.gray;
					NGUITools.SetActive(SelectUnlockButton.gameObject, false);	
					NGUITools.SetActive(ItemPrice.gameObject, false);

					// Replaces the metadata description set above while the stadium is locked.
					ItemDescription.text = "Requires all previous Stadiums to be unlocked";
				}
			}
		}
	}

	/// <summary>
	/// Finds the centred object's index in ShopItems and checks whether the item before it is in
	/// the owned list for the given type. Index 0 returns true, and so does an object not found
	/// (index -1).
	/// </summary>
	private bool CheckIfPreviousItemBought(ShopItemType itemType)
	{
		Transform centeredItem = ItemsGrid.GetComponent<UICenterOnChild>().centeredObject.transform;

		if (ShopItems.IndexOf(centeredItem) >= 1)
		{
			if (itemType == ShopItemType.Stadium)
				return GameState.Instance.Player.Stadiums.Contains(ShopItems[ShopItems.IndexOf(centeredItem)-1].GetComponent<ShopItem>().ItemName);
			else
				return GameState.Instance.Player.Skins.Contains(ShopItems[ShopItems.IndexOf(centeredItem)-1].GetComponent<ShopItem>().ItemName);
		}

		return true;
	}

	/// <summary>
	/// Order matters: old children are destroyed, new ones added and repositioned, then ShopItems
	/// is re-read so CenterOn targets a new item. With no skins in the metadata, ShopItems[0]
	/// throws.
	/// </summary>
	public void LoadPlayerSkins(){
		Singleton<AnalyticsManager>.Instance.LogEvent("ShopSkins");
		StadiumsButton.normalSprite = "StadiumButton";
		PlayersButton.normalSprite = "PlayersButtonPressed";

		PrePopulation();

		foreach (PlayerSkin playerSkin in GameDataHandler.Instance.MetaData.PlayerSkins)
		{
			GameObject go = NGUITools.AddChild(ItemsGrid.gameObject, ShopItemPrefab);
			go.GetComponent<ShopItem>().SetItemData(playerSkin.Name, playerSkin.Description, playerSkin.Price, ShopItemType.PlayerSkin);
			// Every item drags the same scroll view, so swiping any item scrolls the whole list.
			go.GetComponent<UIDragScrollView>().scrollView = ScrollView;
		}
		
		ItemsGrid.Reposition();

		ShopItems = ItemsGrid.GetChildList();

		// Centring fires onCenter, which runs Refresh and sets currentItem.
		ItemsGrid.GetComponent<UICenterOnChild>().CenterOn(ShopItems[0]);
	}

	/// <summary>
	/// Works like LoadPlayerSkins but builds stadium items and marks the Stadiums tab as pressed.
	/// </summary>
	public void LoadStadiums(){
		Singleton<AnalyticsManager>.Instance.LogEvent("ShopStadiums");
		PlayersButton.normalSprite = "PlayersButton";
		StadiumsButton.normalSprite = "StadiumButtonPressed";

		PrePopulation();

		foreach (Stadium stadium in GameDataHandler.Instance.MetaData.Stadiums)
		{
			GameObject go = NGUITools.AddChild(ItemsGrid.gameObject, ShopItemPrefab);
			go.GetComponent<ShopItem>().SetItemData(stadium.Name, stadium.Description, stadium.Price, ShopItemType.Stadium);
			go.GetComponent<UIDragScrollView>().scrollView = ScrollView;
		}

		ItemsGrid.Reposition();

		ShopItems = ItemsGrid.GetChildList();

		ItemsGrid.GetComponent<UICenterOnChild>().CenterOn(ShopItems[0]);
	}

	private void PrePopulation ()
	{
		// Copies the objects into a separate list before destroying any of them.
		List<GameObject> objs = new List<GameObject>();

		foreach (var s in ShopItems) 
		{
			objs.Add(s.gameObject);
		}

		foreach (var s in objs) 
		{
			// DestroyImmediate removes each object at once, so the Reposition and GetChildList
			// that follow see only the new items.
			Object.DestroyImmediate(s);
		}
	}

	public void GoBackToMain()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("ShopBack");
		_parentUI.ShowUI(GameUI.mainUI, true);
	}
	
	public void GoToInApps()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("ShopInApps");
		_parentUI.ShowUI(GameUI.InAppsUI, true);
	}

	public void NextItem()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("ShopNext");
		// With zero or one item there is nothing to move to.
		if (ShopItems.Count > 1)
		{
			Transform centeredItem = ItemsGrid.GetComponent<UICenterOnChild>().centeredObject.transform;
			
			// At the last index nothing happens; there is no wrap-around.
			if (ShopItems.IndexOf(centeredItem) < ShopItems.Count-1 )
			{
				ItemsGrid.GetComponent<UICenterOnChild>().CenterOn(ShopItems[ShopItems.IndexOf(centeredItem)+1]);
			}
		}
	}

	public void PreviousItem()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("ShopPrevious");
		if (ShopItems.Count > 1)
		{
			Transform centeredItem = ItemsGrid.GetComponent<UICenterOnChild>().centeredObject.transform;
			
			// At index 0 nothing happens; there is no wrap-around to the end.
			if (ShopItems.IndexOf(centeredItem) >= 1 )
			{
				ItemsGrid.GetComponent<UICenterOnChild>().CenterOn(ShopItems[ShopItems.IndexOf(centeredItem)-1]);
			}
		}
	}

	#region Select Or Unlock
	
	public void SelectUnlock()
	{
		// Already owned, select it
		if (SelectUnlockButton.normalSprite.Equals("SelectButton")) {
			Singleton<AnalyticsManager>.Instance.LogEvent ("ShopSelect");
			if (currentItem.ItemType == ShopItemType.PlayerSkin) {
				GameState.Instance.CurrentSkin = currentItem.ItemName;		

				// The "Saeen" skin switches the audio language to "Saeen"; any other skin restores
				// the stored DefaultAudioLanguage.
				if(GameState.Instance.CurrentSkin.Equals("Saeen"))
				{
					PlayerPrefs.SetString("AudioLanguage", "Saeen");	
				}
				else
				{
					PlayerPrefs.SetString("AudioLanguage", PlayerPrefs.GetString("DefaultAudioLanguage"));
				}

				GameLogs.Log ("Skin Selected", LogType.Normal);
				Refresh (currentItem.gameObject);
				GameDataHandler.Instance.UpdateGameStateOnServer ();
			} else {
				GameState.Instance.CurrentStadium = currentItem.ItemName;		
				GameLogs.Log ("Stadium Selected", LogType.Normal);
				Refresh (currentItem.gameObject);
				// Loads "Stadiums/StadiumImages/" plus the stadium name, so every stadium needs a
				// texture in Resources with exactly that name.
				stadium.mainTexture = (Texture) Resources.Load ("Stadiums/StadiumImages/" + GameState.Instance.CurrentStadium, typeof(Texture));
				GameDataHandler.Instance.UpdateGameStateOnServer ();
			}
		}
		// Not owned yet, unlock
		else
		{
			Singleton<AnalyticsManager>.Instance.LogEvent("ShopUnlock");
			// A score equal to the price is enough: with a score of 500 and a price of 500, the
			// purchase goes through and leaves 0.
			if (GameState.Instance.Player.TotalScore >= currentItem.ItemPrice)
			{
				if (currentItem.ItemType == ShopItemType.PlayerSkin)
				{
					// The item is added to the owned list before Refresh runs, so Refresh switches
					// the button to Select.
					GameState.Instance.Player.Skins.Add(currentItem.ItemName);
					GameState.Instance.ChangeScore(GameState.Instance.Player.TotalScore - currentItem.ItemPrice);
					GameLogs.Log ("PlayerSkin Bought", LogType.Normal);
					Refresh(currentItem.gameObject);
					GameDataHandler.Instance.UpdateGameStateOnServer();
				}
				else
				{
					GameState.Instance.Player.Stadiums.Add(currentItem.ItemName);
					GameState.Instance.ChangeScore(GameState.Instance.Player.TotalScore - currentItem.ItemPrice);
					GameLogs.Log ("Stadium Bought", LogType.Normal);
					Refresh(currentItem.gameObject);
					GameDataHandler.Instance.UpdateGameStateOnServer();
				}
			}
			else
			{
				// On Yes the player goes to the in-app purchase screen; No only logs an event.
				Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.TwoButton, "You are a few Runs short! \n Buy Runs from Market?", 
				                                           new KeyValuePair<string, EventDelegate.Callback>("Yes", OnYes), new KeyValuePair<string, EventDelegate.Callback>("No", OnNo));
			}
		}
	}

	void OnYes()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("ShopYes");
		_parentUI.ShowUI(GameUI.InAppsUI, true);
	}

	void OnNo()
	{
		Singleton<AnalyticsManager> .Instance.LogEvent("ShopNo");
	}
	#endregion
}
