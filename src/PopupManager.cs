/// <summary>
/// This handles three types of popups
/// 1. Loading Popup (Used for Loading)
/// 2. Switch popup with one button (Use to change scenes only. For example, Quickplay completed. A one button popup just the take the user to the next screen).
/// 3. Two Button popup (Mainly used for prompting the user with two options. For example, Are you sure you want to quit? Stay / Quit.
/// </summary>
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Keeps one reference for the loading popup and one for the button popup; showing another of the
/// same kind overwrites the reference without destroying the earlier one.
/// </summary>
public class PopupManager : Singleton<PopupManager>
{
	public GameObject _oneButtonPopupPrefab;
	public GameObject _twoButtonPopupPrefab;
	public GameObject _loadingPopupPrefab;
	private GameObject _loadingPopup;
	private GameObject _buttonsPopup;
	/// <summary>
	/// The "Loading..." default only matters for the loading type; button popups should pass their
	/// own text and one callback per button.
	/// </summary>
	public void ShowPopup(PopupConstants.PopupType type,string text = "Loading...", params KeyValuePair<string, EventDelegate.Callback>[] callBacks)
	{
		GameObject popupObject;
		if(type == PopupConstants.PopupType.LoadingPopup)
		{
			// Popups are parented under this manager, so they share its panel and lifetime.
			popupObject = NGUITools.AddChild(gameObject, _loadingPopupPrefab);
			_loadingPopup = popupObject;
		}
		else if(type == PopupConstants.PopupType.OneButton)
		{
			popupObject = NGUITools.AddChild(gameObject, _oneButtonPopupPrefab);
			_buttonsPopup = popupObject;
		}
		else
		{
			popupObject = NGUITools.AddChild(gameObject, _twoButtonPopupPrefab);
			_buttonsPopup = popupObject;
		}
		popupObject.GetComponent<Popup>().Show(text,callBacks);
	}
	public void HideButtonPopup()
	{
		if(_buttonsPopup != null)
		{
			// Goes through Popup.OnClick so the popup is destroyed the same way as a button press.
			_buttonsPopup.GetComponent<Popup>().OnClick();
		}
	}

	public void HideLoadingPopup()
	{
		if(_loadingPopup != null)
		{
			Destroy(_loadingPopup);
		}
	}
	public bool IsShowingLoadingPopup()
	{
		// A destroyed popup compares equal to null in Unity, so this also covers popups already
		// gone.
		if(_loadingPopup == null)
		{
			return false;
		}
		return _loadingPopup.activeInHierarchy;
	}
	public bool IsShowingButtonPopup()
	{
		return _buttonsPopup != null;
	}
}
