using UnityEngine;

/// <summary>
/// Music and sound effect switches. Sound effects play through NGUI's UIPlaySound, which follows
/// NGUITools.soundVolume. The music is the scene's music source, which plays while it is enabled.
/// </summary>
public static class GameAudio
{
	public static bool m_MusicEnabled	= true;
	public static bool m_SFXEnabled		= true;

	// Set by the scene
	public static AudioSource m_Music;

	public static void EnableMusic(bool enable)
	{
		m_MusicEnabled = enable;
		if (enable)
			m_Music.Play();
		else
			m_Music.Stop();
	}

	public static void EnableSFX(bool enable)
	{
		m_SFXEnabled			= enable;
		NGUITools.soundVolume	= enable ? 1f : 0f;
	}
}
