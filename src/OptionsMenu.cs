/*
 * Loads, applies and stores the audio, language and notification settings in PlayerPrefs, and runs
 * the cloud save panel. Static LoadOptions pushes the stored values into Localization, GameAudio
 * and Gameplay. Init copies those live values back into the menu's toggles and chooses whether to
 * show the login blocker, a waiting indicator or the cloud options. Update then polls
 * PlayerOnlineServices each frame until a PlayFab connection appears or a timeout passes. A cloud
 * load or save first checks that the game is online, then links a game service account, then asks
 * for confirmation before sending the request, and every failure ends in OnCloudError.
 */
using System;
using UnityEngine;
using MEC;

public class OptionsMenu : MonoBehaviour
{
    public UIWidget m_MainContainer;
    public UIWidget m_LanguageButtonContainer;
    public TweenPosition m_ClosingTween;

    /// <summary>
    /// Filled by Init from the LanguageButton components under this object; OnResolutionChanged
    /// resizes each of them.
    /// </summary>
    public BetterList<LanguageButton> m_AllLanguageButtons = new BetterList<LanguageButton>();

    /// <summary>
    /// When true, the next Update clears it and runs OnResolutionChanged once; the toggle handlers
    /// act only while it is false.
    /// </summary>
    private bool m_Init = false;
    public UIToggle m_SFXEnabled;
    public UIToggle m_MusicEnabled;
    public UIToggle m_NotificationsEnabled;
    public UIToggle m_AccesibilityEnabled;

    public UIButton m_LoadCloudSave;
    public UILabel m_PlayFabID;
	public GameObject m_PlayLoginBlocker;
    public GameObject m_PlayLoginWaiter;

    /// <summary>
    /// Set while a login is pending, so that Update checks for the PlayFab connection each frame.
    /// </summary>
    private bool m_WaitingForLoginSuccess;
    /// <summary>
    /// Seconds left before Update stops waiting and shows the login blocker again. It counts
    /// unscaled time, so it keeps running while the game's time scale is zero.
    /// </summary>
    private float m_WaitTimer = 6.0f;
    /// <summary>
    /// False while the login or waiting state is shown; Update switches to the cloud options as
    /// soon as it sees a PlayFab connection while this is still false.
    /// </summary>
    private bool m_IsShowingCloudSaveOptions = false;


    /// <summary>
    /// Reads the stored options and applies them to the running systems; music, SFX and
    /// notifications default to on (1) when no value is stored.
    /// </summary>
    public static void LoadOptions()
    {
        string sLanguage = PlayerPrefs.GetString("Option_Language", "None");
        if (sLanguage == "None") //if we dont have a pref stored earlier, try to use device default as a fallback.
        {
            sLanguage = GetLanguageFromDevice();
        }
        Localization.language = sLanguage;

        GameAudio.EnableMusic(PlayerPrefs.GetInt("Option_MusicEnabled", 1) == 1);
        GameAudio.EnableSFX(PlayerPrefs.GetInt("Option_SFXEnabled", 1) == 1);

        Gameplay.m_NotificationsAllowed = AllowNotifications();
    }

    /// <summary>
    /// Writes the current live values, not the toggle states, then flushes PlayerPrefs to disk.
    /// </summary>
    public static void SaveOptions()
    {
        PlayerPrefs.SetString("Option_Language", Localization.language);
        PlayerPrefs.SetInt("Option_MusicEnabled", GameAudio.m_MusicEnabled ? 1 : 0);
        PlayerPrefs.SetInt("Option_SFXEnabled", GameAudio.m_SFXEnabled ? 1 : 0);

        PlayerPrefs.SetInt("Option_NotificationsEnabled", Gameplay.m_NotificationsAllowed ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Maps the device's system language to one of twelve language names; any other system
    /// language, such as Dutch, falls through to English. For example, a device set to Japanese
    /// returns "Japanese".
    /// </summary>
    public static string GetLanguageFromDevice()
    {
        string deviceLang = string.Empty;
        if (Application.systemLanguage == SystemLanguage.English)			    { deviceLang = "English"; }
        if (Application.systemLanguage == SystemLanguage.German)			    { deviceLang = "German"; }
        if (Application.systemLanguage == SystemLanguage.Portuguese)			{ deviceLang = "Portoguese"; }
        if (Application.systemLanguage == SystemLanguage.Spanish)				{ deviceLang = "Spanish"; }
        if (Application.systemLanguage == SystemLanguage.French)				{ deviceLang = "French"; }
        if (Application.systemLanguage == SystemLanguage.Japanese)				{ deviceLang = "Japanese"; }
        if (Application.systemLanguage == SystemLanguage.ChineseSimplified)		{ deviceLang = "Chinese"; }
        if (Application.systemLanguage == SystemLanguage.Korean)				{ deviceLang = "Korean"; }
        if (Application.systemLanguage == SystemLanguage.Russian)				{ deviceLang = "Russian"; }
        if (Application.systemLanguage == SystemLanguage.Vietnamese)			{ deviceLang = "Vietnamese"; }
        if (Application.systemLanguage == SystemLanguage.Indonesian)			{ deviceLang = "Indonesian"; }
        if (Application.systemLanguage == SystemLanguage.Italian)				{ deviceLang = "Italian"; }

        if (deviceLang == string.Empty)
        {
            deviceLang = "English"; //default to English if we couldnt find a valid language.
        }
        return deviceLang;
    }

    private void UpdateCloudSaveInfo()
    {
    }

    public void Init()
    {
        string sCurrentLanguage = Localization.language;
        LanguageButton[] allButtons = GetComponentsInChildren<LanguageButton>();
        foreach (LanguageButton button in allButtons)
        {
            m_AllLanguageButtons.Add(button);
        }

        foreach (LanguageButton button in m_AllLanguageButtons)
        {
            // The stored language is an enum name, because OnLanguageButton saves
            // language.ToString(), so this ticks the button whose enum name matches; if none
            // matches, no button is ticked.
            if (button.m_Language.ToString() == sCurrentLanguage)
            {
                button.GetComponentInChildren<UIToggle>().value = true;
            }
        }

        // Sizes the panel from the UI root's height, e.g. an active height of 1080 gives 1080 /
        // 1.35 = 800.
        m_MainContainer.height = (int)((ScreenSystem.GetUIRoot().activeHeight) / 1.35f);

        m_MusicEnabled.value = GameAudio.m_MusicEnabled;
        m_SFXEnabled.value = GameAudio.m_SFXEnabled;
        m_NotificationsEnabled.value = Gameplay.m_NotificationsAllowed;
        m_AccesibilityEnabled.value = UAP_AccessibilityManager.IsEnabled();


        // Enables the load button only when a cloud save exists, and shows the PlayFab ID if one
        // is known.
        UpdateCloudSaveInfo();
        UpdateCloudSaveData();

        ScreenSystem.BlurScreen(true);
        ScreenSystem.ShowLoadingScreen(false);

        // The waiting indicator is shown by default; the branches below hide it when the outcome
        // is known at once.
        NGUITools.SetActive(m_PlayLoginWaiter, true);
        m_WaitingForLoginSuccess = false;

        // Three states: linked and connected shows the cloud options, linked but not yet connected
        // waits up to 6 seconds in Update, and not linked shows the login blocker.
        if (PlayerOnlineServices.IsGameServiceLinked() == true)
        {
			NGUITools.SetActive(m_PlayLoginBlocker, false);
            if (PlayerOnlineServices.IsConnectedToPlayfab() == true)
            {
                NGUITools.SetActive(m_PlayLoginWaiter, false);
                m_IsShowingCloudSaveOptions = true;
            }
            else
            {
                m_IsShowingCloudSaveOptions = false;
                m_WaitingForLoginSuccess = true;
                m_WaitTimer = 6.0f;
            }
        }
        else
        {
			m_IsShowingCloudSaveOptions = false;
			
            NGUITools.SetActive(m_PlayLoginWaiter, false);
            NGUITools.SetActive(m_PlayLoginBlocker, true);
        }
    }

    private void LoadGameFromCloudAfterConfirmation()
    {
        PlayerOnlineServices.LoadFromCloud(OnCloudLoadSuccess, OnCloudError);
    }
    private void SaveGameToCloudAfterConfirmation()
    {
        Debug.Log("Adding a '2' in front");
        // The leading "2" marks the export format; OnCloudLoadSuccess treats a leading "1" as
        // legacy and strips the first character of anything else before the import.
        PlayerOnlineServices.SaveToCloud("2" + SaveGame.saveGame.SaveToExportString(), OnCloudSaveSuccess, OnCloudError);
    }

    /// <summary>
    /// Ends the save flow begun by SaveCloudSave by hiding its loading screen and confirming the
    /// upload.
    /// </summary>
    private void OnCloudSaveSuccess(string msg)
    {
		Debug.Log("Successfully uploaded cloud save to server");
		ScreenSystem.ShowLoadingScreen (false);
		ScreenSystem.ShowConfirmationWindow(Localization.Get("Cloud_Header"), Localization.Get("Cloud_CloudSavedConfirmation"), false, null, null);
    }

    /// <summary>
    /// Also called from Update when a connection appears, so the load button and the ID refresh
    /// once login completes.
    /// </summary>
    public void UpdateCloudSaveData()
    {
        m_LoadCloudSave.isEnabled = PlayerOnlineServices.HasCloudSave();

        if (PlayerOnlineServices.PLAYFABID.Length > 0)
        {
            // Removes NGUI's UILocalize so it no longer sets this label from a localization key,
            // which keeps the ID text in place.
            DestroyImmediate(m_PlayFabID.GetComponent<UILocalize>());
            m_PlayFabID.text = ("ID: " + PlayerOnlineServices.PLAYFABID);
        }
    }

    /// <summary>
    /// Starts a login and waits up to 10 seconds, longer than the 6 seconds that Init allows.
    /// </summary>
    public void OnLoginButton()
    {
        m_WaitingForLoginSuccess = true;
        m_WaitTimer = 10.0f;
        m_IsShowingCloudSaveOptions = false;

        NGUITools.SetActive(m_PlayLoginBlocker, false);
        NGUITools.SetActive(m_PlayLoginWaiter, true);

        PlayerOnlineServices.Login();
    }

    public void Update()
    {
        if (m_Init == true)
        {
            m_Init = false;
            OnResolutionChanged();
        }

        if (m_WaitingForLoginSuccess == true)
        {
            if (PlayerOnlineServices.IsConnectedToPlayfab() == true)
            {
                UpdateCloudSaveData();
                m_WaitingForLoginSuccess = false;
                NGUITools.SetActive(m_PlayLoginBlocker, false);
                NGUITools.SetActive(m_PlayLoginWaiter, false);
                m_IsShowingCloudSaveOptions = true;
            }
            else
            {
                // Counts down only while above zero, so the timeout branch runs on one frame only;
                // the connection check above keeps running after it.
                if (m_WaitTimer > 0.0f)
                {
                    m_WaitTimer -= Time.unscaledDeltaTime;
                    
                    if (m_WaitTimer <= 0.0f)
                    {
                        // If the game is offline at the timeout, the waiting indicator stays and
                        // the login blocker is not shown.
                        if (Gameplay.Instance.AreWeOnline() == true)
                        {
                            NGUITools.SetActive(m_PlayLoginBlocker, true);
                            NGUITools.SetActive(m_PlayLoginWaiter, false);
                        }
                    }
                }
            }
        }

        // Catches a connection made outside a tracked wait, e.g. after the timeout above or when
        // no wait was started.
        if (m_IsShowingCloudSaveOptions == false && PlayerOnlineServices.IsConnectedToPlayfab() == true)
        {
            UpdateCloudSaveData();
            m_WaitingForLoginSuccess = false;
            m_IsShowingCloudSaveOptions = true;
            NGUITools.SetActive(m_PlayLoginBlocker, false);
            NGUITools.SetActive(m_PlayLoginWaiter, false);
        }
    }

    /// <summary>
    /// Applies the chosen language at once, notifies this object and its children through
    /// OnLanguageChanged, and saves the choice straight away.
    /// </summary>
    public void OnLanguageButton(LanguageButton.ELanguage language)
    {
        Localization.language = language.ToString();
        BroadcastMessage("OnLanguageChanged", SendMessageOptions.DontRequireReceiver);
        PlayerPrefs.SetString("Option_Language", Localization.language);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Handler for the music toggle; it reads the new value from UIToggle.current, then stores and
    /// applies it.
    /// </summary>
    public void ToggleMusic()
    {
        if (!m_Init)
        {
            PlayerPrefs.SetInt("Option_MusicEnabled", UIToggle.current.value ? 1 : 0);
            GameAudio.EnableMusic(UIToggle.current.value);
        }
    }

    public void ToggleSFX()
    {
        if (!m_Init)
        {
            PlayerPrefs.SetInt("Option_SFXEnabled", UIToggle.current.value ? 1 : 0);
            GameAudio.EnableSFX(UIToggle.current.value);
        }
    }

    public void ToggleNotifications()
    {
        // Acts only when the toggle differs from the current setting, which also keeps the reset
        // below from running this body again.
        if (!m_Init && UIToggle.current.value != Gameplay.m_NotificationsAllowed)
        {
            // Gameplay may keep a different value than the one asked for; the stored pref and the
            // toggle both follow whatever Gameplay ends up with.
            Gameplay.Instance.SetNotificationsAllowed(UIToggle.current.value);

            PlayerPrefs.SetInt("Option_NotificationsEnabled", Gameplay.m_NotificationsAllowed ? 1 : 0);

            if (UIToggle.current.value != Gameplay.m_NotificationsAllowed)
            {
                UIToggle.current.value = Gameplay.m_NotificationsAllowed;
            }

            PlayerPrefs.Save();
        }
    }

    public static bool AllowNotifications()
    {
        return PlayerPrefs.GetInt("Option_NotificationsEnabled", 1) == 1;
    }

    public void ToggleAccessibility()
    {
        // Turning accessibility on asks for confirmation first; turning it off disables it at
        // once.
        if (!m_Init)
        {
            if (UIToggle.current.value)
            {
                if (!UAP_AccessibilityManager.IsEnabled())
                {
                    ScreenSystem.ShowConfirmationWindow(Localization.Get("Accessibility"), Localization.Get("Accessibility_Confirmation"), true, OnAccessibilityConfirmed, OnAccessibilityCanceled);
                }
            }
            else
            {
                if (UAP_AccessibilityManager.IsEnabled())
                {
                    UAP_AccessibilityManager.EnableAccessibility(false, false);
                }
            }
        }
    }

    public void OnAccessibilityConfirmed()
    {
        UAP_AccessibilityManager.EnableAccessibility(true, false);
    }

    public void OnAccessibilityCanceled()
    {
        // Unticks the toggle, because accessibility stays off after the cancel.
        m_AccesibilityEnabled.value = false;
    }

    /// <summary>
    /// Resizes from the screen height in pixels, e.g. 1920 / 1.5 = 1280, then sets each language
    /// button to the container height / 2.25, e.g. 900 / 2.25 = 400.
    /// </summary>
    public void OnResolutionChanged()
    {
        m_MainContainer.height = (int)((Screen.height) / 1.5f);

        foreach (LanguageButton button in m_AllLanguageButtons)
        {
            button.GetComponent<UIWidget>().height = (int)((m_LanguageButtonContainer.height) / 2.25f);
        }

        print("Resolution Change!");
    }

    public void OnClose()
    {
        if (m_ClosingTween != null)
        {
            // Targets twice the screen height below, which moves the panel out of view;
            // ResetToBeginning before PlayForward restarts the tween from its start even after an
            // earlier close.
            m_ClosingTween.to.y = -(Screen.height * 2);
            m_ClosingTween.enabled = true;
            m_ClosingTween.ResetToBeginning();
            m_ClosingTween.PlayForward();
        }

        ScreenSystem.BlurScreen(false);
    }

    /// <summary>
    /// Hides the options menu through ScreenSystem; OnClose only plays the slide and removes the
    /// blur.
    /// </summary>
    public void CloseTweenDone()
    {
        ScreenSystem.ShowOptionsMenu(false);
    }

    /// <summary>
    /// Receiver for the OnLanguageChanged broadcast on this object; it does no work of its own.
    /// </summary>
    public void OnLanguageChanged()
    {

    }

    public void OnLoadGameFromCloud()
    {
        Debug.Log("[Cloud Save] OnLoadGameFromCloud");
        // Checks in order that the game is online, that a game service account is linked and that
        // a cloud save exists, and only then asks for confirmation.
        if (Gameplay.Instance.AreWeOnline() == false)
        {
            ScreenSystem.ShowConfirmationWindow(Localization.Get("Cloud_Error"), Localization.Get("Cloud_CoudNotConnect"), false, null, null);
        }
        else
        {
            // When linking succeeds, this method is the success callback, so it runs again from
            // the top.
            if (PlayerOnlineServices.IsGameServiceLinked() == false)
            {
                //Not logged in, retry connecting to the service
                PlayerOnlineServices.ConnectToNewGameServiceAccount(OnLoadGameFromCloud, OnCloudError);
            }
            else
            {
                if (PlayerOnlineServices.HasCloudSave() == false)
                {
                    ScreenSystem.ShowConfirmationWindow(Localization.Get("Cloud_Error"), Localization.Get("Cloud_NoCloudSaveFound"), false, null, null);
                }
                else
                {
                    LoadGameFromCloudWithConfirmation();
                }
            }
        }
    }

    /// <summary>
    /// Confirming runs LoadCloudSave; cancelling does nothing.
    /// </summary>
    private void LoadGameFromCloudWithConfirmation()
    {
        Debug.Log("[Cloud Save] Verifying that the user really wants to load from cloud");
        ScreenSystem.ShowConfirmationWindow(Localization.Get("Cloud_Header"), Localization.Get("Cloud_LoadFromCloudText"), true, LoadCloudSave, null);
    }

    /// <summary>
    /// Closes the menu straight after sending the request; the loading screen stays up until
    /// OnCloudLoadSuccess or OnCloudError hides it.
    /// </summary>
    public void LoadCloudSave()
    {
        ScreenSystem.ShowLoadingScreen(true);

        Debug.Log("[Cloud Save] Actually Loading Cloud Save");
        PlayerOnlineServices.LoadFromCloud(OnCloudLoadSuccess, OnCloudError);
        OnClose();
    }

    private void OnCloudLoadSuccess(string saveString)
    {
        ScreenSystem.ShowLoadingScreen(false);

        // Null or empty data only hides the loading screen and returns, with no message.
        if (saveString == null || saveString.Length == 0)
        {
            return;
        }
        Debug.Log("Received data");

        // For example, "2xyz" does not start with "1", so "xyz" goes to the import, while "1xyz"
        // goes whole to the legacy loader.
        if ((saveString[0].ToString()).CompareTo("1") == 0)
        {
            Debug.Log("[Cloud Save] Found old save format cloud save. Attempting conversion.");
            Gameplay.Instance.LoadGameFromCloud_Legacy(saveString);
        }
        else
        {
            Debug.Log("[Cloud Save] Found new save format cloud save.");
            if (this.OnCloudLoadSuccess_New(saveString.Substring(1, (saveString.Length - 1))) == false)
            {
                // A damaged save is refused and the running game goes on.
                OnCloudError(Localization.Get("Cloud_SaveDamaged"));
                return;
            }
        }

        // Pressing OK reloads scene 0 through TriggerLoadFromString.
        ScreenSystem.ShowConfirmationWindow(Localization.Get("Cloud_Header"), Localization.Get("Cloud_CloudLoadedConfirmation"), false, TriggerLoadFromString, null);
    }

    private bool OnCloudLoadSuccess_New(string saveGameString)
    {
        bool couldLoad = SaveGame.saveGame.LoadFromImportString(saveGameString);
        if (couldLoad)
        {
            // Stops the autosave writing the running game over the import, as the legacy load does
            Gameplay.Instance.SetNotActivelyPlaying();
        }
        return couldLoad;
    }

    private static void TriggerLoadFromString()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Unlike the load path, this also needs a live PlayFab connection before it asks for
    /// confirmation.
    /// </summary>
    public void OnSaveGameFromCloud()
    {
        if (Gameplay.Instance.AreWeOnline() == false)
        {
            ScreenSystem.ShowConfirmationWindow(Localization.Get("Cloud_Header"), Localization.Get("Cloud_Error") + "\n" + Localization.Get("Cloud_CoudNotConnect"), false, null, null);
        }
        else
        {
            if (PlayerOnlineServices.IsGameServiceLinked() == false)
            {
                // Once linked, this method runs again from the top, as the cloud load does.
                ScreenSystem.ShowConfirmationWindow(Localization.Get("Cloud_Header"), "Not logged in.", false, null, null);
                PlayerOnlineServices.ConnectToNewGameServiceAccount(OnSaveGameFromCloud, OnCloudError);
            }
            else
            {
                if (PlayerOnlineServices.IsConnectedToPlayfab() == false)
                {
                    ScreenSystem.ShowConfirmationWindow(Localization.Get("Cloud_Header"), Localization.Get("Cloud_Error") + "\n" + Localization.Get("Cloud_CoudNotConnect"), false, null, null);
                }
                else
                {
                    SaveGameToCloudWithConfirmation();
                }
            }
        }
    }

    /// <summary>
    /// Confirming runs SaveCloudSave; cancelling does nothing.
    /// </summary>
    private void SaveGameToCloudWithConfirmation()
    {
        ScreenSystem.ShowConfirmationWindow(Localization.Get("Cloud_Header"), Localization.Get("Cloud_SaveToCloudText"), true, SaveCloudSave, null);
    }

    /// <summary>
    /// The menu closes at once, while the loading screen stays until OnCloudSaveSuccess or
    /// OnCloudError hides it.
    /// </summary>
    public void SaveCloudSave()
    {
        ScreenSystem.ShowLoadingScreen(true);
        SaveGameToCloudAfterConfirmation();
        OnClose();
    }

    /// <summary>
    /// Shared failure handler for every cloud call here; it hides the loading screen and shows msg
    /// on a new line under the localized error text.
    /// </summary>
    private static void OnCloudError(string msg)
    {
        ScreenSystem.ShowLoadingScreen(false);
        ScreenSystem.ShowConfirmationWindow(Localization.Get("Cloud_Header"), Localization.Get("Cloud_Error") + "\n" + msg, false, null, null);
    }
}
