// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenRotation, TweenAlpha, TweenScale): linear, on Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

// An enabled tween plays on its own, as in NGUI; scene code sets enabled = false on tweens that wait for a trigger.
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public static UITweener current;

	public float duration = 1f;
	public float delay;
	public Style style = Style.Once;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float m_Factor;
	bool m_Forward = true;
	bool m_Playing;
	float m_DelayLeft;

	public float tweenFactor
	{
		get { return m_Factor; }
		set { m_Factor = Mathf.Clamp01(value); OnUpdate(m_Factor); }
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		m_Forward = forward;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		m_Playing = false;
		m_Factor = m_Forward ? 0f : 1f;
		OnUpdate(m_Factor);
	}

	void OnDisable()
	{
		m_Playing = false;
	}

	void Update()
	{
		if (!m_Playing)
		{
			m_Playing = true;
			m_DelayLeft = delay;
		}
		if (m_DelayLeft > 0f)
		{
			m_DelayLeft -= Time.deltaTime;
			return;
		}
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		m_Factor += m_Forward ? step : -step;

		if (style == Style.Loop)
			m_Factor -= Mathf.Floor(m_Factor);
		else if (style == Style.PingPong && (m_Factor > 1f || m_Factor < 0f))
		{
			m_Factor = m_Factor > 1f ? 2f - m_Factor : -m_Factor;
			m_Forward = !m_Forward;
		}
		else if (style == Style.Once && (m_Factor >= 1f || m_Factor <= 0f))
		{
			m_Factor = Mathf.Clamp01(m_Factor);
			OnUpdate(m_Factor);
			enabled = false;
			UITweener before = current;
			current = this;
			EventDelegate.Execute(onFinished);
			current = before;
			return;
		}
		OnUpdate(m_Factor);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

// Euler angles, applied as the local rotation.
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) { transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor)); }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.alpha = Mathf.Lerp(from, to, factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}
