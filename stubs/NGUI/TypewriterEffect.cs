// Stand-in for NGUI's TypewriterEffect: shows its label's text a character at a time (in unscaled time), then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
	/// <summary>The effect whose onFinished is running.</summary>
	public static TypewriterEffect current;

	public int charsPerSecond = 20;
	public float delayOnPeriod;
	public float delayOnNewLine;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	UILabel mLabel;
	string mFullText = "";
	string mShown;
	int mOffset;
	float mWait;
	bool mReset = true;
	bool mActive;

	void OnEnable()
	{
		mReset = true;
		mActive = true;
	}

	/// <summary>Finishes the current text; the next frame types the label's text from the start.</summary>
	public void ResetToBeginning()
	{
		Finish();
		mReset = true;
		mActive = true;
	}

	/// <summary>Shows the whole text at once and runs onFinished.</summary>
	public void Finish()
	{
		if (!mActive)
			return;
		mActive = false;
		if (!mReset && mLabel != null && mLabel.text == mShown)
			mLabel.text = mFullText;
		current = this;
		EventDelegate.Execute(onFinished);
		current = null;
	}

	void Update()
	{
		if (!mActive)
			return;
		if (mLabel == null)
			mLabel = GetComponent<UILabel>();
		// Text set on the label by someone else starts over, as a reset does.
		if (mReset || mLabel.text != mShown)
		{
			mReset = false;
			mFullText = mLabel.text ?? "";
			mOffset = 0;
			mWait = 0f;
		}
		mWait -= Time.unscaledDeltaTime;
		while (mOffset < mFullText.Length && mWait <= 0f)
		{
			char c = mFullText[mOffset++];
			mWait += 1f / Mathf.Max(1, charsPerSecond) + (c == '.' || c == '!' || c == '?' ? delayOnPeriod : c == '\n' ? delayOnNewLine : 0f);
		}
		mShown = mLabel.text = mFullText.Substring(0, mOffset);
		if (mOffset >= mFullText.Length)
		{
			mActive = false;
			current = this;
			EventDelegate.Execute(onFinished);
			current = null;
		}
	}
}
