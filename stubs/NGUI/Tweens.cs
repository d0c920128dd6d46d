// Stand-in for NGUI (a Unity UI library not available here): tweens and the sprite animation, run over frames.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a value from its start to its end over duration seconds of frame time. Enabled while it
/// plays; when done it disables itself and then calls its finished callbacks.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	struct Finished
	{
		public EventDelegate.Callback callback;
		public bool oneShot;
	}

	public float duration = 1f;

	float mElapsed;
	readonly List<Finished> mFinished = new List<Finished>();

	/// <summary>Applies the value at factor (0 = start, 1 = end).</summary>
	protected abstract void Sample(float factor);

	/// <summary>Back to the start value, to play again from there.</summary>
	public void ResetToBeginning()
	{
		mElapsed = 0f;
		Sample(0f);
	}

	public void PlayForward()
	{
		enabled = true;
	}

	/// <summary>Replaces the finished callbacks with del, kept after it fires.</summary>
	public void SetOnFinished(EventDelegate.Callback del)
	{
		SetOnFinished(del, false);
	}

	/// <summary>Replaces the finished callbacks with del; a one-shot del is dropped once it fires.</summary>
	public void SetOnFinished(EventDelegate.Callback del, bool oneShot)
	{
		mFinished.Clear();
		Finished f = new Finished();
		f.callback = del;
		f.oneShot = oneShot;
		mFinished.Add(f);
	}

	void Update()
	{
		mElapsed += Time.deltaTime;
		// A hair of slack so float sums of the frame step land on the end.
		bool done = duration <= 0f || mElapsed >= duration - 1e-4f;
		Sample(done ? 1f : mElapsed / duration);
		if (!done) return;

		enabled = false;
		Finished[] now = mFinished.ToArray();
		mFinished.RemoveAll(f => f.oneShot);
		for (int i = 0; i < now.Length; i++)
			if (now[i].callback != null) now[i].callback();
	}

	/// <summary>
	/// The object's tween of type T (added when missing), set to play from the start; a duration of
	/// 0 or less is applied by the caller at once and finishes on the next frame.
	/// </summary>
	protected static T Prepare<T>(GameObject go, float duration) where T : UITweener
	{
		T tw = go.GetComponent<T>();
		if (tw == null) tw = go.AddComponent<T>();
		tw.duration = duration;
		tw.mElapsed = 0f;
		tw.enabled = true;
		return tw;
	}

	protected static float Lerp(float a, float b, float t)
	{
		return a + (b - a) * t;
	}
}

/// <summary>Fades the alpha of the object's widget (or its first child widget).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float mAlpha = 1f;

	UIWidget Widget()
	{
		UIWidget w = GetComponent<UIWidget>();
		return w != null ? w : GetComponentInChildren<UIWidget>();
	}

	float current
	{
		get { UIWidget w = Widget(); return w != null ? w.alpha : mAlpha; }
		set { mAlpha = value; UIWidget w = Widget(); if (w != null) w.alpha = value; }
	}

	protected override void Sample(float factor)
	{
		current = Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tw = Prepare<TweenAlpha>(go, duration);
		tw.from = tw.current;
		tw.to = alpha;
		if (duration <= 0f) tw.Sample(1f);
		return tw;
	}
}

/// <summary>Moves the local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tw = Prepare<TweenPosition>(go, duration);
		tw.from = go.transform.localPosition;
		tw.to = pos;
		if (duration <= 0f) tw.Sample(1f);
		return tw;
	}
}

/// <summary>Scales the local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Sample(float factor)
	{
		transform.localScale = Vector3.Lerp(from, to, factor);
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tw = Prepare<TweenScale>(go, duration);
		tw.from = go.transform.localScale;
		tw.to = scale;
		if (duration <= 0f) tw.Sample(1f);
		return tw;
	}
}

/// <summary>
/// Plays frameCount frames at framesPerSecond once, naming the object's sprite namePrefix + frame
/// (from 0) when both are there, then calls its finished callback.
/// </summary>
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public int frameCount = 10;

	float mElapsed;
	int mFrame = -1;
	bool mPlaying = true;
	EventDelegate.Callback mFinished;

	public void ResetToBeginning()
	{
		mElapsed = 0f;
		mFrame = -1;
		mPlaying = true;
		ShowFrame(0);
	}

	/// <summary>del is called each time the animation has played its frames.</summary>
	public void SetOnFinished(EventDelegate.Callback del)
	{
		mFinished = del;
	}

	void Update()
	{
		if (!mPlaying) return;
		mElapsed += Time.deltaTime;
		int frame = framesPerSecond > 0 ? (int)(mElapsed * framesPerSecond + 1e-3f) : frameCount;
		if (frame < frameCount)
		{
			ShowFrame(frame);
			return;
		}
		mPlaying = false;
		if (mFinished != null) mFinished();
	}

	void ShowFrame(int frame)
	{
		if (frame == mFrame) return;
		mFrame = frame;
		UISprite sp = GetComponent<UISprite>();
		if (sp != null && !string.IsNullOrEmpty(namePrefix)) sp.spriteName = namePrefix + frame;
	}
}
