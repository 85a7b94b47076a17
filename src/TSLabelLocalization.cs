/*
 * Puts localized text and a language-specific font onto the UILabel on the same object, taking
 * both from the TSLocalization singleton. Start applies them once and then subscribes to
 * LocalizationUpdated, so each later language load reapplies them through UpdateLabelText.
 * OnDestroy removes that subscription so the singleton stops calling into a destroyed label.
 */
using UnityEngine;

public class TSLabelLocalization : MonoBehaviour 
{
	public string key = string.Empty;
	public bool localizeAutomatically = true;
    public int fontIndex;
    public UISprite updateAnchorSprite;

    public static readonly Color selectedLabelColor = new Color(219.0f/255.0f, 188.0f/255.0f, 60.0f/255.0f);
    public static readonly Color disabledLabelColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);

    private UILabel label;

    /// <summary>
    /// If no language is loaded yet, this returns before caching the label or subscribing, so the
    /// label keeps its authored text and does not react to later language loads.
    /// </summary>
    private void Start()
    {
        if (!Singleton<TSLocalization>.Instance.IsLanguagesSet)
        {
            return;
        }

		label = gameObject.GetComponent<UILabel>();

		if (label == null)
        {
            Debug.LogError("Could not find UI label on object named: " + name);
            return;
        }

		if (!string.IsNullOrEmpty(key))
        {
            SetLabelText(label, key);
        }

        // An index of -1 or below skips the font swap; the default of 0 applies the language's
        // first font.
        if (fontIndex > -1)
        {
            SetLabelFont(label, fontIndex);
        }

		Singleton<TSLocalization>.Instance.LocalizationUpdated += UpdateLabelText;
	}

    private void OnDestroy()
    {
        if (Singleton<TSLocalization>.Instance != null)
        {
            Singleton<TSLocalization>.Instance.LocalizationUpdated -= UpdateLabelText;
        }
    }

	private void UpdateLabelText()
    {
        if (fontIndex > -1)
        {
            SetLabelFont(label, fontIndex);
        }

        if (label != null && !string.IsNullOrEmpty(key))
        {
            SetLabelText(label, key);
        }
	}

    private void SetLabelText(UILabel label, string key)
    {
        // With localizeAutomatically off the text is left as it is, but the anchor sprite is still
        // refreshed.
        if (localizeAutomatically)
        {
            label.text = Singleton<TSLocalization>.Instance.GetTranslation(key);
        }

        if (updateAnchorSprite != null)
        {
            updateAnchorSprite.UpdateAnchors();
        }
    }

    private void SetLabelFont(UILabel label, int fontIndex)
    {
        Font localFont = Singleton<TSLocalization>.Instance.GetFont(fontIndex);

        if (localFont == null)
        {
            return;
        }

        label.trueTypeFont = localFont;

        if (updateAnchorSprite != null)
        {
            updateAnchorSprite.UpdateAnchors();
        }
    }
}
