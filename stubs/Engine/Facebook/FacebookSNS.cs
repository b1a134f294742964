// Stand-in for the Facebook plug-in (the plug-in is not available here).
// There is no network to post to: the story the game asks to share is printed and kept in Posted.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookSNS
{
	public static readonly List<string> Posted = new List<string>();
	static FacebookSNS instance;

	static FacebookSNS()
	{
		EngineHost.Resetting += () => Posted.Clear();
	}

	public static FacebookSNS Instance()
	{
		return instance ?? (instance = new FacebookSNS());
	}

	public void PostStoryWithFeedDialog(string to, string message, string name, string description, string link, string picture, string caption)
	{
		string story = string.Join(" | ", new[] { message, name, description, link, picture, caption }).Trim(' ', '|');
		Posted.Add(story);
		Console.WriteLine("[facebook] story posted: " + story);
	}
}
