// Stand-in for the UI Accessibility Plugin's UAP_AccessibilityManager and UAP_AudioQueue: off until enabled; spoken texts are collected, not voiced.
using System.Collections.Generic;
using System.Globalization;

public class UAP_AudioQueue
{
	public enum EInterrupt { None, Elements }
}

public static class UAP_AccessibilityManager
{
	static bool s_Enabled;

	// What the screen reader would have said, in order; the host prints and clears it.
	public static List<string> spoken = new List<string>();

	public static void EnableAccessibility(bool enable, bool readNotification = false)
	{
		s_Enabled = enable;
	}

	public static bool IsEnabled()
	{
		return s_Enabled;
	}

	public static void Say(string text, bool canBeInterrupted = true, bool allowVoiceOver = true, UAP_AudioQueue.EInterrupt interrupts = UAP_AudioQueue.EInterrupt.None)
	{
		if (s_Enabled)
			spoken.Add(text);
	}

	public static void StopSpeaking()
	{
	}

	public static void EnableMagicGestures(bool enable)
	{
	}

	public static string FormatNumberToCurrentLocale(ulong number)
	{
		return number.ToString("N0", CultureInfo.InvariantCulture);
	}

	public static bool IsTalkBackEnabled()
	{
		return false;
	}

	public static bool IsTalkBackEnabledAndTouchExploreActive()
	{
		return false;
	}
}
