using UnityEngine;

/// <summary>
/// Image button that shows selectedSprite while its InteractableElement has focus (even when
/// disabled), and reports a hover to the screens above it as [object name]_OnHover(this).
/// </summary>
public class SelectableImageButton : UIImageButton
{
	public string selectedSprite;

	private bool isFocused;

	public void OnFocus(bool focused)
	{
		isFocused = focused;
		UpdateImage();
	}

	/// <summary>
	/// The disabled sprite is the sprite base with "_disabled", the name keyboard navigation skips.
	/// </summary>
	public void SetEnabled(string spriteBase, bool enabled)
	{
		disabledSprite = spriteBase + "_disabled";
		isEnabled = enabled;
	}

	protected override void OnHover(bool isOver)
	{
		if (isOver)
		{
			base.OnHover(true);
			SendMessageUpwards(name + "_OnHover", this, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			UpdateImage();
		}
	}

	protected override void UpdateImage()
	{
		SetSprite(isFocused ? selectedSprite : (isEnabled ? normalSprite : disabledSprite));
	}
}
