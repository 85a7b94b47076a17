// Stand-in for NGUI's UICamera: the UI camera and the control scheme; the events it would send (OnClick, OnHover...) come from the host or a test.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public enum ControlScheme
	{
		Mouse,
		Touch,
		Controller
	}

	public static ControlScheme currentScheme = ControlScheme.Mouse;
	static readonly List<UICamera> list = new List<UICamera>();
	static Camera mCurrentCamera;

	/// <summary>The camera set last, else that of the first enabled UICamera.</summary>
	public static Camera currentCamera
	{
		get
		{
			if (mCurrentCamera != null)
				return mCurrentCamera;
			list.RemoveAll(c => c == null);
			foreach (UICamera c in list)
				if (c.isActiveAndEnabled)
					return c.GetComponent<Camera>();
			return null;
		}
		set { mCurrentCamera = value; }
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}
}
