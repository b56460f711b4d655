/*
 * Asks the player to rate the app and stores the choice in the save data's m_SuppressRateAppScreen
 * flag. Rating or declining sets the flag to 1, so CanShowWindow returns false, while rating later
 * sets it to 0. Each choice saves, removes the blur and slides the window out, and CloseTweenDone
 * then hides it through ScreenSystem.
 */
using UnityEngine;
using MEC;


public class RateAppWindow : MonoBehaviour
{
    public UIWidget m_MainContainer;
    public TweenPosition m_ClosingTween;

    public void Init()
	{
        // E.g. an active UI height of 1080 gives 1080 / 1.8 = 600.
        m_MainContainer.height = (int)((ScreenSystem.GetUIRoot().activeHeight) / 1.8f);
        Vector3 pos = m_MainContainer.transform.position;
        pos.y = 0.1f;
        m_MainContainer.transform.position = pos;
    }

    public static bool CanShowWindow()
    {
        // Any value other than 1 allows the window.
        if (SaveGame.saveGame.playerData_LowFrequency.m_SuppressRateAppScreen == 1)
        {
            return false;
        }

        return true;
    }

    public static void SetRateWindowSuppression(bool suppress)
    {
        SaveGame.saveGame.playerData_LowFrequency.m_SuppressRateAppScreen = (suppress ? 1 : 0);
    }

    public void OnDontRate()
    {
        SaveGame.saveGame.playerData_LowFrequency.m_SuppressRateAppScreen = 1;
        SaveGame.saveGame.playerData_LowFrequency.Save();

        ScreenSystem.BlurScreen(false);

        CloseWindow();
    }

    public void OnRate()
    {
        // Picks a store address by platform; on any other platform nothing opens, but the prompt
        // is still suppressed below.
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("market://details?id=com.WelvaVo.CraftingKingdom");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            Application.OpenURL("http://play.google.com/store/apps/details?id=com.WelvaVo.CraftingKingdom");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("itms-apps://itunes.apple.com/app/APP_STORE_ID");
        }

        SaveGame.saveGame.playerData_LowFrequency.m_SuppressRateAppScreen = 1;
        SaveGame.saveGame.playerData_LowFrequency.Save();

        ScreenSystem.BlurScreen(false);

        CloseWindow();
    }

    /// <summary>
    /// Clears the flag, so CanShowWindow allows the prompt again.
    /// </summary>
    public void OnRateLater()
    {
        SaveGame.saveGame.playerData_LowFrequency.m_SuppressRateAppScreen = 0;
        SaveGame.saveGame.playerData_LowFrequency.Save();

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
        ScreenSystem.ShowRateWindow(false);
    }
}
