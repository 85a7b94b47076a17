using UnityEngine;

/// <summary>
/// Keeps a HUD widget at the place it was anchored to: each time its object is enabled again, the
/// widget goes back to that place and to InitialAlpha.
/// </summary>
public class AnchoringUtility : MonoBehaviour
{
	private UIWidget widget;
	private Vector3 anchoredPosition;

	/// <summary>
	/// The alpha the widget returns to; the widget's own alpha when this woke, unless set.
	/// </summary>
	public float InitialAlpha { get; set; }

	private void Awake()
	{
		widget = GetComponent<UIWidget>();
		anchoredPosition = transform.localPosition;
		InitialAlpha = widget.alpha;
	}

	private void OnEnable()
	{
		transform.localPosition = anchoredPosition;
		widget.alpha = InitialAlpha;
	}
}
