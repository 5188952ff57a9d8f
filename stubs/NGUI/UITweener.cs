// Stand-in for NGUI's tweens (UITweener, TweenScale), UIPlayTween and EventDelegate. As in NGUI,
// tweens run in real time, so they go on while the game is paused.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1;
	public int tweenGroup;
	private float factor;
	private float direction = 1;

	/// <summary>A tween waits, disabled, until it is played.</summary>
	public UITweener()
	{
		enabled = false;
	}

	public bool isFinished { get { return direction > 0 ? factor >= 1 : factor <= 0; } }

	public void Play(bool forward)
	{
		direction = forward ? 1 : -1;
		enabled = true;
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void ResetToBeginning()
	{
		factor = direction > 0 ? 0 : 1;
	}

	private float lastRealTime = -1;

	protected virtual void Update()
	{
		float now = Time.realtimeSinceStartup;
		float delta = lastRealTime < 0 ? 0 : now - lastRealTime;
		lastRealTime = now;
		factor = Mathf.Clamp01(factor + direction * (duration > 0 ? delta / duration : 1));
		OnUpdate(factor, isFinished);
		if (isFinished)
		{
			enabled = false;
			lastRealTime = -1;
		}
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from + (to - from) * factor;
	}
}

public class EventDelegate
{
	public delegate void Callback();
	private Callback callback;

	public EventDelegate(Callback callback)
	{
		this.callback = callback;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray())
		{
			d.callback();
		}
	}
}

/// <summary>Plays the tweens of its target's group and calls onFinished when they are done.</summary>
public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	private List<UITweener> playing;

	public void Play(bool forward)
	{
		GameObject target = tweenTarget != null ? tweenTarget : gameObject;
		// A target hidden whole, children and all, comes back whole.
		bool hiddenWhole = true;
		for (int i = 0; i < target.transform.childCount; i++)
		{
			hiddenWhole &= !target.transform.GetChild(i).gameObject.activeSelf;
		}
		if (hiddenWhole)
		{
			target.SetActiveRecursively(true);
		}
		target.SetActive(true);
		playing = new List<UITweener>();
		foreach (UITweener tween in target.GetComponentsInChildren<UITweener>())
		{
			if (tween.tweenGroup == tweenGroup)
			{
				tween.Play(forward);
				playing.Add(tween);
			}
		}
	}

	void Update()
	{
		if (playing != null && playing.TrueForAll(t => t.isFinished))
		{
			playing = null;
			EventDelegate.Execute(onFinished);
		}
	}
}
