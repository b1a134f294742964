/*
 * Shows chat messages from PhotonChatManager in an NGUI text list and sends what the player types
 * in the input field. Incoming lines are colored by whether the sender equals the local player's
 * name. Submitted text is not added here; it appears only when the manager raises MessageReceived.
 */
using UnityEngine;
using System;
using System.Collections;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class ChatUIHandler : MonoBehaviour
{
	
	[SerializeField]
	private UITextList textList;
	
	[SerializeField]
	private UIInput mInput;
	
	private string senderName ;
	
	
	void Start()
	{
		mInput.label.maxLineCount = 1;
		senderName = GameState.Instance.Player.Name;
		Singleton<PhotonChatManager>.Instance.MessageReceived+=ChatMessageReceived;
	}

	private void ChatMessageReceived (string sender,string message)
	{
		if (textList != null && !string.IsNullOrEmpty (message)) {
			string messageStr = string.Empty;;
			// The [-] tag ends the color, so only the sender prefix is tinted.
			if (senderName.Equals (sender)) {
								messageStr = "[00FF00]" + sender + ":[-] " + message;
						} else {
								messageStr = "[AAAAAA]" + sender + ":[-] " + message;
						}
			
			
			textList.Add (messageStr);
		}
	}

	void OnDestroy ()
	{
		// The handler is removed only when the object is destroyed during a level load.
		if (Application.isLoadingLevel) {
			
						GameLogs.Log ("Removing Event: ChatMessageReceived", LogType.Normal);
						Singleton<PhotonChatManager>.Instance.MessageReceived -= ChatMessageReceived;
				}
	}
	
	void Update ()
	{
	}


	public void OnSubmit ()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("ChatSubmit");
		// Sending is skipped entirely when textList is unassigned.
		if (textList != null) {
			
			string messageWithoutSymbols = NGUIText.StripSymbols(mInput.value);
			if(!string.IsNullOrEmpty(messageWithoutSymbols))
			{
				mInput.value = string.Empty;
				mInput.isSelected = false;
				Singleton<PhotonChatManager>.Instance.SendChatMessage(messageWithoutSymbols);
			}
			
		}
		
		
	}
	
}
