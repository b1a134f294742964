using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The player's commands (screen, click, type, key), run on the game's thread. What they print ends
/// with a new line, or is empty.
/// </summary>
public static class Commands
{
	public static string Run(string line)
	{
		string[] parts = line.Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		switch (parts[0])
		{
		case "screen":
			return Screen();
		case "click":
			return Click(arg) ? string.Empty : "error: nothing active to click named " + arg + "\n";
		case "type":
			return Type(arg) ? string.Empty : "error: no active input\n";
		case "key":
			if (arg == "escape")
			{
				EngineHost.PressKey(KeyCode.Escape);
				return string.Empty;
			}
			return "error: unknown key " + arg + "\n";
		}
		return "error: unknown command " + line + "\n";
	}

	/// <summary>
	/// Active and enabled components of type T, oldest first (so the last is the topmost).
	/// </summary>
	public static IEnumerable<T> Active<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled);
	}

	/// <summary>
	/// Presses the topmost enabled button labelled or named name, or calls the game's public method
	/// of that name on an active behaviour, as a button's onClick would, or else a GUI button.
	/// </summary>
	public static bool Click(string name)
	{
		UIButton button = Active<UIButton>().LastOrDefault(b => b.isEnabled && (Same(b.name, name) || Same(Text(b.gameObject), name)));
		if (button != null)
		{
			button.Press();
			return true;
		}
		foreach (MonoBehaviour b in Active<MonoBehaviour>().Reverse())
		{
			MethodInfo m = b.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase, null, System.Type.EmptyTypes, null);
			if (m != null && m.DeclaringType.Assembly == typeof(GameUIHandler).Assembly)
			{
				m.Invoke(b, null);
				return true;
			}
		}
		// Else a GUI button of that text, which the engine reports in the next frame's OnGUI.
		if (Active<MonoBehaviour>().Any(b => b.GetType().GetMethod("OnGUI", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null))
		{
			EngineHost.PressGUIButton(name);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Puts text in the topmost active input and submits it.
	/// </summary>
	public static bool Type(string text)
	{
		UIInput input = Active<UIInput>().LastOrDefault(i => i.enabled);
		if (input == null)
		{
			return false;
		}
		input.value = text;
		input.Submit();
		return true;
	}

	/// <summary>
	/// What the screen shows: every active widget, one a line, under the objects that hold it.
	/// </summary>
	public static string Screen()
	{
		var sb = new StringBuilder();
		foreach (Transform t in Active<Transform>().Where(t => t.parent == null))
		{
			Print(t, 0, sb);
		}
		return sb.ToString();
	}

	static void Print(Transform t, int depth, StringBuilder sb)
	{
		GameObject go = t.gameObject;
		string indent = new string(' ', depth * 2);
		if (go.GetComponent<UIButton>() is UIButton button && button.enabled)
		{
			string text = Text(go);
			sb.Append(indent).Append('[').Append(text.Length > 0 ? text : go.name).Append(']')
			  .Append(button.isEnabled ? string.Empty : " (disabled)").Append(button.defaultColor == button.disabledColor ? " (greyed)" : string.Empty)
			  .AppendLine(string.IsNullOrEmpty(button.normalSprite) ? string.Empty : " " + button.normalSprite);
			return;
		}
		if (go.GetComponent<UIInput>() is UIInput input && input.enabled)
		{
			sb.Append(indent).Append(go.name).Append(": <").Append(input.value).AppendLine(">");
			return;
		}
		string widget = Describe(go);
		var inner = new StringBuilder();
		foreach (Transform child in t)
		{
			if (child.gameObject.activeInHierarchy)
			{
				Print(child, depth + 1, inner);
			}
		}
		if (widget != null)
		{
			sb.Append(indent).Append(go.name).Append(": ").AppendLine(widget.Replace("\n", "\n" + indent + "  "));
		}
		else if (inner.Length > 0 || go.GetComponent<Popup>() != null)
		{
			sb.Append(indent).Append(go.name).AppendLine(go.GetComponent<Popup>() != null ? " (popup)" : string.Empty);
		}
		sb.Append(inner);
	}

	// The text of a widget on this object, or null when it shows nothing.
	static string Describe(GameObject go)
	{
		if (go.GetComponent<UILabel>() is UILabel label)
		{
			return label.text.Length > 0 ? NGUIText.StripSymbols(label.text).Replace("\n", " ") : null;
		}
		if (go.GetComponent<UIProgressBar>() is UIProgressBar bar)
		{
			return bar.value.ToString("0.##");
		}
		if (go.GetComponent<UITextList>() is UITextList list)
		{
			return string.Join("\n", list.lines.Select(NGUIText.StripSymbols));
		}
		if (go.GetComponent<UITexture>() is UITexture texture)
		{
			return texture.mainTexture ? "picture " + texture.mainTexture.name : null;
		}
		if (go.GetComponent<UI2DSprite>() is UI2DSprite sprite2D)
		{
			return sprite2D.sprite2D ? "picture " + sprite2D.sprite2D.name : null;
		}
		if (go.GetComponent<UISprite>() is UISprite sprite)
		{
			return string.IsNullOrEmpty(sprite.spriteName) ? null : "sprite " + sprite.spriteName;
		}
		return null;
	}

	// A button's label text without NGUI's colour and style tags.
	static string Text(GameObject go)
	{
		UILabel label = go.GetComponentInChildren<UILabel>();
		return label != null ? NGUIText.StripSymbols(label.text) : string.Empty;
	}

	static bool Same(string a, string b)
	{
		return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
	}
}
