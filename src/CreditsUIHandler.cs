/*
 * Waits for the credits auto-scroll to finish, then after a configurable delay shows the settings
 * screen and destroys the credits panel. If no GameUIHandler exists, it logs an error and never
 * subscribes.
 */
using UnityEngine;

public class CreditsUIHandler : MonoBehaviour
{
	[SerializeField]
	AutoPanelScroll _autoScroll;
	GameUIHandler _parentUI;
	[SerializeField]
	float _delayToSwitchBack = 1;
	void Start()
	{
		_parentUI = FindObjectOfType<GameUIHandler>();
		if(_parentUI == null)
		{
			GameLogs.Log("GameUIHandler object not found",LogType.Error);
			return;
		}
		_autoScroll.Finished += ScrollFinished;
	}
	void ScrollFinished()
	{
		this.PerformActionWithDelay(_delayToSwitchBack,()=>
		                            {
			_parentUI.ShowUI(GameUI.settingsUI);
			Destroy(gameObject);
		});
	}
}
