/// <summary>
/// Music and sound effect switches. Sound effects play through NGUI's UIPlaySound, which follows
/// NGUITools.soundVolume. The music is whatever reads m_MusicEnabled.
/// </summary>
public static class GameAudio
{
	public static bool m_MusicEnabled	= true;
	public static bool m_SFXEnabled		= true;

	public static void EnableMusic(bool enable)
	{
		m_MusicEnabled = enable;
	}

	public static void EnableSFX(bool enable)
	{
		m_SFXEnabled			= enable;
		NGUITools.soundVolume	= enable ? 1f : 0f;
	}
}
