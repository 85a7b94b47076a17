// Stand-in for NGUI's UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel and UIStretch: widgets and panels keep the values set on them.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>A widget's alpha is its colour's alpha; a panel keeps its own.</summary>
	public abstract float alpha { get; set; }

	/// <summary>The nearest UIRect above this one in the hierarchy.</summary>
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect rect = t.GetComponent<UIRect>();
				if (rect != null)
					return rect;
			}
			return null;
		}
	}

	/// <summary>No anchors are kept, so there is nothing to update.</summary>
	public void UpdateAnchors()
	{
	}
}

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;
	public Pivot pivot = Pivot.Center;
	public bool autoResizeBoxCollider;
	/// <summary>The panel that draws the widget; kept as set.</summary>
	public UIPanel panel;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	/// <summary>Bottom-left, top-left, top-right and bottom-right corners around the pivot, in local space.</summary>
	public Vector3[] localCorners
	{
		get
		{
			int p = (int)pivot;
			float x0 = -(p % 3) * 0.5f * width;
			float y0 = -(2 - p / 3) * 0.5f * height;
			float x1 = x0 + width;
			float y1 = y0 + height;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	/// <summary>Sizes the widget to its image; a plain widget has none.</summary>
	public virtual void MakePixelPerfect()
	{
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public Font trueTypeFont;
}

/// <summary>Keeps the name of the sprite it shows; there is no atlas, so its size stays as set.</summary>
public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UITexture : UIWidget
{
	public Texture mainTexture;

	public override void MakePixelPerfect()
	{
		if (mainTexture != null)
		{
			width = mainTexture.width;
			height = mainTexture.height;
		}
	}
}

public class UIPanel : UIRect
{
	public int depth;
	/// <summary>Size of the clipped view; zero for a panel without clipping, which sees the whole screen.</summary>
	public Vector2 clipSize;
	float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public Vector2 GetViewSize()
	{
		return clipSize != Vector2.zero ? clipSize : new Vector2(Screen.width, Screen.height);
	}
}

public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both
	}

	public Style style;
}
