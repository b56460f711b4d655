using UnityEngine;

/// <summary>
/// Base of every full screen that ScreenSystem shows; the bottom bar's back button calls OnBack.
/// </summary>
public class GameScreen : MonoBehaviour
{
	public ScreenSystem.ScreenId	m_ScreenId;

	public virtual void Start()
	{
	}

	public virtual void Open()
	{
	}

	public virtual void OnBack()
	{
	}
}
