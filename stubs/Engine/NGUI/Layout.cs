// Stand-in for NGUI's grid, centring, animations, tweens, text list and helper functions (the plug-in is not available here).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200;

	// The children in transform order.
	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		foreach (Transform t in transform)
		{
			list.Add(t);
		}
		return list;
	}

	// Lays the children out in a row, one cell apart.
	public void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			list[i].localPosition = new Vector3(i * cellWidth, 0, 0);
		}
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	public GameObject centeredObject { get; private set; }

	// Moves this object so that the child sits at its parent's origin, then reports it.
	public void CenterOn(Transform target)
	{
		centeredObject = target.gameObject;
		transform.localPosition = Vector3.zero - target.localPosition;
		onCenter?.Invoke(centeredObject);
	}
}

// Cycles its UISprite through the atlas frames (sprite names) while enabled.
public class UISpriteAnimation : MonoBehaviour
{
	public List<string> frames = new List<string>();
	public int framesPerSecond = 30;
	int index;
	float delta;

	void Update()
	{
		delta += Time.deltaTime;
		if (frames.Count > 0 && framesPerSecond > 0 && delta >= 1f / framesPerSecond)
		{
			delta -= 1f / framesPerSecond;
			index = (index + 1) % frames.Count;
			GetComponent<UISprite>().spriteName = frames[index];
		}
	}
}

// Cycles its UI2DSprite through the frames while enabled.
public class UI2DSpriteAnimation : MonoBehaviour
{
	public Sprite[] frames;
	public int framesPerSecond = 20;
	int index;
	float delta;

	void Update()
	{
		delta += Time.deltaTime;
		if (frames != null && frames.Length > 0 && framesPerSecond > 0 && delta >= 1f / framesPerSecond)
		{
			delta -= 1f / framesPerSecond;
			index = (index + 1) % frames.Length;
			GetComponent<UI2DSprite>().sprite2D = frames[index];
		}
	}
}

// Runs for duration seconds while enabled, then disables itself and runs onFinished.
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float factor;

	protected abstract void OnUpdate(float factor);

	void Update()
	{
		factor += (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) / Mathf.Max(duration, 1e-6f);
		OnUpdate(Mathf.Clamp01(factor));
		if (factor >= 1)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate(float factor)
	{
		transform.localEulerAngles = Vector3.Lerp(from, to, factor);
	}
}

public class UITextList : MonoBehaviour
{
	public int paragraphHistory = 100;
	public readonly List<string> lines = new List<string>();

	public void Add(string text)
	{
		lines.Add(text);
		if (lines.Count > paragraphHistory)
		{
			lines.RemoveAt(0);
		}
	}
}

public static class NGUITools
{
	// A copy of the prefab (keeping its name) as a child of parent.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		go.name = prefab.name;
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}

	public static bool GetActive(GameObject go)
	{
		return go && go.activeInHierarchy;
	}
}

public static class NGUIText
{
	static readonly Regex symbols = new Regex(@"\[(?:[0-9a-fA-F]{6}(?:[0-9a-fA-F]{2})?|-|/?(?:b|i|u|s|c|sub|sup)|url=[^\]]*|/url)\]");

	// Removes colour ([RRGGBB], [RRGGBBAA], [-]) and style ([b] [i] [u] [s] [c] [sub] [sup] [url=…]) tags.
	public static string StripSymbols(string text)
	{
		return text == null ? null : symbols.Replace(text, string.Empty);
	}
}
