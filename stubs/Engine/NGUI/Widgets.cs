// Stand-in for NGUI's widgets, button, input and event delegates (the plug-in is not available here).
// Widgets hold their values; nothing is drawn. The host reads them to print the screen and presses buttons with Press().
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback callback;

	public EventDelegate(Callback call)
	{
		callback = call;
	}

	public void Execute()
	{
		callback?.Invoke();
	}

	// Instantiate's copy: a callback on a component of the copied hierarchy calls the copy's component, as the editor's saved target does.
	internal EventDelegate Remap(Dictionary<Object, Object> map)
	{
		return callback?.Target is Object target && map.TryGetValue(target, out Object copy) ? new EventDelegate((Callback)System.Delegate.CreateDelegate(typeof(Callback), copy, callback.Method)) : this;
	}

	// Runs a copy of the list, so a callback may change the list or destroy its owner.
	public static void Execute(List<EventDelegate> list)
	{
		if (list != null)
		{
			new List<EventDelegate>(list).ForEach(d => d.Execute());
		}
	}
}

public class UIWidget : MonoBehaviour
{
	[SerializeField]
	Color mColor = Color.white;

	public Color color { get { return mColor; } set { mColor = value; } }
}

public class UILabel : UIWidget
{
	[SerializeField]
	string mText = string.Empty;
	public int maxLineCount;

	public string text { get { return mText; } set { mText = value ?? string.Empty; } }
}

public class UISprite : UIWidget
{
	[SerializeField]
	string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UI2DSprite : UIWidget
{
	[SerializeField]
	Sprite mSprite;

	public Sprite sprite2D { get { return mSprite; } set { mSprite = value; } }
}

public class UITexture : UIWidget
{
	[SerializeField]
	Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UIProgressBar : MonoBehaviour
{
	[SerializeField]
	float mValue;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
}

public class UIScrollView : MonoBehaviour
{
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public Color defaultColor = Color.white;
	public Color disabledColor = Color.gray;
	public string pressedSprite;
	[SerializeField]
	string mNormalSprite;
	[SerializeField]
	bool mIsEnabled = true;

	public bool isEnabled { get { return mIsEnabled; } set { mIsEnabled = value; } }

	// Also shown by the button's own sprite.
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null)
			{
				sprite.spriteName = value;
			}
		}
	}

	// A tap: runs onClick when the button is active and enabled.
	public void Press()
	{
		if (isEnabled && isActiveAndEnabled)
		{
			current = this;
			EventDelegate.Execute(onClick);
			current = null;
		}
	}
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public UILabel label;
	public bool isSelected;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	[SerializeField]
	string mValue = string.Empty;

	// Also shown by the input's label.
	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? string.Empty;
			if (label != null)
			{
				label.text = mValue;
			}
		}
	}

	public void Submit()
	{
		current = this;
		EventDelegate.Execute(onSubmit);
		current = null;
	}
}
