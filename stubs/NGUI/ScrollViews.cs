// Stand-in for NGUI's UIScrollView and UIDragScrollView: the scroll direction, the dragged view, and a reset to the start position.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom
	}

	public Movement movement = Movement.Horizontal;
	Vector3 mStart;

	void Awake()
	{
		mStart = transform.localPosition;
	}

	/// <summary>Scrolls back to where the view started.</summary>
	public void ResetPosition()
	{
		transform.localPosition = mStart;
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
