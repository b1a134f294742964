/*
 * Builds the main-menu scene in code. The singleton loader comes first, with its popup manager
 * prefab. Next, the UI root is given one prefab per GameUI panel, each built by a helper below
 * that makes the labels and buttons and hands the handler the widgets it keeps, by field name. The
 * first-run check is then pointed at the UI root, and the ad and billing listeners come last.
 * Buttons call handler methods directly, except in the settings panel, which calls the UI root.
 */
using UnityEngine;
using static Widgets;

/// <summary>
/// Scene 0, the main menu, as the editor holds it: the loader with the popup manager prefab, the UI
/// root with a prefab for every GameUI panel, the first-run check with auto-login, the ad and
/// billing listeners, and the stadium picture.
/// </summary>
public static class MenuScene
{
	public static void Build()
	{
		// First in the scene, so its Start makes the shared services before the first-run check runs.
		var loader = Root<MainSingletonLoader>("MainSingletonLoader");
		// The loader holds the popup manager prefab, with its loading, one-button and two-button
		// popups.
		loader._popupManagerPrefab = PopupManagerPrefab();
		loader.gameObject.SetActive(true);

		var ui = Root<GameUIHandler>("UI Root");
		Add<UITexture>(ui.gameObject, "Stadium").tag = "Stadium";
		// Every GameUI field gets its own prefab. The player-selection slot holds the shop panel,
		// the over-selection prefab gets its handler but no widgets, and the settings panel takes
		// the UI root so that its buttons can call ShowUI on it.
		Set(ui, "loginUIPrefab", LoginPanel(), "mainUIPrefab", MainPanel(), "playerSelectionUIPrefab", ShopPanel(),
		    "leaderboardsUIPrefab", LeaderboardsPanel(), "overSelectionUIPrefab", Prefab<OverSelectionUIHandler>("OverSelection").gameObject,
		    "settingsUIPrefab", SettingsPanel(ui), "creditsUIPrefab", CreditsPanel(), "inAppsUIPrefab", InAppsPanel());
		ui.gameObject.SetActive(true);

		var check = Root<FirstRunCheck>("FirstRunCheck");
		check.gameObject.AddComponent<AutoLogin>();
		Set(check, "_gameUIHandler", ui);
		check.gameObject.SetActive(true);

		// These two listeners have no fields to set, so each is made with its component already
		// attached and active at once, unlike the Root objects, which are switched on after
		// wiring.
		new GameObject("AdmobAdListener", typeof(AdmobAdListener));
		new GameObject("VungleAdListener", typeof(VungleAdListener));
		var unityAds = Root<UnityAdsAgent>("UnityAdsAgent");
		// With its test view on, its GUI buttons ("Show Ad", "Reward Ad") take the host's click.
		Set(unityAds, "company", UnityAdCompany.CALDENIA_ANDROID, "testView", true);
		unityAds.gameObject.SetActive(true);
		var billing = Root<SmartIAPListener>("SmartIAPListener");
		billing._company = InAPPCompany.Supercricket;
		billing.gameObject.SetActive(true);
	}

	/// <summary>
	/// All three popup kinds are built by PopupPrefab and differ only in their buttons: none, OK,
	/// and Yes/No.
	/// </summary>
	static GameObject PopupManagerPrefab()
	{
		var manager = Prefab<PopupManager>("PopupManager");
		manager.tag = "popupManager";
		manager._loadingPopupPrefab = PopupPrefab("LoadingPopup");
		manager._oneButtonPopupPrefab = PopupPrefab("OneButtonPopup", "OK");
		manager._twoButtonPopupPrefab = PopupPrefab("TwoButtonPopup", "Yes", "No");
		return manager.gameObject;
	}

	/// <summary>
	/// Each popup gets a message label and one button per caption, named Button1 onward. For
	/// example, TwoButtonPopup with "Yes" and "No" gets Button1 "Yes" and Button2 "No", and
	/// LoadingPopup gets an empty buttons array. No callback is passed for these buttons.
	/// </summary>
	static GameObject PopupPrefab(string name, params string[] buttons)
	{
		var popup = Prefab<Popup>(name);
		popup._messageLabel = Label(popup.gameObject, "Message");
		popup.buttons = new UIButton[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			popup.buttons[i] = Button(popup.gameObject, "Button" + (i + 1), buttons[i]);
		}
		return popup.gameObject;
	}

	static GameObject LoginPanel()
	{
		var login = Prefab<LoginUIHandler>("Login");
		GameObject p = login.gameObject;
		Label(p, "Prompt", "Enter your name");
		// Submitting the name field and pressing Login both call OnSubmit, so either way takes the
		// same path.
		UIInput input = TextInput(p, "NameInput", login.OnSubmit);
		UIButton button = Button(p, "Login", "Login", login.OnSubmit);
		UILabel error = Label(p, "Error");
		// Only the highest-score block's name and score labels are handed to the handler; its
		// title text is fixed here.
		GameObject best = Child(p, "HighestScore", false);
		Label(best, "Title", "Highest score");
		Set(login, "loginButton", button, "mInput", input, "errorLabel", error, "HighestScorePanel", best,
		    "PlayerNameLabel", Label(best, "PlayerName"), "PlayerScoreLabel", Label(best, "PlayerScore"));
		return p;
	}

	/// <summary>
	/// Only the buttons the handler keeps (leaderboards, chat, multiplayer, Facebook) are held in
	/// variables. They are handed over with the player labels, picture, energy bar and timer, while
	/// the other buttons need only their callbacks.
	/// </summary>
	static GameObject MainPanel()
	{
		var menu = Prefab<MainMenuUIHandler>("Main");
		GameObject p = menu.gameObject;
		UILabel name = Label(p, "PlayerName");
		UILabel runs = Label(p, "PlayerScore");
		UI2DSprite picture = Add<UI2DSprite>(p, "PlayerImage");
		picture.gameObject.AddComponent<UI2DSpriteAnimation>();
		UISlider energy = Add<UISlider>(p, "EnergyBar");
		UILabel timer = Label(p, "EnergyTimer");
		Button(p, "QuickPlay", "Quick Play", menu.QuickPlay);
		UIButton multiplayer = Button(p, "PlayMultiplayer", "Multiplayer", menu.PlayMultiplayer);
		Button(p, "Shop", "Shop", menu.GoToPlayerSelectionScreen);
		UIButton leaderboards = Button(p, "Leaderboards", "Leaderboards", menu.GoToLeaderboardsScreen);
		Button(p, "Settings", "Settings", menu.GoToSettings);
		Button(p, "InApps", "Buy Runs", menu.GoToInApps);
		UIButton facebook = Button(p, "Facebook", "Facebook", menu.MainScreenFbButtonAction);
		// Chat toggles the chat panel through the menu handler, and the panel's Close button also
		// hides it through the menu handler, not through ChatUIHandler.
		UIButton chat = Button(p, "Chat", "Chat", menu.ToggleChatPanel);
		GameObject badge = Child(p, "ChatMsgs", false);
		UILabel count = Label(badge, "ChatMsgCount", "0");

		GameObject chatPanel = Child(p, "ChatPanel", false);
		var chatUI = chatPanel.AddComponent<ChatUIHandler>();
		UITextList lines = Add<UITextList>(chatPanel, "Messages");
		// The chat field and the Send button both call the chat handler's OnSubmit, and the
		// handler is given only the text list and the input.
		UIInput message = TextInput(chatPanel, "ChatInput", chatUI.OnSubmit);
		Button(chatPanel, "Send", "Send", chatUI.OnSubmit);
		Button(chatPanel, "CloseChat", "Close", menu.HideChatPanel);
		Set(chatUI, "textList", lines, "mInput", message);

		Set(menu, "leaderboardButton", leaderboards, "chatButton", chat, "multiplayerButton", multiplayer, "chatPanel", chatPanel,
		    "PlayerName", name, "PlayerScore", runs, "PlayerImage", picture, "ChatMsgs", badge, "ChatMsgCount", count,
		    "FacebookButton", facebook, "energyTimer", timer, "EnergyBar", energy);
		return p;
	}

	static GameObject ShopPanel()
	{
		var shop = Prefab<ShopUIHandler>("Shop");
		GameObject p = shop.gameObject;
		UILabel name = Label(p, "PlayerName");
		UILabel runs = Label(p, "PlayerScore");
		UIButton players = Button(p, "Players", "Players", shop.LoadPlayerSkins);
		UIButton stadiums = Button(p, "Stadiums", "Stadiums", shop.LoadStadiums);
		UIGrid grid = Grid(p, out UIScrollView view, true);
		Button(p, "Previous", "<", shop.PreviousItem);
		Button(p, "Next", ">", shop.NextItem);
		UILabel item = Label(p, "ItemName");
		UILabel price = Label(p, "ItemPrice");
		UILabel about = Label(p, "ItemDescription");
		// SelectUnlock is made with no caption; the handler receives it as SelectUnlockButton.
		UIButton selectUnlock = Button(p, "SelectUnlock", null, shop.SelectUnlock);
		Button(p, "InApps", "Buy Runs", shop.GoToInApps);
		Button(p, "Back", "Back", shop.GoBackToMain);
		shop.ShopItemPrefab = Item<ShopItem>("ShopItem").gameObject;
		Set(shop, "SelectUnlockButton", selectUnlock, "PlayersButton", players, "StadiumsButton", stadiums, "ItemName", item,
		    "ItemPrice", price, "ItemDescription", about, "ScrollView", view, "ItemsGrid", grid, "PlayerName", name, "PlayerScore", runs);
		return p;
	}

	static GameObject LeaderboardsPanel()
	{
		var boards = Prefab<LeaderboardsUIHandler>("Leaderboards");
		GameObject p = boards.gameObject;
		UIButton runs = Button(p, "MostRuns", "Most Runs", boards.LoadMostRuns);
		UIButton wins = Button(p, "MostWins", "Most Wins", boards.LoadMostWins);
		UILabel loading = Label(p, "Loading", "Loading...");
		UIGrid grid = Grid(p, out UIScrollView view, false);
		Button(p, "Back", "Back", boards.GoBackToMain);
		// Unlike the shop and in-app items, each leaderboard row prefab carries its own Rank,
		// PlayerName and HighScore labels, assigned as public fields before the prefab is handed
		// over.
		var row = Item<LeaderboardItem>("LeaderboardItem");
		row.Rank = Label(row.gameObject, "Rank");
		row.PlayerName = Label(row.gameObject, "PlayerName");
		row.HighScore = Label(row.gameObject, "HighScore");
		boards.LeaderboardItemPrefab = row.gameObject;
		Set(boards, "ItemsGrid", grid, "ScrollView", view, "LoadingLabel", loading, "MostRunsTab", runs, "MostWinsTab", wins);
		return p;
	}

	// No script: the editor's buttons call the UI root's ShowUI with the panel to open.
	static GameObject SettingsPanel(GameUIHandler ui)
	{
		// EngineHost.Prefab gives a bare GameObject, because no handler component is added. The
		// lambdas capture ui, so both buttons switch panels through that UI root.
		GameObject p = EngineHost.Prefab("Settings");
		Label(p, "Title", "Settings");
		Button(p, "Credits", "Credits", () => ui.ShowUI(GameUI.creditsUI));
		Button(p, "Back", "Back", () => ui.ShowUI(GameUI.mainUI));
		return p;
	}

	static GameObject CreditsPanel()
	{
		var credits = Prefab<CreditsUIHandler>("Credits");
		GameObject p = credits.gameObject;
		Label(p, "Title", "Credits");
		Label(p, "Text", "Made by the game's team. Thanks for playing!");
		var scroll = Add<AutoPanelScroll>(p, "ScrollBar");
		Set(scroll, "_scrollSpeed", 0.01f);
		Set(credits, "_autoScroll", scroll);
		return p;
	}

	static GameObject InAppsPanel()
	{
		// Laid out like the shop panel, but with a reward label, and with Buy and Restore in place
		// of SelectUnlock.
		var store = Prefab<InAppsUIHandler>("InApps");
		GameObject p = store.gameObject;
		UILabel name = Label(p, "PlayerName");
		UILabel runs = Label(p, "PlayerScore");
		UIGrid grid = Grid(p, out UIScrollView view, true);
		Button(p, "Previous", "<", store.PreviousItem);
		Button(p, "Next", ">", store.NextItem);
		UILabel item = Label(p, "ItemName");
		UILabel price = Label(p, "ItemPrice");
		UILabel reward = Label(p, "ItemReward");
		UIButton buy = Button(p, "Buy", "Buy", store.Buy);
		Button(p, "Restore", "Restore", store.Restore);
		Button(p, "Back", "Back", store.GoBackToMain);
		store.InAppsItemPrefab = Item<InAppsItem>("InAppsItem").gameObject;
		Set(store, "BuyButton", buy, "ItemName", item, "ItemPrice", price, "ItemReward", reward, "ItemsGrid", grid,
		    "ScrollView", view, "PlayerName", name, "PlayerScore", runs);
		return p;
	}
}
