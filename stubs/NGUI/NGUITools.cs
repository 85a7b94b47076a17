// Stand-in for NGUI's NGUITools: adds a widget on a new child object.
using UnityEngine;

public static class NGUITools
{
	/// <summary>A child named after the widget type, on the parent's layer, with a 100x100 widget drawn above the parent's others.</summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			depth = Mathf.Max(depth, w.depth);
		var child = new GameObject(typeof(T).Name);
		child.layer = go.layer;
		child.transform.parent = go.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;
		child.transform.localScale = Vector3.one;
		T widget = child.AddComponent<T>();
		widget.width = 100;
		widget.height = 100;
		widget.depth = depth + 1;
		return widget;
	}
}
