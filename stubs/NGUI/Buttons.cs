// Stand-in for NGUI's UIButton, UIImageButton, UIEventListener and UIInput: enabled and selected state, sprite swaps and click callbacks on the messages NGUI sends (OnHover, OnPress, OnClick, OnSelect).
using UnityEngine;

public class UIButton : MonoBehaviour
{
	bool mDisabled;

	public virtual bool isEnabled
	{
		get { return enabled && !mDisabled; }
		set { mDisabled = !value; }
	}
}

/// <summary>Shows normalSprite, hoverSprite, pressedSprite or disabledSprite on its target sprite (by default the first UISprite on it or below).</summary>
public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	bool mEnabled = true;

	public virtual bool isEnabled
	{
		get { return mEnabled; }
		set
		{
			mEnabled = value;
			UpdateImage();
		}
	}

	protected virtual void OnEnable()
	{
		UpdateImage();
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled)
			SetSprite(isOver ? hoverSprite : normalSprite);
	}

	protected virtual void OnPress(bool pressed)
	{
		if (pressed && isEnabled)
			SetSprite(pressedSprite);
		else
			UpdateImage();
	}

	protected virtual void UpdateImage()
	{
		SetSprite(isEnabled ? normalSprite : disabledSprite);
	}

	/// <summary>An empty name leaves the sprite as it is.</summary>
	protected void SetSprite(string spriteName)
	{
		if (target == null)
			target = GetComponentInChildren<UISprite>(true);
		if (target != null && !string.IsNullOrEmpty(spriteName))
		{
			target.spriteName = spriteName;
			target.MakePixelPerfect();
		}
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	void OnClick()
	{
		if (onClick != null)
			onClick(gameObject);
	}
}

/// <summary>One input field at a time is selected (UIInput.selection), through isSelected or the OnSelect message.</summary>
public class UIInput : MonoBehaviour
{
	public static UIInput selection;

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value)
				selection = this;
			else if (selection == this)
				selection = null;
		}
	}

	void OnSelect(bool selected)
	{
		isSelected = selected;
	}
}
