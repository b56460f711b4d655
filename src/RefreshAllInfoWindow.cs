/*
 * Information popup that sizes and places itself in Init. On cancel it removes the blur and slides
 * off screen, and CloseTweenDone then hides it through ScreenSystem.
 */
using UnityEngine;
using MEC;


public class RefreshAllInfoWindow : MonoBehaviour
{
    public UIWidget m_MainContainer;
    public TweenPosition m_ClosingTween;

    public void Init()
	{
        // E.g. an active UI height of 1050 gives 1050 / 3.5 = 300.
        m_MainContainer.height = (int)((ScreenSystem.GetUIRoot().activeHeight) / 3.5f);
        Vector3 pos = m_MainContainer.transform.position;
        pos.y = 0.25f;
        m_MainContainer.transform.position = pos;
    }

    public void OnCancel()
    {
        ScreenSystem.BlurScreen(false);
        CloseWindow();
    }

    public void CloseWindow()
    {
        m_ClosingTween.to.y = -(Screen.height * 2.0f);
        m_ClosingTween.enabled = true;
        m_ClosingTween.ResetToBeginning();
        m_ClosingTween.PlayForward();
    }

    public void CloseTweenDone()
    {
        ScreenSystem.ShowRefreshAllInfoWindow(false);
    }
}
