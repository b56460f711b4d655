// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenRotation, TweenAlpha, TweenScale): linear, on Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

// An enabled tween plays on its own, as in NGUI; scene code sets enabled = false on tweens that wait for a trigger.
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once }

	public Style style = Style.Once;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float m_Factor;

	public void PlayForward()
	{
		enabled = true;
	}

	public void ResetToBeginning()
	{
		m_Factor = 0f;
		OnUpdate(m_Factor);
	}

	// Every tween takes one second, NGUI's default duration, then stops and calls onFinished.
	void Update()
	{
		m_Factor = Mathf.Min(m_Factor + Time.deltaTime, 1f);
		OnUpdate(m_Factor);
		if (m_Factor < 1f)
			return;
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

// Euler angles from zero, applied as the rotation.
public class TweenRotation : UITweener
{
	public Vector3 to;

	protected override void OnUpdate(float factor) { transform.rotation = new Quaternion { eulerAngles = to * factor }; }
}

// Nothing is drawn, so a fade has nothing to change.
public class TweenAlpha : UITweener
{
	protected override void OnUpdate(float factor) { }
}

// Nothing is drawn, so a pulse has nothing to change.
public class TweenScale : UITweener
{
	protected override void OnUpdate(float factor) { }
}
