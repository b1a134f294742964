using UnityEngine;

/// <summary>
/// Builders for the host's scenes: objects and NGUI widgets in their plainest working form, made as
/// the editor makes them (a child is parented before its components are added).
/// </summary>
public static class Widgets
{
	/// <summary>
	/// A scene root holding T, built inactive: set its fields, then SetActive(true), so that Awake
	/// and OnEnable see them.
	/// </summary>
	public static T Root<T>(string name) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// A prefab whose root holds T.
	/// </summary>
	public static T Prefab<T>(string name) where T : Component
	{
		return EngineHost.Prefab(name).AddComponent<T>();
	}

	public static GameObject Child(GameObject parent, string name, bool active = true)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	public static UILabel Label(GameObject parent, string name, string text = "")
	{
		UILabel label = Add<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	/// <summary>
	/// A button with a child label (none when text is null), and its onClick as wired in the editor.
	/// </summary>
	public static UIButton Button(GameObject parent, string name, string text, EventDelegate.Callback onClick = null)
	{
		UIButton button = Add<UIButton>(parent, name);
		if (text != null)
		{
			Label(button.gameObject, "Label", text);
		}
		if (onClick != null)
		{
			button.onClick.Add(new EventDelegate(onClick));
		}
		return button;
	}

	public static UIInput TextInput(GameObject parent, string name, EventDelegate.Callback onSubmit)
	{
		UIInput input = Add<UIInput>(parent, name);
		input.label = Label(input.gameObject, "Label");
		input.onSubmit.Add(new EventDelegate(onSubmit));
		return input;
	}

	/// <summary>
	/// A scroll view holding a grid; centred grids also get UICenterOnChild.
	/// </summary>
	public static UIGrid Grid(GameObject parent, out UIScrollView view, bool centred)
	{
		view = Add<UIScrollView>(parent, "ScrollView");
		UIGrid grid = Add<UIGrid>(view.gameObject, "Grid");
		if (centred)
		{
			grid.gameObject.AddComponent<UICenterOnChild>();
		}
		return grid;
	}

	/// <summary>
	/// An item prefab for a grid: T with a sprite and a UIDragScrollView.
	/// </summary>
	public static T Item<T>(string name) where T : Component
	{
		T item = Prefab<T>(name);
		item.gameObject.AddComponent<UISprite>();
		item.gameObject.AddComponent<UIDragScrollView>();
		return item;
	}

	/// <summary>
	/// Sets serialized fields by name, as the inspector does: name, value, name, value...
	/// </summary>
	public static void Set(object target, params object[] fields)
	{
		for (int i = 0; i < fields.Length; i += 2)
		{
			EngineHost.SetField(target, (string)fields[i], fields[i + 1]);
		}
	}
}
