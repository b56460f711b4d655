// Stand-in for NGUI's controls (UIButton, UIButtonScale, UIToggle, UIProgressBar, UISlider, UIEventListener, UIPlaySound): state and callbacks, no input or drawing.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool m_IsEnabled = true;

	// NGUI disables a button through its collider; here it is a flag.
	public bool isEnabled
	{
		get { return enabled && m_IsEnabled; }
		set { m_IsEnabled = value; }
	}

	// NGUI's click message: runs the handlers unless the button is disabled.
	void OnClick()
	{
		if (isEnabled)
			EventDelegate.Execute(onClick);
	}
}

public class UIButtonScale : MonoBehaviour
{
}

public class UIToggle : MonoBehaviour
{
	static List<UIToggle> s_Active = new List<UIToggle>();

	public static UIToggle current;

	// Toggles sharing a non-zero group are radio buttons: turning one on turns the others off.
	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool m_Value;

	public bool value
	{
		get { return m_Value; }
		set { Set(value); }
	}

	public void Set(bool state)
	{
		if (m_Value == state)
			return;
		m_Value = state;
		if (state && group != 0)
			foreach (UIToggle other in s_Active.ToArray())
				if (other != this && other.group == group)
					other.Set(false);
		UIToggle before = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = before;
	}

	void OnEnable() { s_Active.Add(this); }
	void OnDisable() { s_Active.Remove(this); }

	// A click flips the toggle; a radio button that is on stays on.
	void OnClick()
	{
		if (enabled && !(group != 0 && m_Value))
			value = !value;
	}
}

public class UIProgressBar : MonoBehaviour
{
	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float m_Value = 1f;

	public float value
	{
		get { return m_Value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (m_Value == v)
				return;
			m_Value = v;
			EventDelegate.Execute(onChange);
		}
	}

	// NGUI redraws the bar here; there is nothing to draw.
	public void ForceUpdate()
	{
	}
}

public class UISlider : UIProgressBar
{
}

public class UIEventListener : MonoBehaviour
{
	public delegate void BoolDelegate(GameObject go, bool state);

	public BoolDelegate onPress;

	void OnPress(bool isPressed)
	{
		if (onPress != null)
			onPress(gameObject, isPressed);
	}

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
			listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

public class UIPlaySound : MonoBehaviour
{
	public float volume = 1f;
	public float pitch = 1f;

	// There is no audio.
	public void Play()
	{
	}
}
