/*
 * Fills an NGUI popup with a message and pairs each callback with a button by index. The loop
 * stops at the shorter of the two arrays. Every paired button runs the caller's callback and then
 * OnClick, which destroys the popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class Popup : MonoBehaviour
{
	public UIButton[] buttons;
	public UILabel _messageLabel;
	private Dictionary<string, Action> _buttonActionDictionary;
	
	public void Show(string text, params KeyValuePair<string, EventDelegate.Callback>[] callBacks)
	{
		_buttonActionDictionary = new Dictionary<string, Action>();
		_messageLabel.text = text;
		for (int i = 0; i < callBacks.Length && buttons.Length > i; i ++)
		{
			var label = buttons[i].GetComponentInChildren<UILabel>();
			if(label)
			{
				label.text = callBacks[i].Key;
			}
			buttons[i].onClick.Add(new EventDelegate(callBacks[i].Value));
			buttons[i].onClick.Add(new EventDelegate(OnClick));
		}
	}
	
	public void OnClick()
	{
		Destroy(gameObject);
	}
}
