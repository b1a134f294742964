/*
 * Creates each UI screen from its prefab the first time it is asked for and reuses it afterwards.
 * ShowUI maps a GameUI value to a cached reference and a prefab. With hideAll set, it first
 * deactivates every screen already created. It then either reactivates the cached screen or
 * instantiates the prefab as a child of this object and stores the result.
 */
using UnityEngine;
/// <summary>
/// Keep it simple.
/// </summary>
public class GameUIHandler : MonoBehaviour {

	[SerializeField]
	GameObject loginUIPrefab;

	[SerializeField]
	GameObject mainUIPrefab;

	[SerializeField]
	GameObject playerSelectionUIPrefab;

	[SerializeField]
	GameObject leaderboardsUIPrefab;

	[SerializeField]
	GameObject overSelectionUIPrefab;


	[SerializeField]
	GameObject settingsUIPrefab;

	[SerializeField]
	GameObject creditsUIPrefab;

	[SerializeField]
	GameObject inAppsUIPrefab;

	/// <summary>
	/// Cached screen instances stay null until first shown; a screen destroyed elsewhere compares
	/// equal to null under Unity's object equality, so its next ShowUI creates it again.
	/// </summary>
	GameObject _loginUIref;
	GameObject _mainUIref;
	GameObject _playerSelectionUIref;
	GameObject _leaderboardUIref;
	GameObject _overSelectionUIref;
	GameObject _settingsUIref;
	GameObject _creditsUIref;
	GameObject _inAppsUIref;

	GameObject _parentPanel;

	void Awake()
	{
		// Set in Awake so it is ready before other scripts call ShowUI from their Start.
		_parentPanel = gameObject;
	}


	void Update () {
	
	}

	/// <summary>
	/// Starts the quick play.
	/// </summary>
	public void StartQuickPlay()
	{
		Application.LoadLevel(1); //1 = Gameplay.
	}

	/// <summary>
	/// Shows GameObject having GUI Panels.
	/// </summary>
	/// <param name="showUI">Show UI.</param>
	/// <param name="hideAll">If set to <c>true</c> hide all.</param>
	public void ShowUI(GameUI showUI,bool hideAll = true)
	{
		// Passing hideAll as false layers the requested screen over whatever is already visible.
		if(hideAll)
		{
			HideAllUIs();
		}
		GameObject activateObject = null;
		GameObject prefab = null;
		switch(showUI)
		{
		case GameUI.loginUI:
			
			activateObject = _loginUIref;
			prefab = loginUIPrefab;
			break;
		case GameUI.mainUI:
			activateObject = _mainUIref;
			prefab = mainUIPrefab;
			break;
		case GameUI.playerSelectionUI:
			activateObject = _playerSelectionUIref;
			prefab = playerSelectionUIPrefab;
			break;
		case GameUI.leaderboardsUI:
			activateObject =_leaderboardUIref;
			prefab = leaderboardsUIPrefab;
			break;
		case GameUI.overSelectionUI:
			activateObject = _overSelectionUIref;
			prefab = overSelectionUIPrefab;
			break;
		case GameUI.settingsUI:
			activateObject = _settingsUIref;
			prefab = settingsUIPrefab;
			break;
		case GameUI.creditsUI:
			activateObject = _creditsUIref;
			prefab = creditsUIPrefab;
			break;
		case GameUI.InAppsUI:
			activateObject = _inAppsUIref;
			prefab = inAppsUIPrefab;
			break;
		}
		// Example: the first ShowUI(GameUI.mainUI) finds _mainUIref null, instantiates
		// mainUIPrefab and stores it; a later call finds the reference and only reactivates it.
		if(activateObject == null)
		{
			InstatiatePanel(out activateObject, prefab, _parentPanel);
			// This switch writes the new instance back to the field the first switch read from, so
			// a new GameUI value needs a case in both.
			switch(showUI)
			{
			case GameUI.loginUI:
				
				_loginUIref = activateObject;
				break;
			case GameUI.mainUI:
				_mainUIref = activateObject;
				break;
			case GameUI.playerSelectionUI:
				_playerSelectionUIref = activateObject;
				break;
			case GameUI.leaderboardsUI:
				_leaderboardUIref = activateObject;
				break;
			case GameUI.overSelectionUI:
				_overSelectionUIref = activateObject;
				break;
			case GameUI.settingsUI:
				_settingsUIref = activateObject;
				break;
			case GameUI.creditsUI:
				_creditsUIref = activateObject;
				break;
			case GameUI.InAppsUI:
				_inAppsUIref = activateObject;
				break;
			}
		}
		else
		{
			NGUITools.SetActive(activateObject,true);
		}

	}

	/// <summary>
	/// Hides all game ui.
	/// </summary>
	void HideAllUIs()
	{
		// Only screens that have already been created are touched.
		if(_loginUIref != null)
		{
			NGUITools.SetActive(_loginUIref,false);
		}
		if(_mainUIref != null)
		{
			NGUITools.SetActive(_mainUIref,false);
		}
		if(_playerSelectionUIref != null)
		{
			NGUITools.SetActive(_playerSelectionUIref,false);
		}
		if(_leaderboardUIref != null)
		{
			NGUITools.SetActive(_leaderboardUIref,false);
		}
		if(_overSelectionUIref != null)
		{
			NGUITools.SetActive(_overSelectionUIref,false);
		}
		if(_settingsUIref != null)
		{
			NGUITools.SetActive(_settingsUIref,false);
		}
		if(_creditsUIref != null)
		{
			NGUITools.SetActive(_creditsUIref,false);
		}

		if(_inAppsUIref != null)
		{
			NGUITools.SetActive(_inAppsUIref,false);
		}
	}

	/// <summary>
	/// Instatiates the panel into the game.
	/// </summary>
	/// <param name="refPanel">Active Panel</param>
	/// <param name="gameObj">prefab object.</param>
	/// <param name="parentPanel">Parent object. Use this object as Parent Panel (GameUIHandler etc)</param>
	void InstatiatePanel(out GameObject refPanel ,GameObject gameObj,GameObject parentPanel)
	{
		// AddChild instantiates the prefab under parentPanel, and the out parameter hands the
		// instance back to ShowUI.
		refPanel = NGUITools.AddChild(parentPanel,gameObj);
	}
}
