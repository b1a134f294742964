/// <summary>
/// The panels that GameUIHandler.ShowUI opens.
/// </summary>
public enum GameUI
{
	loginUI,
	mainUI,
	playerSelectionUI,
	leaderboardsUI,
	overSelectionUI,
	settingsUI,
	creditsUI,
	InAppsUI
}
