// Stand-in for the Google Universal Analytics tracker: keeps each sent hit as a string instead of sending it.
using System.Collections.Generic;

public class GoogleUniversalAnalytics
{
	public enum HitType
	{
		Event
	}

	// One entry per sent hit, its fields joined with '&'; the host prints them.
	public readonly List<string> hits = new List<string>();

	private readonly List<string> m_Fields = new List<string>();

	public void beginHit(HitType hitType)
	{
		m_Fields.Clear();
		m_Fields.Add("t=" + hitType);
	}

	public void addScreenName(string name) { m_Fields.Add("cd=" + name); }
	public void addEventCategory(string category) { m_Fields.Add("ec=" + category); }
	public void addEventAction(string action) { m_Fields.Add("ea=" + action); }
	public void addEventLabel(string label) { m_Fields.Add("el=" + label); }
	public void addEventValue(int value) { m_Fields.Add("ev=" + value); }

	public void sendHit()
	{
		hits.Add(string.Join("&", m_Fields));
		m_Fields.Clear();
	}

	// A negative value means "no value".
	public void sendEventHit(string category, string action, string label, int value)
	{
		beginHit(HitType.Event);
		addEventCategory(category);
		addEventAction(action);
		addEventLabel(label);
		if (value >= 0)
		{
			addEventValue(value);
		}
		sendHit();
	}
}
