/*
 * Shows a heading and text with an OK and an optional Cancel button. The choice is stored, the
 * window slides out, and then CloseTweenDone hides it and runs the matching callback.
 */
using UnityEngine;

public class ConfirmationWindow : MonoBehaviour
{
    // -----------------------------------------------------------------------
    // Variabes
    public UILabel m_HeadingLabel;
    public UILabel m_TextLabel;
    public UIButton m_OKButton_Right;
    public UIButton m_OKButton_Center;
    public UIButton m_CancelButton;

    public UIWidget m_MainContainer;

    public TweenPosition m_ClosingTween;

    private GenericCallbackFunc m_OnOKCallback;
    private GenericCallbackFunc m_OnCancelCallback;

    /// <summary>
    /// Decides which callback CloseTweenDone runs; OK and Cancel set it just before closing.
    /// </summary>
    private bool m_WasCanceled;

    public void Init(string heading, string text, bool showCancelButton, GenericCallbackFunc onOKCallback, GenericCallbackFunc onCancelCallback = null)
    {
        // Integer division: a root 1080 high gives 270.
        m_MainContainer.height = ScreenSystem.GetUIRoot().activeHeight / 4;

        m_HeadingLabel.text = heading;
        m_TextLabel.text    = text;

        // With cancel, OK sits on the right beside Cancel and the centered OK is hidden; without
        // it, only the centered OK remains.
        if (showCancelButton)
        {
            NGUITools.SetActive(m_OKButton_Center.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(m_OKButton_Right.gameObject, false);
            NGUITools.SetActive(m_CancelButton.gameObject, false);
        }

        m_OnOKCallback      = onOKCallback;
        m_OnCancelCallback  = onCancelCallback;
    }

    public void OnCancel()
    {
        m_WasCanceled = true;
        CloseWindow();
    }

    public void OnOK()
    {
        m_WasCanceled = false;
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
        // The window is hidden before the callback runs; a null callback is skipped.
        ScreenSystem.HideConfirmationWindow();

        if (m_WasCanceled)
        {
            if (m_OnCancelCallback != null)
                m_OnCancelCallback();
        }
        else
        {
            if (m_OnOKCallback != null)
                m_OnOKCallback();
        }
    }

    public delegate void GenericCallbackFunc();
}
