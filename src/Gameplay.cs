/*
 * Runs the central loop of an idle production game as a scene-wide singleton. It owns money,
 * storage capacity, per-product stock and sale counts, owned recipes and the instantiated Location
 * objects, and advances production each frame through UpdateProduction. ContinueGame loads the
 * save through LoadGame, which converts an older key-value save when only that exists, then marks
 * the game active and starts a coroutine that replays offline time in fixed production ticks,
 * capped at 24 hours. SaveGame_Full copies all in-memory state into the SaveGame object and stamps
 * the save time that the next catch-up reads; it runs on a 15-second autosave timer and whenever
 * the app pauses, loses focus or quits. Helpers format money and time strings, price storage
 * extensions, schedule local notifications and send analytics events.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.SimpleAndroidNotifications;
using UnityEngine.SceneManagement;
using MEC;
using System.Collections.Generic;

public class Gameplay : MonoBehaviour {

	//-------------------------------------------------
	// Debug

	public Text DebugLabel;
	public Text DebugLabel_Full;
	/// <summary>
	/// When true, LoadGameFromCloud_Legacy logs every parsed section of the cloud string together
	/// with the value it produced.
	/// </summary>
	public static bool		m_Debug_CloudSave = false;

	//-------------------------------------------------
	// Advertisements

	[NonSerialized]
	public int				m_StoragePerExtension = 100;

	public AdMobAds			m_AdMobAds;

	[Header("Other")]
	private static InternetReachabilityVerifier m_InternetReachability = null;

	//-------------------------------------------------
	// Other

	public DailyPunchCard	m_DailyPunchCard;
	public Homestead 		m_Homestead;
	public Animator			m_PrincessAnimator;
	public Animator			m_PrincessScaleAnimator;
	public static string	m_NextBoostID = "TEMPORARY_BOOST_ID";

	/// <summary>
	/// True while a treasure chest is spawned in the world; Update flips it each time m_ChestTimer
	/// runs out, so spawn and removal alternate.
	/// </summary>
	private bool			m_HasTreasureChest;

	private bool			m_Paused;
	/// <summary>
	/// Handle of the running _Catchup_Production coroutine; OnDestroy kills it, and
	/// OnApplicationFocus checks IsRunning so a second catch-up is not started while one is active.
	/// </summary>
	private CoroutineHandle CatchupHandle;
	/// <summary>
	/// Set for the whole catch-up coroutine; while true, Update does nothing and SaveGame_Full
	/// returns at once, so a partly replayed state is never written.
	/// </summary>
	private bool			m_IsCatchingUp;

	//-------------------------------------------------
	// Screens

	[Header("Screens")]
	public BoostManagement	m_BoostsAndUpgrades;
	public OptionsMenu		m_OptionsMenu;
	public bool				m_OptionsMenuOpen;

	//-------------------------------------------------
	// Game state

	public static Gameplay	Instance = null;

	public static bool		m_NotificationsAllowed = true;
	private 	bool		m_IsNewInstall;
	/// <summary>
	/// Number of completed resets, restored from the save; ResetProgress writes the incremented
	/// value, and ContinueGame needs it at two or more before it offers the rate-app window.
	/// </summary>
	private 	int			m_GameResetCounter;
	private 	int			m_QuickBoostsUsed;
	private 	int			m_TreasureChestOpenedCount;
	/// <summary>
	/// Seconds accumulated by Update while actively playing; m_PlayTimeSinceLastReset runs
	/// alongside it and is zeroed by ResetProgress.
	/// </summary>
	private 	double		m_TotalPlayTime;
	private 	double		m_PlayTimeSinceLastReset;
	/// <summary>
	/// Whole-second copy of m_TotalPlayTime, refreshed on each unpaused frame in Update even when
	/// no game is active.
	/// </summary>
	public 		int			m_PublicTotalPlayTimeInSecs;
	private 	int			m_ActiveDaysSinceInstall;
	/// <summary>
	/// Set by ContinueGame after LoadGame and cleared by reset, cloud load and
	/// SetNotActivelyPlaying; it gates production, chest timing, autosave and save-on-pause.
	/// </summary>
	private 	bool		m_IsActivelyPlaying;

	//-------------------------------------------------
	// Money and storage

	private 	ulong		m_Money = 1000;
	/// <summary>
	/// Money used by Awake, and the fallback when the legacy money string is missing or cannot be
	/// parsed.
	/// </summary>
	private 	uint		m_StartingMoney = 1000; // or 10 million if you want to test stuff
	/// <summary>
	/// Base storage capacity before the homestead modifier; GetStorage scales it, and
	/// GetStoragePrice derives the extension count from it.
	/// </summary>
	private 	int			m_Storage;
	/// <summary>
	/// Sum of all entries of m_ProductsInStorage; LoadGame rebuilds it, and AddProduct adjusts it
	/// by the same clamped amount that changes the per-product count.
	/// </summary>
	private 	int			m_StorageUsed;
	private 	int			m_BuildingsAutomated;

	/// <summary>
	/// True only while the catch-up loop replays ticks; during that time AddProduct skips flagging
	/// a product count refresh and UpdateLocationStats skips touching the screen.
	/// </summary>
	private 	bool		m_NoScreenUpdate;
	/// <summary>
	/// Set by AddProduct when screen updates are allowed; the Update block that checks it performs
	/// no work.
	/// </summary>
	private 	bool		m_UpdateProductCount;

	//-------------------------------------------------
	// Misc data

	private 	List<Location> m_AllLocations			= new List<Location>();
	/// <summary>
	/// Gates the extra analytics fields sent by UpdateAnalytics and OnAdFreeBoostsPurchased; both
	/// checks require a value of at least 2.
	/// </summary>
	private		int			m_AnalyticsVersion			= 2;
	private		int			m_AnalyticsLatest			= 2;

	//-------------------------------------------------
	// Product amounts, counts

	private 	List<int>	m_ProductsSold			= new List<int>();
	/// <summary>
	/// Stock per product, indexed by the integer value of Database.Products; LoadGame sizes this
	/// list and m_ProductsSold to Database.sProductCount before filling them.
	/// </summary>
	private 	List<int>	m_ProductsInStorage		= new List<int>();
	/// <summary>
	/// Recipes bought beyond the base products; HasRecipe treats base products as owned without
	/// listing them here.
	/// </summary>
	private 	List<Database.Products> m_OwnedRecipes = new List<Database.Products>();

	//-------------------------------------------------
	// Timer stuff
	float m_PunchCardCheckTimer = -1f;
	/// <summary>
	/// Seconds until the first autosave; Update resets it to 15 after each save.
	/// </summary>
	float m_AutoSaveTimer = 10f;

	float m_ChestTimerMin = 5f; // min time between chest appearances in minutes
	float m_ChestTimerMax = 7f; // max time between chest appearances in minutes
	float m_ChestTimerDuration = 1f; // time a chest stays in minutes
	/// <summary>
	/// Chest state timer in seconds. A positive value counts down, and any negative value makes
	/// Update draw a new random delay of 5 to 7 minutes (300 to 420 seconds). The timer is also
	/// saved and restored with the game.
	/// </summary>
	public float m_ChestTimer = -1f;

	private 	bool m_IsInMainMenu = true;

	/// <summary>
	/// Cleared by ResetProgress so that pause, focus loss or quit do not overwrite the freshly
	/// reset save before the scene reloads; LoadGame sets it again.
	/// </summary>
	private 	bool m_SaveOnQuit = true;
	/// <summary>
	/// Static, so the autosave switch is shared by every Gameplay instance.
	/// </summary>
	private static bool m_AutoSave = true;

	/// <summary>
	/// Result of the most recent FormatTimeString call, returned unchanged when the next call
	/// rounds to the same whole second.
	/// </summary>
	static string lastString = string.Empty;

	/// <summary>
	/// Whole-second value that produced lastString; it starts at -1 so the first call always
	/// formats.
	/// </summary>
	static int lastTimeInSecs = -1;

	//-------------------------------------------------
	// Color definition

	public Color m_RedColor = new Color(0.815f, 0f, 0f);

	//-------------------------------------------------
	// Number to string cache

	static List<string> numbersAsString = new List<string>();
	
	/// <summary>
	/// Starts negative so Update refreshes quest progress on the first active frame, and every 2
	/// seconds after that.
	/// </summary>
	private float m_QuestUpdateTimer = -1f;
	/// <summary>
	/// Refresh debounce. A positive value means a refresh is pending and counts down in Update; -1
	/// means idle, and RefreshMoneyAndStorage arms the timer for 0.5 seconds only from that idle
	/// state.
	/// </summary>
	private float m_RefreshMoneyAndStorageTimer = 0.2f;

	//-------------------------------------------------

	void Awake() {
		// The static Instance is overwritten by the latest Gameplay to wake, and money is reset to
		// the starting amount before any save is loaded.
		Instance = this;
		m_Money = m_StartingMoney;

		InitializeNotifications();
	}

	/// <summary>
	/// Runs each time the component is enabled: it makes sure a shared reachability checker exists,
	/// subscribes to it, clears pending notifications, creates the database object, loads options
	/// and destroys any existing locations.
	/// </summary>
	void OnEnable() {
		// The reachability checker is static and created only once; later enables reuse it and
		// just add another subscription, which OnDestroy removes.
		if(m_InternetReachability == null) {
			GameObject ir = Instantiate(Resources.Load("Game/InternetReachability")) as GameObject;
			m_InternetReachability = ir.GetComponent<InternetReachabilityVerifier>();
		}

		m_InternetReachability.statusChangedDelegate += this.OnlineChange;

		// Local notifications are rescheduled in OnApplicationPause when the app goes to the
		// background, so none remain pending while it runs.
		CancelAllNotifications();

		// Create the database
		Instantiate(Resources.Load("Game/Database"));

		OptionsMenu.LoadOptions();

		// Starts with no Location objects; LoadGame creates them from the save.
		ResetLocations();

		m_IsActivelyPlaying = false;
	}

	public void SetNotActivelyPlaying() {
		m_IsActivelyPlaying = false;
	}

	public void OnlineChange(InternetReachabilityVerifier.Status newStatus) {
		// Do something here if we want to do anything for online status change
		// this doesn't detect online status when going from uninitialized to offline
	}

	/// <summary>
	/// Undoes the OnEnable subscription and, if a catch-up is still running, stops it and hides the
	/// catch-up screen so the screen is not left open.
	/// </summary>
	void OnDestroy() {

		if(m_InternetReachability != null) {
			m_InternetReachability.statusChangedDelegate -= this.OnlineChange;
		}

		if(CatchupHandle.IsRunning) {
			Timing.KillCoroutines (CatchupHandle);
			ScreenSystem.ShowTimeCatchupScreen(false);
		}
	}

	/// <summary>
	/// Only writes diagnostics into the optional debug labels: the installer name and genuine-check
	/// results, then the full path of every .mkv, .avi, .mp4 and .mov file found anywhere under the
	/// data path.
	/// </summary>
	void Start () {

		{
			if(DebugLabel != null) {
				DebugLabel.text += (Application.installerName + "  is legit: " + Application.genuine.ToString() + " check available: " + Application.genuineCheckAvailable.ToString());
			}

			if(DebugLabel_Full != null) {
				DebugLabel_Full.text += Application.dataPath + "\n";
				System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(Application.dataPath);
				foreach(string pattern in "*.mkv|*.avi|*.mp4|*.mov".Split('|')) {
					System.IO.FileInfo[] files = di.GetFiles(pattern, System.IO.SearchOption.AllDirectories);
					foreach(System.IO.FileInfo file in files){
						DebugLabel_Full.text += file.FullName + "\n";
					}
				}
			}
		}
	}

	/// <summary>
	/// Recursively appends every file name, prefixed by its directory name, and every subdirectory
	/// name beneath dir to DebugLabel_Full, which must be assigned.
	/// </summary>
	void WriteFiles(System.IO.DirectoryInfo dir) {
		System.IO.FileInfo[] files = dir.GetFiles ("*.*");

		foreach (System.IO.FileInfo file in files) {
			DebugLabel_Full.text += "(" + dir.Name + ")" + file.Name + "\n";
		}

		System.IO.DirectoryInfo[] dirs = dir.GetDirectories ();

		foreach (System.IO.DirectoryInfo sub in dirs) {
			DebugLabel_Full.text += sub.Name + "\n";

			WriteFiles (sub);
		}
	}
	
	
	/// <summary>
	/// DestroyImmediate removes the objects in the same frame, so locations created right
	/// afterwards in LoadGame never share the scene with stale ones of the same type.
	/// </summary>
	void ResetLocations() {
		foreach(Location location in m_AllLocations) {
			DestroyImmediate(location.gameObject);
		}
		m_AllLocations.Clear();
	}


	// Update is called once per frame
	void Update () {

		// While paused or replaying offline time nothing advances, not even play time.
		if(m_Paused || m_IsCatchingUp) {
			return;
		}

		// Mirrored before the active check so the public value stays current while in the main
		// menu.
		m_PublicTotalPlayTimeInSecs = (int) m_TotalPlayTime;

		if(!m_IsActivelyPlaying) {
			return;
		}

		// Chest cycle: while no chest is present the timer measures the wait until one spawns, and
		// while a chest is present it measures how long the chest stays.
		if(m_ChestTimer > 0) {
			m_ChestTimer -= Time.deltaTime;

			if(m_ChestTimer < 0) {
				// Timer ran out with no chest: spawn one and keep it for m_ChestTimerDuration
				// minutes, which is 60 seconds, or 150 seconds with accessibility enabled.
				if(!m_HasTreasureChest) {
					m_HasTreasureChest = true;
					GameWorld.Instance.SpawnTreasureChest();
					m_ChestTimer = m_ChestTimerDuration * 60f;

					// Blind people need more time to read etc..
					if(UAP_AccessibilityManager.IsEnabled()) {
						m_ChestTimer *= 2.5f;
					}
				}
				else {
					// Timer ran out with a chest showing: remove it and leave the timer negative
					// so the block below picks the next wait.
					m_HasTreasureChest = false;
					GameWorld.Instance.RemoveTreasureChest();
				}
			}
		}

		// Handles both the initial -1 and the negative value left after a chest is removed; for
		// example, Range(5, 7) returning 6.2 gives a 372-second wait.
		if(m_ChestTimer < 0) {
			m_ChestTimer = UnityEngine.Random.Range(m_ChestTimerMin, m_ChestTimerMax) * 60f;
		}

		m_TotalPlayTime += Time.deltaTime;
		m_PlayTimeSinceLastReset += Time.deltaTime;

		// One production step using the real frame time; the catch-up coroutine calls the same
		// method with fixed tick lengths.
		UpdateProduction(Time.deltaTime);

		// Debounced refresh: several RefreshMoneyAndStorage calls within the armed 0.5 seconds
		// collapse into one RefreshMoneyAndStorage_Internal call.
		if(m_RefreshMoneyAndStorageTimer > 0f) {
			m_RefreshMoneyAndStorageTimer -= Time.deltaTime;
			if(m_RefreshMoneyAndStorageTimer <= 0f) {
				RefreshMoneyAndStorage_Internal();
			}
		}

		if(m_UpdateProductCount) {
			// Do not update every frame, looks derpy	
		}

		// Quest progress is polled every 2 seconds rather than every frame; CompletedBoostAd also
		// resets this timer.
		m_QuestUpdateTimer -= Time.deltaTime;
		if(m_QuestUpdateTimer < 0f) {
			Database.Instance.UpdateQuestProgess();
			m_QuestUpdateTimer = 2f;
		}

		// The first save comes after 10 seconds of active play, then one every 15 seconds;
		// SaveGame_Full itself returns early while catching up.
		if(m_AutoSave) {
			m_AutoSaveTimer -= Time.deltaTime;
			if(m_AutoSaveTimer < 0f) {
				SaveGame_Full();
				m_AutoSaveTimer = 15f;
			}
		}
	}

	public bool IsActivelyPlaying() {
		return m_IsActivelyPlaying;
	}

	/// <summary>
	/// Entry point from the main menu and from regaining focus. With isSaving false and no active
	/// game it loads the save first. In every case it starts the offline catch-up and marks the
	/// save as having an active game; the catch-up saves when done only if isSaving is false.
	/// </summary>
	public void ContinueGame(bool isSaving = false) {
		m_IsInMainMenu = false;

		// Loading happens only on the first continue; later calls, such as after regaining focus,
		// keep the in-memory state and only replay the elapsed time.
		if(!m_IsActivelyPlaying && !isSaving) {
			LoadGame();
			m_IsActivelyPlaying = true;

			RefreshMoneyAndStorage();

			// Example: after two resets, when the window can be shown and has not been suppressed,
			// the suppression flag is stored before the window opens, so this path shows it at
			// most once.
			if(m_GameResetCounter >= 2 && RateAppWindow.CanShowWindow() && 
					SaveGame.saveGame.playerData_LowFrequency.m_SuppressRateAppScreen == 0) {
				// Automatically stop spawning RateApp windows
				SaveGame.saveGame.playerData_LowFrequency.m_SuppressRateAppScreen = 1;
				SaveGame.saveGame.playerData_LowFrequency.Save();

				// Make sure this doesn't majorly interfere with the time catchup screen
				// because UniversalTTS defers speech until next frame (or 0.75 seconds if busy)
        		if(UAP_AccessibilityManager.IsEnabled()) {
        			// Invoke looks the method up by name, so ShowRateWindow must keep this exact
        			// name.
        			Invoke("ShowRateWindow", 1.5f);
        		}
        		else {
        			ShowRateWindow();
        		}
			}
		}

		// Runs on the MEC Timing scheduler; the handle lets OnDestroy and OnApplicationFocus see
		// whether it is still running.
		CatchupHandle = Timing.RunCoroutine(_Catchup_Production(!isSaving));
		SaveGame.saveGame.playerData_LowFrequency.m_HasActiveGame = true;
		SaveGame.saveGame.playerData_LowFrequency.Save();
	}

	/// <summary>
	/// Replays the time since the last save in fixed production ticks while the catch-up screen is
	/// shown. It reads m_TimeOfLastSave, which SaveGame_Full writes, so both must use the same
	/// binary DateTime text. Update and saving are blocked through m_IsCatchingUp for the whole
	/// run, and every exit path hides the screen again.
	/// </summary>
	System.Collections.Generic.IEnumerator<float> _Catchup_Production(bool saveWhenDone = true) {
		bool debugOutput = false;

		m_IsCatchingUp = true;
		if(debugOutput) {
			Debug.Log("Starting to catch up time");
		}

		// Shown before any yield, so the player sees the catch-up screen even when there turns out
		// to be nothing to replay.
		ScreenSystem.ShowTimeCatchupScreen(true);

		float waitTime = 0.0f;
		// Gives the unbiased clock half a second before Now() is read; it waits once, not until
		// the estimate arrives.
		if(UnbiasedTime.Instance.WaitingForEstimate) {
			if(debugOutput) {
				Debug.Log("Waiting for time estimate: " + waitTime.ToString("0.00") + " seconds");			
			}
			yield return Timing.WaitForSeconds(0.5f);
		}

		// Check if there is any time to catch up
		string timeOfLastSave = SaveGame.saveGame.playerData_LowFrequency.m_TimeOfLastSave;
		// No save time yet, as for a new game: record now as the reference point and end without
		// replaying anything.
		if(timeOfLastSave.Length == 0) {
			SaveGame.saveGame.playerData_LowFrequency.m_TimeOfLastSave = UnbiasedTime.Instance.Now().ToBinary().ToString();
			m_IsCatchingUp = false;
			if(debugOutput) {
				Debug.Log("Nothing to catch up, finish immediately");
			}
			ScreenSystem.ShowTimeCatchupScreen(false);
			yield break;
		}

		// Parse time last save
		DateTime oldDate = DateTime.FromBinary(Convert.ToInt64(timeOfLastSave));

		// A save time in the future, as after a clock change, skips the catch-up entirely instead
		// of producing negative time.
		if(UnbiasedTime.Instance.Now() < oldDate) {
			// Something wrong with the time, don't continue
			m_IsCatchingUp = false;
			ScreenSystem.ShowTimeCatchupScreen(false);
			yield break;
		}

		// Calculate time that has passed since
		TimeSpan difference = UnbiasedTime.Instance.Now().Subtract(oldDate);
		double totalInSecs = difference.TotalSeconds;
		totalInSecs += waitTime;

		// Offline time is capped: for example, 30 hours away replays exactly 86,400 seconds.
		if(difference.TotalHours > 24) {
			totalInSecs = 24 * 3600;
		}

		if(totalInSecs > 0) {
			// How fast we can update production?
			float minUpdateTimeInSecs = Database.Instance.GetProductionTime(Database.Products.Logs);

			if(debugOutput) {
				Debug.LogFormat("Catching up {0} seconds, approximately {1} ticks", totalInSecs, totalInSecs / minUpdateTimeInSecs);
			}

			// Suppresses per-product screen refreshes for the many ticks below.
			m_NoScreenUpdate = true;

			int counter = 0; // avoid getting stuck permanently in this
			// Each pass advances production by one Logs production time. Example with a 5-second
			// tick and 7,200 seconds elapsed: the loop runs 1,439 times and leaves exactly 5
			// seconds, which the call after the loop replays.
			while(totalInSecs > minUpdateTimeInSecs) {
				UpdateProduction(minUpdateTimeInSecs);
				counter ++;

				// After 1,001 ticks in one frame the coroutine yields a frame so the app keeps
				// rendering; that frame's time is added to waitTime for the minimum-display check
				// at the end.
				if(counter > 1000) {
					counter = 0;
					yield return Timing.WaitForOneFrame;
					// Update waitTime for real time passed
					waitTime += Time.deltaTime;

					if(debugOutput) {
						Debug.LogFormat("Remaining: {0} seconds ({1} ticks)", totalInSecs, totalInSecs / minUpdateTimeInSecs);
					}
				}

				totalInSecs -= minUpdateTimeInSecs;
			}

			// Take care of a tiny bit of remaining time
			UpdateProduction((float) totalInSecs);

			m_NoScreenUpdate = false;
		}

		// Save total money, storage and production (SaveGame_Full skips saving while catching up)
		m_IsCatchingUp = false;
		// Runs after m_IsCatchingUp is cleared, because SaveGame_Full returns early while it is
		// set.
		if(saveWhenDone) {
			SaveGame_Full();
		}

		// One frame passes before the money and storage refresh is requested.
		yield return Timing.WaitForOneFrame;
		RefreshMoneyAndStorage();

		// Keeps the screen up for about 1.5 seconds in total: if 0.4 seconds were counted in
		// waitTime, it waits another 1.1.
		if(waitTime < 1.5f) {
			yield return Timing.WaitForSeconds(1.5f - waitTime);
		}

		ScreenSystem.ShowTimeCatchupScreen(false);
	}
	
	void ShowRateWindow() {
		ScreenSystem.ShowRateWindow(true);
	}
	
	/// <summary>
	/// Advances every instantiated Location and the quick-boost timers by the same deltaTime; null
	/// entries in the list are skipped.
	/// </summary>
	private void UpdateProduction(float deltaTime) {
		if(m_AllLocations != null && m_AllLocations.Count > 0) {
			foreach(Location location in m_AllLocations) {
				if(location != null) {
					location.UpdateProduction(deltaTime);
				}
			}
		}
		
		if(m_BoostsAndUpgrades != null) {
			m_BoostsAndUpgrades.UpdateQuickBoosts(deltaTime);
		}
	}

	/// <summary>
	/// Reads the persisted flag, so it reflects the save rather than whether a game is loaded in
	/// this session.
	/// </summary>
	public bool HasActiveGame() {
		return SaveGame.saveGame.playerData_LowFrequency.m_HasActiveGame;
	}

	public void ExitGame() {
		Application.Quit();
	}

	/// <summary>
	/// Starts a new run while keeping lifetime data, and the order of steps matters. Analytics are
	/// sent before any counters change. The save is loaded if needed so homestead, quests, tips and
	/// punch card can be copied back after save.Reset. The values captured before the wipe (ad-free
	/// flag, rate-window state, reset count) are written back before SaveAll, and then scene 0 is
	/// reloaded.
	/// </summary>
	public void ResetProgress() {
		SaveGame save = SaveGame.saveGame;

		UpdateAnalytics();

		// Taken from the field as it stands before LoadGame may run below.
		int resetCount = m_GameResetCounter + 1;

		if(!m_IsActivelyPlaying) {
			LoadGame();
		}

		// The punch card time stamp is held across the reset and written back by SaveHeldTimeStamp
		// after the save is wiped.
		m_DailyPunchCard.HoldCurrentTimeStamp();

		// Take current state of the rate screen
		bool couldHaveShown = RateAppWindow.CanShowWindow();
		// Captured before save.Reset so the wipe neither removes the ad-free flag nor changes
		// whether the rate window can show.
		int keptAdFree = SaveGame.saveGame.playerData_LowFrequency.m_AdFree;
		
		// Check all grandfathered quests before reset
		Database.Instance.GrandfatherQuests();

		// Save quests for next reset
		Database.Instance.FillQuestList();
		
		// Reset save game
		save.Reset();

		// Save and restore things we don't want to wipe on reset
		PlayerOnlineServices.SaveState();
		SaveGame.saveGame.playerData_LowFrequency.m_AdFree = keptAdFree;
		// A window that could not be shown before the reset stays suppressed after it.
		RateAppWindow.SetRateWindowSuppression(!couldHaveShown);

		// Save homestead upgrade status
		m_Homestead.Save(ref save);

		// Save quest progress
		Database.Instance.SaveQuestData(ref save, true);

		// Stops the pause, focus-loss and quit handlers from saving the old in-memory state over
		// the reset save before the scene reloads.
		m_SaveOnQuit = false;
		m_IsActivelyPlaying = false;

		m_PlayTimeSinceLastReset = 0.0;

		TipsManagement.Instance.OnResetGame();
		TipsManagement.Instance.Save(ref save);

		// Lifetime Analytics stays together with game state stuff, not settings
		save.playerData_LowFrequency.m_QuickBoostsUsed = m_QuickBoostsUsed;
		save.playerData_LowFrequency.m_TreasureChestOpenedCount = m_TreasureChestOpenedCount;
		// The reset counter is stored with the game state rather than the options, as are the
		// boost and chest counts.
		save.playerData_LowFrequency.m_GameResetCounter = resetCount;

		OptionsMenu.SaveOptions();
		m_DailyPunchCard.SaveHeldTimeStamp(ref save);

		save.SaveAll();

		// Reloading scene 0 makes a fresh Gameplay wake up and load the reset save.
		SceneManager.LoadScene(0);
	}
	
	/// <summary>
	/// True when every ingredient of product has at least the required amount in stock; the
	/// ingredient list and amount list are matched by index. Example: ingredients [Logs, Coal] with
	/// counts [2, 1] fail if only one Logs is stored. A product for which either list is null
	/// counts as having its ingredients.
	/// </summary>
	public bool HasIngredientsFroProductInStorage(Database.Products product) {
		
		List<int> ings = Database.Instance.GetIngredientsCountForProduct(product);
		List<Database.Products> ingp = Database.Instance.GetIngredientsForProduct(product);
		
		if(ings == null || ingp == null) {
			return true;
		}
		
		for(int i = 0; i < ingp.Count; i++) {
			if(GetProductCountInStorage(ingp[i]) < ings[i]) {
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Cuts count characters starting at startIndex out of textString and returns them, shortening
	/// the caller's string through ref. Example: start 0, count 1 on "1abc" returns "1" and leaves
	/// "abc".
	/// </summary>
	public static string RemoveSubstring(int startIndex, int count, ref string textString)
	{
		string result = textString.Substring (startIndex, count);

		textString = textString.Remove (startIndex, count);

		return result;
	}

	/// <summary>
	/// Returns the text before the first symbol and removes that text plus one character from
	/// textString. Examples with "#": "3F#10#x" returns "3F" and leaves "10#x"; "#x" returns empty
	/// and leaves "x". With no symbol the whole text is returned and textString becomes empty, so
	/// further calls return empty. Only one character is removed after the match, so symbol must be
	/// one character long.
	/// </summary>
	public static string GetNextStringToSymbol(string symbol, ref string textString)
	{
		string result = string.Empty;

		int index = textString.IndexOf (symbol);
		if (index < 0) {
			result = textString;
			textString = string.Empty;
		} else if (index == 0) {
			result = string.Empty;
			textString = textString.Remove (0, 1);	
		}
		else {
			result = textString.Substring (0, index);
			textString = textString.Remove (0, index+1);		
		}

		return result;
	}

	/// <summary>
	/// Rebuilds the legacy key-value save (LoadAndSave) from one cloud string, then marks it as an
	/// active game. Layout: a version character '1', then the homestead part consumed by Homestead,
	/// then '#'-separated fields, hexadecimal unless noted: money, storage, boosts used, chests
	/// opened, buildings automated, recipe characters, product entries, location entries,
	/// quick-boost slot count and quest states. The tail holds the hexadecimal reset counter, the
	/// two-digit decimal punch card level and the ad-free marker.
	/// </summary>
	public void LoadGameFromCloud_Legacy(string sCloudSaveGame) {
		
		// Empty input changes nothing, and any version other than "1" aborts before the existing
		// save is removed.
		if(sCloudSaveGame.Length < 1) {
			return;
		}

		string version = RemoveSubstring(0, 1, ref sCloudSaveGame);
		if(version.CompareTo("1") != 0) {
			Debug.LogError("Cloud Save String doesn't have the correct version. Aborting to avoid doing damage to the current save game.");
			return;
		}

		if(m_Debug_CloudSave) Debug.Log ("[Cloud Save] Loading game from cloud save: " + sCloudSaveGame);

		// Reset the game to get rid of any previous save game.
		SaveGame.saveGame.RemoveSaveGame ();

		// Save online services status but do not ask player to login yet.
		PlayerOnlineServices.SaveState ();

		// Load homestead information now
		// Advance "sCloudSaveGame" so it points to the area after the homestead part
		sCloudSaveGame = m_Homestead.LoadFromCloudString_Legacy( sCloudSaveGame );

		// 2nd section - Money
		string partialSave = GetNextStringToSymbol ("#", ref sCloudSaveGame);
		ulong.TryParse (partialSave, System.Globalization.NumberStyles.HexNumber, null, out m_Money);
		if (m_Debug_CloudSave)
			Debug.Log ("[Cloud Save] Money restored as " + m_Money + " from string " + partialSave);
		// Stored as decimal text under the same key that LoadGame's legacy branch parses.
		LoadAndSave.SaveValue<string>("MoneyString", m_Money.ToString("0"));

		// 3rd section - Storage Size
		partialSave = GetNextStringToSymbol ("#", ref sCloudSaveGame);
		int.TryParse (partialSave, System.Globalization.NumberStyles.HexNumber, null, out m_Storage);
		if (m_Debug_CloudSave)
			Debug.Log ("[Cloud Save] Storage restored as " + m_Storage + " from string " + partialSave);
		LoadAndSave.SaveValue<int>("MarketHall", m_Storage);

		// 4th section - Boost Used
		partialSave = GetNextStringToSymbol ("#", ref sCloudSaveGame);
		int.TryParse (partialSave, System.Globalization.NumberStyles.HexNumber, null, out m_QuickBoostsUsed);
		if (m_Debug_CloudSave) Debug.Log ("[Cloud Save] QuickBoostsUsed restored as " + m_QuickBoostsUsed + " from string " + partialSave);
		LoadAndSave.SaveValue<int>("QuickBoostsUsed", m_QuickBoostsUsed);

		// 5th section - Treasure Chests Opened
		partialSave = GetNextStringToSymbol ("#", ref sCloudSaveGame);
		int.TryParse (partialSave, System.Globalization.NumberStyles.HexNumber, null, out m_TreasureChestOpenedCount);
		if (m_Debug_CloudSave) Debug.Log ("[Cloud Save] TreasureChestOpenedCount restored as " + m_TreasureChestOpenedCount + " from string " + partialSave);
		LoadAndSave.SaveValue<int>("TreasureChestOpenedCount", m_TreasureChestOpenedCount);

		// 6th section - Buildings Automated
		partialSave = GetNextStringToSymbol ("#", ref sCloudSaveGame);
		int.TryParse (partialSave, System.Globalization.NumberStyles.HexNumber, null, out m_BuildingsAutomated);
		if (m_Debug_CloudSave) Debug.Log ("[Cloud Save] BuildingsAutomated restored as " + m_BuildingsAutomated + " from string " + partialSave);
		LoadAndSave.SaveValue<int>("BuildingsAutomated", m_BuildingsAutomated);

		// 7th section - Owned Recipes
		partialSave = GetNextStringToSymbol ("#", ref sCloudSaveGame);
		// Each character names one owned recipe; the character minus 'A' is the product index, so
		// "AC" marks products 0 and 2.
		for(int i = 0; i < partialSave.Length; i++)
			LoadAndSave.SaveValue<int>(GetProductFromCloudSaveID(partialSave[i]).ToString() + "_Recipe", 1);

		// 8th section - Storage Count and Sold Counts
		partialSave = GetNextStringToSymbol ("#", ref sCloudSaveGame);

		int counter=0;
		// Each entry is an ID character, the hex stock, ',', and the hex sold count, ended by '|'.
		// Example: "C1A,5|" gives product index 2 with 26 in storage and 5 sold.
		while(partialSave.Length > 0) {
			Database.Products product;
			int storageCount = 0;
			int soldCount = 0;
			char productID = RemoveSubstring (0, 1, ref partialSave) [0];
			product = GetProductFromCloudSaveID (productID);
			int.TryParse(GetNextStringToSymbol(",", ref partialSave), System.Globalization.NumberStyles.HexNumber, null, out storageCount);
			int.TryParse(GetNextStringToSymbol("|", ref partialSave), System.Globalization.NumberStyles.HexNumber, null, out soldCount);
			LoadAndSave.SaveValue<int>(product.ToString(), storageCount);
			LoadAndSave.SaveValue<int>(product.ToString() + "_Sold", soldCount);
			counter += storageCount;
			if (m_Debug_CloudSave) Debug.Log ("[Cloud Save] Product " + product.ToString() + " : " + storageCount + " in storage and " + soldCount + " sold.");
		}
		if (m_Debug_CloudSave) Debug.Log ("[Cloud Save] Total products in storage: " + counter.ToString("0"));

		// 9th section - Owned Locations
		partialSave = GetNextStringToSymbol ("#", ref sCloudSaveGame);

		// Each '|'-terminated entry starts with a location ID character, which minus 'A' gives the
		// LocationTypes value; the location is flagged as purchased and the rest of the entry is
		// passed to Location.SaveFromCloudString.
		while(partialSave.Length > 0) {
			
			string saveLocationTypeAndSlots = GetNextStringToSymbol ("|", ref partialSave);
			Database.LocationTypes locationType = GetLocationFromCloudSaveID( RemoveSubstring (0, 1, ref saveLocationTypeAndSlots) [0]);
			LoadAndSave.SaveValue<int>(locationType.ToString() + "_Purchased", 1);

			Location.SaveFromCloudString(locationType, saveLocationTypeAndSlots);
		}
		
		// 10th section - Quick boost slot count
		partialSave = GetNextStringToSymbol ("#", ref sCloudSaveGame);

		int qboostCount = 1;
		int.TryParse(partialSave, System.Globalization.NumberStyles.HexNumber, null, out qboostCount);
		if (m_Debug_CloudSave) Debug.Log ("[Cloud Save] QuickBoostSlotCount restored as " + qboostCount + " from string " + partialSave);	
		LoadAndSave.SaveValue<int>("QuickBoostSlotCount", qboostCount); 

		if (m_Debug_CloudSave) Debug.Log ("[Cloud Save] Cloud Save remaining: " + sCloudSaveGame);

		// Quest states
		partialSave = GetNextStringToSymbol("#", ref sCloudSaveGame);
		// The quest section is the last '#'-terminated field; what remains after it is read from
		// its end backwards.
		Database.SaveQuestStatesFromCloudSaveString(partialSave);
		
		// Ad-free Bonus bool
		partialSave = RemoveSubstring(sCloudSaveGame.Length - 1, 1, ref sCloudSaveGame);
		// The final character is the ad-free marker: "B" stores 1, anything else stores 0.
		bool adFreeBonus = partialSave.CompareTo("B") == 0;
		LoadAndSave.SaveValue<int>("AFB", adFreeBonus ? 1 : 0);

		// End - Princess
		partialSave = RemoveSubstring(sCloudSaveGame.Length - 2, 2, ref sCloudSaveGame);
		// The two characters before the marker are a decimal punch card level; for example, "07"
		// restores level 7.
		int princessV = 0;
		int.TryParse (partialSave, out princessV);
		if (m_Debug_CloudSave) Debug.Log ("[Cloud Save] Princess restored as " + princessV.ToString("0") + " from string " + partialSave);
		LoadAndSave.SaveValue<int>("PunchCard_Level", princessV);

		if (m_Debug_CloudSave) Debug.Log ("[Cloud Save] Cloud Save remaining: " + sCloudSaveGame);

		// What remains after the tail is cut off is the hexadecimal reset counter; for example,
		// "A" gives 10.
		partialSave = sCloudSaveGame;
		int.TryParse (partialSave, System.Globalization.NumberStyles.HexNumber, null, out m_GameResetCounter);
		if (m_Debug_CloudSave) Debug.Log ("[Cloud Save] GameResetCounter restored as " + m_GameResetCounter + " from string " + partialSave);
		LoadAndSave.SaveValue<int>("GameResetCounter", m_GameResetCounter);

		// Save everything now
		m_IsActivelyPlaying = false;
		// m_IsActivelyPlaying is cleared and the legacy active-game key is set, so the next
		// ContinueGame runs LoadGame, whose legacy branch reads these keys when no new-format save
		// is present.
		LoadAndSave.SaveValue<int>("HasActiveGame", 1);

		LoadAndSave.SaveFile();
	}

	/// <summary>
	/// Fills all in-memory state from storage. When no new-format save exists but the legacy
	/// active-game key does, it reads every value from the old LoadAndSave keys, sends install
	/// analytics and copies everything into the SaveGame structure; otherwise it loads the SaveGame
	/// directly. Both paths end by syncing quest data, saving everything in the new format,
	/// requesting a refresh and re-enabling save-on-quit and unpaused play.
	/// </summary>
	private void LoadGame() {

		SaveGame save = SaveGame.saveGame;

		if(!save.HasLocalSaveGame() && LoadAndSave.HasKey("HasActiveGame")) {
			Debug.Log("Found legacy save game, will attempt to convert");
			// The new structure starts from defaults and is filled field by field from the old
			// keys below.
			save.Reset();

			// Conversion routine - Do this with the old wrapper
			save.playerData_LowFrequency.m_AdFree = LoadAndSave.LoadValue<int>("AFB", 0);

			string genuineString = Application.genuine.ToString();
			if(!Application.genuineCheckAvailable)
				genuineString = "Unavailable";
			UniversalAnalytics.gua.sendEventHit("Genuine", "Check", genuineString, -1);

			// 2017-06-26: analytics change, now this needs to be a screen hit even though it's an event
			UniversalAnalytics.gua.beginHit(GoogleUniversalAnalytics.HitType.Event);
			UniversalAnalytics.gua.addScreenName("Main");
			UniversalAnalytics.gua.addEventCategory("Install");
			UniversalAnalytics.gua.addEventAction("Installer");
			UniversalAnalytics.gua.addEventLabel(Application.installerName.Length > 0 ? Application.installerName : "unknown");
			UniversalAnalytics.gua.sendHit();

			bool accessibilityEnabled = UAP_AccessibilityManager.IsEnabled();
			UniversalAnalytics.gua.sendEventHit("Install", "Accessibility", accessibilityEnabled ? "Blind" : "Sighted", -1);
			// Converted players have all tips marked done and the rate window suppressed.
			TipsManagement.Instance.SaveAllTipsAsDone();
			TipsManagement.Instance.Save(ref save);

			RateAppWindow.SetRateWindowSuppression(true);
			
			m_DailyPunchCard.LoadPunchCard_Legacy();
			m_DailyPunchCard.SavePrincess(ref save);

			// The legacy money is stored as decimal text; an unparsable value falls back to the
			// starting money.
			string savedString = LoadAndSave.LoadValue<string>("MoneyString", m_StartingMoney.ToString("0"));
			if(ulong.TryParse(savedString, out m_Money)) {
				if(m_Money < 0) {
					m_Money = 0;
				}
			}
			else {
				m_Money = m_StartingMoney;
			}

			save.playerData_HighFrequency.m_Money = m_Money;

			m_Homestead.LoadHomestead_Legacy();
			m_Homestead.Save( ref save);

			m_Storage = LoadAndSave.LoadValue<int>("MarketHall", 100);
			int oldStoragePerExtension = LoadAndSave.LoadValue<int>("StoragePerExtension", 50);
			// Storage is rescaled by the number of purchased extensions. Example: 300 stored with
			// 50 per extension is 4 extensions, which at 100 per extension becomes 100 + 4 × 100 =
			// 500.
			if(oldStoragePerExtension != m_StoragePerExtension) {
				// Storage per extension has changed, convert to new storage
				m_Storage = 100 + (((m_Storage - 100) / oldStoragePerExtension) * m_StoragePerExtension);
			}
			save.playerData_LowFrequency.m_Storage = m_Storage;
			save.playerData_LowFrequency.m_StoragePerExtension = m_StoragePerExtension;

			m_QuickBoostsUsed = LoadAndSave.LoadValue<int>("QuickBoostsUsed", 0);
			m_TreasureChestOpenedCount = LoadAndSave.LoadValue<int>("TreasureChestOpenedCount", 0);
			m_BuildingsAutomated = LoadAndSave.LoadValue<int>("BuildingsAutomated", 0);
			m_GameResetCounter = LoadAndSave.LoadValue<int>("GameResetCounter", 0);
			save.playerData_LowFrequency.m_QuickBoostsUsed = m_QuickBoostsUsed;
			save.playerData_LowFrequency.m_TreasureChestOpenedCount = m_TreasureChestOpenedCount;
			save.playerData_LowFrequency.m_BuildingsAutomated = m_BuildingsAutomated;
			save.playerData_LowFrequency.m_GameResetCounter = m_GameResetCounter;

			// A missing key gives a chest timer of 300 seconds.
			m_ChestTimer = LoadAndSave.LoadValue<float>("TreasureChestTimer", 5f * 60f);
			save.playerData_HighFrequency.m_ChestTimer = m_ChestTimer;

			{
				// Prepare products in storage
				m_ProductsInStorage.Clear();
				m_ProductsSold.Clear();

				// The lists are rebuilt with exactly Database.sProductCount zero entries, so
				// indexing by product value stays in range.
				for(int i = 0; i < Database.sProductCount; i++) {
					m_ProductsInStorage.Add(0);
					m_ProductsSold.Add(0);
				}

				// Load products (theming: existing ingredients (within categories?))
				// Fetch amount of stored products
				// Fetch amount of sold products
				m_OwnedRecipes.Clear();
				m_StorageUsed = 0;

				int count = Database.sProductCount;
				for(int i = 0; i < count; i++) {
					Database.Products product = (Database.Products) i;
					int productInStorage = LoadAndSave.LoadValue<int>(product.ToString(), 0);
					// Negative stored counts are treated as empty so they cannot pull
					// m_StorageUsed down.
					if(productInStorage < 0) {
						productInStorage = 0;
					}
					m_ProductsInStorage[i] = productInStorage;

					m_StorageUsed += productInStorage;

					m_ProductsSold[i] = LoadAndSave.LoadValue<int>(product.ToString() + "_Sold", 0);
					// A recipe counts as owned only when its key holds exactly 1.
					bool hasRecipe = LoadAndSave.LoadValue<int>(product.ToString() + "_Recipe", 0) == 1;
					if(hasRecipe) {
						m_OwnedRecipes.Add(product);
					}
				}

				// Save new system's file
				for(int i = 0; i < count; i++) {
					Database.Products product = (Database.Products) i;
					save.playerData_HighFrequency.m_ProductsInStorage[i] = m_ProductsInStorage[i];
					save.playerData_HighFrequency.m_ProductsSold[i] = m_ProductsSold[i];
					// HasRecipe also reports base products, so those are written as owned in the
					// new structure.
					save.playerData_HighFrequency.m_RecipeOwned[i] = HasRecipe(product);
				}
			}
			
			{
				// Read from old save file
				ResetLocations();

				// Only non-default location types can be purchased; default types are never
				// instantiated as Location objects.
				int count = Database.sLocationCount;
				for(int i = 0; i < count; i++) {
					Database.LocationTypes locationType = (Database.LocationTypes) i;

					if(IsDefaultDepartment(locationType)) {
						continue;
					}

					if(LoadAndSave.LoadValue<int>(locationType.ToString() + "_Purchased", 0) > 0) {
						
						// The Location must be in m_AllLocations before GetLocation can find it to
						// load its data.
						CreateLocation(locationType);
						GetLocation(locationType).Load_Legacy();
					}
				}

				// Save to new save file
				for(int i = 0; i < count; i++) {
					Database.LocationTypes locationType = (Database.LocationTypes) i;
					if(IsDefaultDepartment(locationType)) {
						continue;
					}

					bool owned = OwnsLocation(locationType);
					// Indexed by the LocationTypes value, the same index used for locationData.
					save.playerData_LowFrequency.m_LocationOwned[i] = owned;
					if(owned) {
						GetLocation(locationType).Save(save.locationData[i]);
					}
				}
			}

			// An empty quest list after loading is refilled so the player always has active
			// quests.
			Database.Instance.LoadQuestStates_Legacy();
			if(Database.Instance.GetActiveQuestCount() == 0) {
				Database.Instance.FillQuestList();
			}

			// Boost slots
			m_BoostsAndUpgrades.CalculateAllModifiers();
			// Modifiers are calculated before the legacy slots are loaded and saved.
			m_BoostsAndUpgrades.LoadBoostSlots_Legacy();
			m_BoostsAndUpgrades.Save( ref save );
		}
		else {
			// New-format path: everything comes from the SaveGame structure.
			save.LoadAll ();
			TipsManagement.Instance.Load(ref save);

			m_DailyPunchCard.LoadPrincess(ref save);

			m_Money = save.playerData_HighFrequency.m_Money;
			if(m_Money < 0) {
				m_Money = 0;
			}

			m_Homestead.Load( ref save);
			m_Storage = save.playerData_LowFrequency.m_Storage;
			m_StoragePerExtension = save.playerData_LowFrequency.m_StoragePerExtension;
			m_QuickBoostsUsed = save.playerData_LowFrequency.m_QuickBoostsUsed;
			m_TreasureChestOpenedCount = save.playerData_LowFrequency.m_TreasureChestOpenedCount;
			m_BuildingsAutomated = save.playerData_LowFrequency.m_BuildingsAutomated;
			m_GameResetCounter = save.playerData_LowFrequency.m_GameResetCounter;
			m_ChestTimer = save.playerData_HighFrequency.m_ChestTimer;

			{
				m_ProductsInStorage.Clear();
				m_ProductsSold.Clear();

				for(int i = 0; i < Database.sProductCount; i++) {
					m_ProductsInStorage.Add(0);
					m_ProductsSold.Add(0);
				}

				m_OwnedRecipes.Clear();
				m_StorageUsed = 0;

				int count = Database.sProductCount;
				for(int i = 0; i < count; i++) {
					Database.Products product = (Database.Products) i;
					// m_StorageUsed is recomputed from the loaded counts rather than read from the
					// save.
					m_ProductsInStorage[i] = save.playerData_HighFrequency.m_ProductsInStorage[i];
					m_StorageUsed += save.playerData_HighFrequency.m_ProductsInStorage[i];
					m_ProductsSold[i] = save.playerData_HighFrequency.m_ProductsSold[i];
					if(save.playerData_HighFrequency.m_RecipeOwned[i]) {
						m_OwnedRecipes.Add(product);
					}
				}
			}

			// Locations are destroyed and recreated from the ownership flags, and each one loads
			// its own locationData entry.
			ResetLocations();
			int locationCount = Database.sLocationCount;
			for(int i = 0; i < locationCount; i++) {
				Database.LocationTypes locationType = (Database.LocationTypes) i;

				if(IsDefaultDepartment(locationType)) {
					continue;
				}

				if(save.playerData_LowFrequency.m_LocationOwned[i]) {
					CreateLocation(locationType);
					GetLocation(locationType).Load( save.locationData[i]);
				}
			}

			Database.Instance.LoadQuestData(ref save);
			if(Database.Instance.GetActiveQuestCount() == 0) {
				Database.Instance.FillQuestList();
			}

			// Boost slots
			m_BoostsAndUpgrades.CalculateAllModifiers();
			m_BoostsAndUpgrades.LoadBoostSlots( ref save );
		}

		// In case the player got ad-free through the in-app solution, this guards
		// against the quest not resetting
		if(GetAFB()) {
			// Quests tied to unlocking boost slots are switched off for ad-free players, which
			// covers a purchase made while no game was loaded.
			Database.Instance.DeactivateBoostSlotQuests();
		}

		Database.Instance.SaveQuestData(ref save, true);

		// Save everything to new system
		save.SaveAll ();

		// The refresh is debounced and runs from Update once the game is active.
		RefreshMoneyAndStorage();
		// Re-enables the saves on pause, focus loss and quit that ResetProgress turns off.
		m_SaveOnQuit = true;
		m_Paused = false;
	}

	void NotifyPlayerOfReset() {
		ScreenSystem.ShowConfirmationWindow("Beta Version Upgrade", Localization.Get("Beta_Upgrade_Reset"), false, null, null);
	}
	
	/// <summary>
	/// City, Princess, Homestead, Castle and None are default departments: OwnsLocation always
	/// treats them as owned, every load and save loop skips them, and they never get a Location
	/// object.
	/// </summary>
	public bool IsDefaultDepartment(Database.LocationTypes department) {
		
		if(department == Database.LocationTypes.City || 
			department == Database.LocationTypes.Princess || 
			department == Database.LocationTypes.Homestead || 
			department == Database.LocationTypes.Castle || 
			department == Database.LocationTypes.None) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Has no effect; the purchase methods that call it rely on autosave and their own explicit
	/// Save calls.
	/// </summary>
	public void SaveGameSoon() {
		// DO NOT USE THIS
	}

	/// <summary>
	/// Copies the complete in-memory state into SaveGame.saveGame and writes it with SaveAll. It
	/// refuses to run during catch-up, records the current unbiased time as the start of the next
	/// catch-up, and checks list bounds so a shorter list cannot throw.
	/// </summary>
	public void SaveGame_Full() {
		if(m_IsCatchingUp) {
			return;
		}

		// Take current state of the rate screen
		bool couldHaveShown = RateAppWindow.CanShowWindow();
		int keptAdFree = SaveGame.saveGame.playerData_LowFrequency.m_AdFree;

		SaveGame saveGame = SaveGame.saveGame;

		// Save Tips
		TipsManagement.Instance.Save(ref saveGame);
		
		// Save Homestead
		m_Homestead.Save( ref saveGame);
		m_DailyPunchCard.SavePrincess(ref saveGame);
		
		// Basic items
		saveGame.playerData_HighFrequency.m_Money = m_Money;
		saveGame.playerData_LowFrequency.m_Storage = m_Storage;
		saveGame.playerData_LowFrequency.m_StoragePerExtension = m_StoragePerExtension;
		saveGame.playerData_LowFrequency.m_QuickBoostsUsed = m_QuickBoostsUsed;
		saveGame.playerData_LowFrequency.m_TreasureChestOpenedCount = m_TreasureChestOpenedCount;
		saveGame.playerData_LowFrequency.m_BuildingsAutomated = m_BuildingsAutomated;
		saveGame.playerData_LowFrequency.m_GameResetCounter = m_GameResetCounter;
		saveGame.playerData_HighFrequency.m_ChestTimer = m_ChestTimer;
		
		// Products section
		{
			int count = Database.sProductCount;
			for(int i = 0; i < count; i++) {
				Database.Products product = (Database.Products) i;
				// Guards against the in-memory lists being shorter than the product count, as they
				// are before the first LoadGame fills them.
				if( i < m_ProductsInStorage.Count) {
					saveGame.playerData_HighFrequency.m_ProductsInStorage[i] = m_ProductsInStorage[i];
				}
				if( i < m_ProductsSold.Count) {
					saveGame.playerData_HighFrequency.m_ProductsSold[i] = m_ProductsSold[i];
				}
				
				// Base products report true here, so they are always stored as owned.
				saveGame.playerData_HighFrequency.m_RecipeOwned[i] = HasRecipe(product);
			}
		}
		
		// Locations section
		{
			int count = Database.sLocationCount;
			for(int i = 0; i < count; i++) {
				Database.LocationTypes locationType = (Database.LocationTypes) i;
				
				if(IsDefaultDepartment(locationType)) {
					continue;
				}

				bool owned = OwnsLocation(locationType);
				// Ownership is written only when the save list has an entry for the type; owned
				// types with no Location object or no data slot are logged and skipped.
				if(i < saveGame.playerData_LowFrequency.m_LocationOwned.Count) {
					saveGame.playerData_LowFrequency.m_LocationOwned[i] = owned;
				}
				if(owned) {
					if(GetLocation(locationType) == null) {
						Debug.LogError("Could not find location " + locationType);
					}
					else if(i < 0 || i >= saveGame.locationData.Count || saveGame.locationData[i] == null) {
						Debug.LogError("Error saving location " + locationType);
					}
					else {
						GetLocation(locationType).Save(saveGame.locationData[i]);
					}
				}
			}
		}

		// Save boost slots
		m_BoostsAndUpgrades.Save(ref saveGame);
		
		// Save open quests 
		Database.Instance.SaveQuestData(ref saveGame, false);

		// Last save time
		saveGame.playerData_LowFrequency.m_TimeOfLastSave = UnbiasedTime.Instance.Now().ToBinary().ToString();
		
		// The time stamp set just above becomes the starting point of the next catch-up.
		saveGame.SaveAll ();
	}

	/// <summary>
	/// Maps a product to one character: 'A' plus its enum value, so value 0 is 'A' and value 3 is
	/// 'D'. With beltFixForQuests, Belt is written as '=' instead.
	/// </summary>
	public static char GetProductCloudSaveID(Database.Products product, bool beltFixForQuests = false) {
		if(beltFixForQuests && product == Database.Products.Belt)
			return '=';
		return (char)("A"[0] + (int)product);
	}

	/// <summary>
	/// Inverse of GetProductCloudSaveID for letters: 'D' gives product value 3.
	/// </summary>
	public static Database.Products GetProductFromCloudSaveID(char productID) {
		return (Database.Products) (productID - 'A');
	}
	
	public static Database.LocationTypes GetLocationFromCloudSaveID(char locID) {	
		return (Database.LocationTypes) (locID - 'A');
	}
	
	/// <summary>
	/// Creates an inactive Location from the prefab, names it after the type and registers it in
	/// m_AllLocations before Init, so GetLocation can find it right away.
	/// </summary>
	private void CreateLocation(Database.LocationTypes departmentType) {
		
		GameObject doObj = Instantiate(Resources.Load("Game/Location")) as GameObject;
		doObj.name = Database.GetLocationName(departmentType);
		doObj.SetActive(false);

		Location location = doObj.GetComponent<Location>();
		
		m_AllLocations.Add(location);
		location.Init(departmentType);
	}
	
	/// <summary>
	/// Below one million the full amount is shown; from one million up it is shown in millions with
	/// two decimals, so 2,500,000 gives "2.50".
	/// </summary>
	public string GetMoneyString() {
		
		string moneyString = m_Money.ToString("0");
		
		if(m_Money >= 1000000) {
			moneyString = (m_Money / 1000000f).ToString("0.00");
		}
		
		return moneyString;
	}

	// Use this when paused and checking money occasionally
	public string GetMoneyStringFromFile() {
		// When no game is running, the in-memory money is replaced with the saved amount before
		// formatting.
		if(!m_IsActivelyPlaying) {
			m_Money = SaveGame.saveGame.playerData_HighFrequency.m_Money;
			if(m_Money < 0) {
				m_Money = 0;
			}
		}
				
		return FormatMoneyString(m_Money);
	}
	
	public ulong GetMoney() {
		return m_Money;
	}
	
	/// <summary>
	/// A positive change is added and a zero or negative change subtracts its magnitude; a refresh
	/// is requested afterwards.
	/// </summary>
	public void ModifyMoney(int change) {
		
		if(change > 0) {
			m_Money += (ulong) change;
		}
		else {
			m_Money -= (ulong) Mathf.Abs(change);
		}
		
		RefreshMoneyAndStorage();
	}
	
	/// <summary>
	/// Uses culture-aware thousands separators, for example "1,540/2,200".
	/// </summary>
	public string GetStorageUsageString() {
		return m_StorageUsed.ToString("N0") + "/" + GetStorage().ToString("N0");
	}
	
	public float GetStorageUsage() {
		return m_StorageUsed;
	}
	
	/// <summary>
	/// Effective capacity is the base storage times the homestead modifier, rounded. Example: 500
	/// at homestead level 1 is 500 × 1.2 = 600.
	/// </summary>
	public int GetStorage() {
		return Mathf.RoundToInt(m_Storage * GetStorageModifier());
	}
	
	/// <summary>
	/// None never counts as owned, default departments always do, and any other type counts once a
	/// Location object exists for it.
	/// </summary>
	public bool OwnsLocation(Database.LocationTypes department) {

		if(department == Database.LocationTypes.None) {
			return false;
		}

		if(IsDefaultDepartment(department)) {
			return true;
		}
		
		return GetLocation(department) != null;
	}
	
	/// <summary>
	/// Zero when the location is not owned or has no Location object.
	/// </summary>
	public int GetAutomationCount(Database.LocationTypes locationType) {
		
		if(!OwnsLocation(locationType)) {
			return 0;
		}
		
		Location location = GetLocation(locationType);
		
		if(location == null) {
			return 0;
		}
		
		return location.GetAutomationCount();
	}
	
	public int GetSlotCountForLocation(Database.LocationTypes location) {
		if(!OwnsLocation(location)) {
			return 0;
		}
		
		Location doScript = GetLocation(location);
		
		if(doScript == null) {
			return 0;
		}
		
		return doScript.GetSlotCount();
	}
	
	/// <summary>
	/// Adds one building to an existing location and writes that location's data immediately; the
	/// location must already be owned, or GetLocation returns null.
	/// </summary>
	private void AddNewSlot(Database.LocationTypes department) {
		
		Location location = GetLocation(department);
		location.AddNewBuilding();

		TipsManagement.Instance.OnBuyBuilding(department);
		
		// Immediately save changes using new wrapper
		location.Save ( SaveGame.saveGame.locationData[(int)department]);
		SaveGame.saveGame.locationData[(int)department].Save ();
	}
	
	/// <summary>
	/// Out-of-range products report zero instead of throwing.
	/// </summary>
	public float GetProductCountInStorage(Database.Products product) {
		int index = (int) product;
		if(m_ProductsInStorage == null || index < 0 || index >=  m_ProductsInStorage.Count) {
			return 0;
		}
		
		return m_ProductsInStorage[index];
	}
	
	/// <summary>
	/// Changes one product's stock by count, clamped on both sides: additions stop at free capacity
	/// and removals stop at the current stock, and m_StorageUsed changes by the same clamped
	/// amount. Example: with capacity 600 and 590 used, adding 20 stores only 10; removing 5 of a
	/// product with 3 in stock removes 3.
	/// </summary>
	public void AddProduct(Database.Products product, int count) {
		
		// With storage already full, any addition is dropped entirely.
		if(count > 0) {
			// Production has any chance?
			// Storage full means production has to stop
			if(m_StorageUsed >= GetStorage())
				return;
		}

		// Production would go over limits?
		// Reduce production to allowed increase
		int storageFitsIn = (GetStorage() - m_StorageUsed);
		if( count > storageFitsIn) {
			// Limit positive production
			// Storage full means production has to stop
			count = storageFitsIn;
		}
		
		int now = m_ProductsInStorage [(int)product];

		// Storage empty? No negative items
		if(count < 0 && (-count) > now) {
			count = -now;
		}

		now += count;
		
		m_ProductsInStorage[(int) product] = now;
		
		m_StorageUsed += count;
		RefreshMoneyAndStorage();
		if(!m_NoScreenUpdate) {
			m_UpdateProductCount = true;
		}
	}
	
	/// <summary>
	/// Tracks the pause flag. Pausing saves an active game, schedules notifications and sometimes
	/// sends analytics, while resuming cancels notifications; the notification and analytics steps
	/// are skipped while a boost ad is being watched.
	/// </summary>
	void OnApplicationPause(bool isNowPaused) {
		m_Paused = isNowPaused;
		
		if(!isNowPaused) {	// No longer paused.
			
		if(DebugLabel != null) {
			DebugLabel.text += "Unpaused\n";
			}

			if (!BoostConfirmationWindow.m_IsWatchingBoost) {
				CancelAllNotifications();
			}

			if(m_IsActivelyPlaying) {			
				// No more timing switch off needed
			}
		}
		else {				// Has been paused.
			
		if(DebugLabel != null) {
			DebugLabel.text += "Paused\n";
			}

			if(m_SaveOnQuit && m_IsActivelyPlaying) {
				SaveGame_Full();
			}

			if (!BoostConfirmationWindow.m_IsWatchingBoost) {
				ScheduleNotifications();
				// Integer Range excludes the upper bound, so values 0 to 99 give a 33 percent
				// chance.
				if(UnityEngine.Random.Range(0, 100) < 33) {
					UpdateAnalytics();
				}
			}
		}
	}
	

	/// <summary>
	/// Update analytics call, will happen at app getting backgrounded and each reset
	/// </summary>
	void UpdateAnalytics () {
		// Sends one Unity Analytics event with the accessibility status and one with lifetime
		// statistics, then a single Universal Analytics event hit built from several category,
		// action, label and value calls. It is called from ResetProgress and sometimes on pause.
		UnityEngine.Analytics.Analytics.CustomEvent("Accessibility_Enabled", new Dictionary<string, object> {
			{ "enabled", UAP_AccessibilityManager.IsEnabled() },
		});

		int playTimeInSecs = Instance.GetTotalPlayTimeInSecs();
		int resetCount = Instance.GetTotalResetCount();
		ulong money = Instance.GetMoney();
		int princessLevel			= m_DailyPunchCard.GetPrincessLevel ();
		int numOpenUnclaimedQuests	= Database.Instance.GetUnclaimedQuestCount();
		int numGrandfatheredQuests	= Database.Instance.GetGrandfatheredQuestCount();
		int automationCount			= GetBuildingsAutomated();
		int homesteadLevel			= m_Homestead.GetCurrentLevel();

		// 2016-10-15: added data points for homestead level, automation
		UnityEngine.Analytics.Analytics.CustomEvent("GeneralStatistics", new Dictionary<string, object> {
			{ "totalResetCount", resetCount },
			{ "totalPlayTime", playTimeInSecs },
			{ "currentGold", money },
			{ "playTimeSinceLastReset", m_PlayTimeSinceLastReset },
			{ "boostsUsed", m_QuickBoostsUsed },
			{ "storage", m_Storage },
			{ "stampLevel", princessLevel },
			{ "unclaimedQuests", numOpenUnclaimedQuests },
			{ "grandfatheredQuests", numGrandfatheredQuests },
			{ "overallAutomationCount", automationCount },
			{ "homesteadLevel", homesteadLevel },
		});

		// GUA version
		string installDate = LoadAndSave.LoadValue<string> ("InstallDate", DateTime.Today.ToBinary ().ToString ());
		// Without a stored install date, today is used, which gives 0 days.
		DateTime oldDate = DateTime.FromBinary(Convert.ToInt64(installDate));
		
		// Whole calendar days since the install date.
		int totalDaysActive = DateTime.Today.Subtract(oldDate).Days;

		// For absolute analytics, data should be uploaded in every refresh (resets etc)
		UniversalAnalytics.gua.beginHit(GoogleUniversalAnalytics.HitType.Event);
		UniversalAnalytics.gua.addScreenName("Statistics");

		// Events
		{
			
			UniversalAnalytics.gua.addEventCategory("Princess");
			UniversalAnalytics.gua.addEventAction("Princess");
			UniversalAnalytics.gua.addEventLabel(princessLevel.ToString());
			UniversalAnalytics.gua.addEventValue(princessLevel);
		}

		{
			UniversalAnalytics.gua.addEventCategory("Reset");
			UniversalAnalytics.gua.addEventAction("Reset");
			UniversalAnalytics.gua.addEventLabel(resetCount.ToString());
			UniversalAnalytics.gua.addEventValue(resetCount);
		}

		{
			UniversalAnalytics.gua.addEventCategory("PlayTime");
			UniversalAnalytics.gua.addEventAction("TotalPlayTime");
			UniversalAnalytics.gua.addEventLabel(playTimeInSecs.ToString());
			UniversalAnalytics.gua.addEventValue(playTimeInSecs);
		}

		{
			UniversalAnalytics.gua.addEventCategory("Boosts");
			UniversalAnalytics.gua.addEventAction("Total Boosts Used");
			UniversalAnalytics.gua.addEventValue(m_QuickBoostsUsed);
			UniversalAnalytics.gua.addEventAction("Ad Free");
			UniversalAnalytics.gua.addEventLabel(GetAFB() ? "Has Ad Free" : "Ads Version");
			UniversalAnalytics.gua.addEventValue(GetAFB() ? 1 : 0);
		}
		
		{
			if(m_AnalyticsVersion >= 2) {
				UniversalAnalytics.gua.addEventAction("ActiveDaysSinceInstall");
				UniversalAnalytics.gua.addEventLabel(m_ActiveDaysSinceInstall.ToString());
				UniversalAnalytics.gua.addEventValue(m_ActiveDaysSinceInstall);

				UniversalAnalytics.gua.addEventAction("DaysSinceInstall");
				UniversalAnalytics.gua.addEventLabel(totalDaysActive.ToString());
				UniversalAnalytics.gua.addEventValue(totalDaysActive);
			}
		}

		UniversalAnalytics.gua.sendHit();
	}

	/// <summary>
	/// Reports homestead completion to both Unity Analytics and Universal Analytics.
	/// </summary>
	public static void HomesteadComplete() {
		UnityEngine.Analytics.Analytics.CustomEvent("HomesteadComplete", new Dictionary<string, object>());
		
		// GUA version
		UniversalAnalytics.gua.beginHit(GoogleUniversalAnalytics.HitType.Event);
		UniversalAnalytics.gua.addScreenName("Homestead");
		UniversalAnalytics.gua.addEventCategory("Buildout");
		UniversalAnalytics.gua.addEventAction("HomesteadComplete");
		UniversalAnalytics.gua.addEventLabel("HomesteadComplete");
		UniversalAnalytics.gua.sendHit();
	}
	
	/// <summary>
	/// Replaces all scheduled notifications with a production-stop alert, sent only when buildings
	/// are automated, and a princess alert, sent only after the first visit. Nothing is scheduled
	/// without an active game or when notifications are switched off in the options.
	/// </summary>
	void ScheduleNotifications() {
		if(!HasActiveGame()) {
			return;
		}
		
		CancelAllNotifications();

		// Bail if notifications are disabled
		if(!OptionsMenu.AllowNotifications()) {
			return;
		}

		// Calculate the total production rate to determine when production would stop (storage full)
		float productionPerSecond = 0f;
		// The net production per second summed across all locations decides how soon storage
		// fills.
		foreach(Location location in m_AllLocations) {
			productionPerSecond += location.GetNetProductionRatio();
		}
		
		float timeBeforeStorageFullStop = -1;
		
		// Stays -1 when production is zero or negative, meaning storage never fills.
		if(productionPerSecond > 0f) {
			int spaceInStorage = GetStorage() - (int) GetStorageUsage();
			// Example: 500 free units at 0.1 per second fill in 5,000 seconds.
			timeBeforeStorageFullStop = spaceInStorage / productionPerSecond;
		}
		
		// Production stop notification, only needed if buildings are automated, otherwise everything will get
		// used up normally.
		if(m_BuildingsAutomated > 0) {
							
			float timeBeforeProductionStop = Database.Instance.GetAutomationDurationInSecs();
			// The earlier of storage-full and automation end triggers the alert; the storage-full
			// time is raised to at least one hour, and the automation end to at least two hours.
			if(timeBeforeStorageFullStop > 0f && timeBeforeStorageFullStop < timeBeforeProductionStop) {
				// No earlier than 1 hour away
				int seconds = (int) Mathf.Max(timeBeforeStorageFullStop, 60*60);
				AddNotification(seconds, Localization.Get("Notification_ProductionStopped_Heading"), 
					Localization.Get("Notification_ProductionStopped_Message"), (int) Database.Notifications.ProductionStopped);
			}
			else {
				// No earlier than 2 hours away
				int seconds = (int) Mathf.Max(timeBeforeProductionStop, (60*60) * 2);
				AddNotification(seconds, Localization.Get("Notification_ProductionStopped_Heading"), 
					Localization.Get("Notification_ProductionStopped_Message"), (int) Database.Notifications.ProductionStopped);
			}
		}
		
		{
			int secondsUntilPrincessShowsUp = m_DailyPunchCard.GetTimeUntilNextVisitInSeconds();
			// Level 0 sets a one-day delay, but the alert below is only sent for levels above 0.
			if(m_DailyPunchCard.GetPrincessLevel() == 0) {
				secondsUntilPrincessShowsUp = 1 * 24 * 60 * 60;
			}

			// But not less than 30 minutes
			secondsUntilPrincessShowsUp = Mathf.Max(secondsUntilPrincessShowsUp, 30*60);
			
			// When we have at least one visit
			if(m_DailyPunchCard.GetPrincessLevel() > 0) {
				AddNotification(secondsUntilPrincessShowsUp, Localization.Get("Notification_Princess_Heading"), 
					Localization.Get("Notification_Princess_Message"), (int) Database.Notifications.PrincessAlert);
			}
		}
	}
	
	void InitializeNotifications() {
	}
	
	/// <summary>
	/// Schedules a notification with the app icon, a bell and a fixed blue accent colour; id is not
	/// passed to the notification call.
	/// </summary>
	private void AddNotification(int seconds, string header, string text, int id) {
		
		Color col = new Color(0f,0.6f,1f);
		
		NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(seconds), header, text, col, NotificationIcon.Bell);
	}
	
	void CancelAllNotifications()
	{
		NotificationManager.CancelAll();
	}
	
	/// <summary>
	/// Quitting saves in the same way as pausing, unless a reset turned saving off.
	/// </summary>
	void OnApplicationQuit() {
		if(m_SaveOnQuit && m_IsActivelyPlaying) {
			SaveGame_Full();
		}
	}
	
	/// <summary>
	/// Focus changes drive the pause flag. Regaining focus with an active game starts a catch-up
	/// for the time away unless one is already running, and losing focus saves so that time is
	/// measured from that moment.
	/// </summary>
	void OnApplicationFocus(bool hasFocus) {
		m_Paused = !hasFocus;
		
		if (hasFocus) {
			if(DebugLabel != null) {
				DebugLabel.text += "Regained Focus\n";
			}
			
			if(m_IsActivelyPlaying && !CatchupHandle.IsRunning) {
				ContinueGame();
			}
		}
		else {
			if(DebugLabel != null) {
				DebugLabel.text += "Lost Focus\n";
			}
			
			if(m_SaveOnQuit && m_IsActivelyPlaying) {
				SaveGame_Full();
			}
		}
	}
	
	public float GetStorageModifier() {
		// Homestead level 0 gives 1.1 and level 4 gives 1.5.
		return 1 + (m_Homestead.GetCurrentLevel() + 1) * 0.1f;
	}
	
	/// <summary>
	/// Price of the next storage extension. The extension count n = 1 + (m_Storage − 100) /
	/// m_StoragePerExtension picks a price from the table for n up to 8; for example, 300 storage
	/// at 100 per extension gives n = 3 and 10 × 450 = 4,500 before the boost modifier and
	/// rounding.
	/// </summary>
	public uint GetStoragePrice() {
		int numModifier = 1 + (m_Storage - 100) / m_StoragePerExtension;
		// Storage below the base gives n below 1, which is logged and treated as the first
		// extension.
		if(numModifier < 1) {
			Debug.LogError("n is " +numModifier + " m_Storage " + m_Storage + " m_StoragePerExtension " + m_StoragePerExtension);
			numModifier = 1;
		}

		// Boost: Reduce the price of storage extensions
		float storageMod = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.StoragePrices, Database.LocationTypes.None, false);

		// I want a damped lerp between 175 and 7500 where the curve follows the values in the
		// first component's price list up to that item (numModifier - 1) then use an asymptotic
		// function afterwards (player gains about 1K per extension later on).
		int[] steps = new int[] { 175, 275, 450, 1000, 3000, 4500, 6000, 7500 };
		if(numModifier <= steps.Length) {
			int priceF = 10 * steps[ numModifier - 1];
			return (uint) Database.RoundPrice(Mathf.RoundToInt(priceF * storageMod), true);
		}
		else {
			int stepsBeforeAsymptotic = 1000;
			// From the ninth extension on, a = 10 × (7500 − 6000) = 15,000 and b = 75,000 + 15,000
			// + 1,000 = 91,000.
			int a = 10 * (steps[steps.Length - 1] - steps[steps.Length - 2]);
			int b = 10 *  steps[steps.Length - 1] + a + stepsBeforeAsymptotic;

			// Asymptotic function
			var factor = (numModifier - (steps.Length + 1)) / 2.0F;
			var step = (numModifier - (steps.Length + 1));
			// Each further extension adds a + 1,000 = 16,000 plus a growing 1,000-per-step term: n
			// = 9 gives 91,000, n = 10 gives 108,000 and n = 11 gives 126,000, all before the
			// boost modifier and rounding.
			var f = b + ((numModifier - (steps.Length + 1) + 1) * factor) * stepsBeforeAsymptotic + (step * (a + stepsBeforeAsymptotic));

			return (uint) Database.RoundPrice(Mathf.RoundToInt(f * storageMod), true);
		}
	}

	public void BuyStorage() {
		// The price is taken before m_Storage grows, because it depends on the current extension
		// count.
		ulong priceToPay = GetStoragePrice();

		m_Storage = m_Storage + m_StoragePerExtension;
		m_Money = m_Money - priceToPay;
		UnityEngine.Analytics.Analytics.CustomEvent("StorageSize", new Dictionary<string, object> {
			{ "storage", m_Storage }
		});
		// Refreshes immediately instead of going through the debounce timer.
		RefreshMoneyAndStorage_Internal();

		SaveGameSoon();
	}
	
	public bool IsStorageFull() {
		return m_StorageUsed >= GetStorage();
	}
	
	/// <summary>
	/// Adds the sale price times count to money and count to the sold total, then removes the units
	/// from storage through AddProduct.
	/// </summary>
	public void SellProduct(Database.Products product, uint count) {
		ulong price = Database.Instance.GetProductSalePrice(product);
		m_Money += price * count;
		
		m_ProductsSold[(int) product] += (int) count;
		
		AddProduct(product, -(int) count);

		SaveGameSoon();
	}

	/// <summary>
	/// Deducts the building price, then adds the new building and saves it immediately.
	/// </summary>
	public void BuyBuilding(Database.LocationTypes location) {
		m_Money -= (ulong) Database.Instance.GetBuildingPrice(location);
		AddNewSlot(location);
		
		RefreshMoneyAndStorage();
		
		SaveGameSoon();
	}
	
	/// <summary>
	/// Arms the debounce timer only when idle, so repeated calls within 0.5 seconds lead to one
	/// refresh from Update.
	/// </summary>
	private void RefreshMoneyAndStorage() {
		if(m_RefreshMoneyAndStorageTimer <= 0f) {
			m_RefreshMoneyAndStorageTimer = 0.5f;
		}
	}
	
	private void RefreshMoneyAndStorage_Internal() {
		if(!m_NoScreenUpdate) {
		}

		// Back to idle, so the next request can arm the timer again.
		m_RefreshMoneyAndStorageTimer = -1f;
	}
	
	private void UpdateLocationStats() {
		if(!m_NoScreenUpdate) {
			// Asks the current screen for a LocationScreen; GetComponent returns null when another
			// screen is showing.
			LocationScreen ls = ScreenSystem.GetCurrentScreen().GetComponent<LocationScreen>();
			if(ls != null) {
				ls.UpdateLocationStats();
			}
		}
	}
	
	public void AddAutomation(Database.LocationTypes location) {
		uint price = Database.Instance.GetAutomationPrice(location);
		m_Money -= price;
		// Money and the automation count are copied into the SaveGame structure at once; this
		// method does not call Save itself.
		SaveGame.saveGame.playerData_HighFrequency.m_Money = m_Money;

		m_BuildingsAutomated = m_BuildingsAutomated + 1;
		SaveGame.saveGame.playerData_LowFrequency.m_BuildingsAutomated = m_BuildingsAutomated;
		TipsManagement.Instance.OnBuildingAutomated();

		RefreshMoneyAndStorage();
		UpdateLocationStats();
		
		SaveGameSoon();
	}
	
	public int GetBuildingsAutomated() {
		return m_BuildingsAutomated;
	}

	public void ReceiveInvestment(uint amount) {
		m_Money += amount;
		RefreshMoneyAndStorage();
	}
	
	/// <summary>
	/// Base products count as owned without a purchase.
	/// </summary>
	public bool HasRecipe(Database.Products product) {
		if(IsBaseProduct(product)) {
			return true;
		}
		
		if(m_OwnedRecipes.Contains(product)) {
			return true;
		}
		
		return false;
	}

	public static bool IsBaseProduct(Database.Products product) {
		if(product == Database.Products.Logs)			{ return true; }
		if(product == Database.Products.Grain)			{ return true; }
		if(product == Database.Products.Coal)			{ return true; }
		if(product == Database.Products.Metal)			{ return true; }
		if(product == Database.Products.MetalParts)		{ return true; }
		if(product == Database.Products.Salt)	{ return true; }
		if(product == Database.Products.Pot)	{ return true; }
		if(product == Database.Products.Fabric) { return true; }
				
		return false;
	}
	
	/// <summary>
	/// Adds the recipe to the owned list before deducting money; the recipe reaches the save
	/// through HasRecipe at the next full save.
	/// </summary>
	public void BuyRecipe(Database.Products product) {
		m_OwnedRecipes.Add(product);
		
		m_Money -= Database.Instance.GetProductRecipePrice(product);

		UnityEngine.Analytics.Analytics.CustomEvent("BoughtRecipe_" + product.ToString(), new Dictionary<string, object>());

		RefreshMoneyAndStorage();
		
		SaveGameSoon();
	}
	
	/// <summary>
	/// Treats the saved money as the value to change. The live amount is copied in first when
	/// playing, a removal larger than the balance leaves 0, and the result is copied back and
	/// saved.
	/// </summary>
	public void DEBUG_AddMoney(int iMoney) {
		// Pull current money
		if(m_IsActivelyPlaying) {
			SaveGame.saveGame.playerData_HighFrequency.m_Money = m_Money;
		}

		if(iMoney > 0) {
			SaveGame.saveGame.playerData_HighFrequency.m_Money += (uint) iMoney;
		}
		else {	
			uint amount = (uint) Mathf.Abs(iMoney);
			if(amount <= SaveGame.saveGame.playerData_HighFrequency.m_Money) {
				SaveGame.saveGame.playerData_HighFrequency.m_Money -= amount;
			}
			else {
				SaveGame.saveGame.playerData_HighFrequency.m_Money = 0;
			}
		}

		if(m_IsActivelyPlaying) {
			m_Money = SaveGame.saveGame.playerData_HighFrequency.m_Money;
		}
		SaveGame.saveGame.playerData_HighFrequency.Save ();

		RefreshMoneyAndStorage();
	}

	/// <summary>
	/// Removes all saved data and restarts the game
	/// </summary>
	public void DEBUG_ResetAll() {
		// Resets to defaults, saves and reloads scene 0 without preserving anything.
		SaveGame.saveGame.Reset ();
		SaveGame.saveGame.SaveAll ();
		SceneManager.LoadScene(0);
	}
	
	/// <summary>
	/// Deducts the price and saves ownership at once, then creates the Location with its first
	/// building and saves its data, so the purchase is written without waiting for a full save.
	/// </summary>
	public void BuyLocation(Database.LocationTypes department) {
		m_Money -= (ulong) Database.Instance.GetLocationPrice(department);

		// Save with new wrapper
		SaveGame.saveGame.playerData_HighFrequency.m_Money = m_Money;
		SaveGame.saveGame.playerData_LowFrequency.m_LocationOwned [(int)department] = true;
		SaveGame.saveGame.playerData_HighFrequency.Save ();
		SaveGame.saveGame.playerData_LowFrequency.Save ();

		// CreateLocation registers the object, which GetLocation needs on the next line.
		CreateLocation(department);
		Location loc = GetLocation(department);
		loc.AddNewBuilding();

		// Save with new wrapper
		loc.Save( SaveGame.saveGame.locationData[(int)department]);
		SaveGame.saveGame.locationData[(int)department].Save ();
		
		TipsManagement.Instance.OnBuyLocation(department);
		RefreshMoneyAndStorage();
		
		SaveGameSoon();
	}

	/// <summary>
	/// Only a verified net connection counts as online.
	/// </summary>
	public bool AreWeOnline() {
		return m_InternetReachability.status == InternetReachabilityVerifier.Status.NetVerified;
	}

	/// <summary>
	/// Checks one unlock requirement. Quest requirements pass when the quest is done or
	/// grandfathered, and count requirements pass at or above m_Value, so 5 boosts used meets a
	/// minimum of 5. Any type not handled here passes.
	/// </summary>
	public bool AreRequirementsMet(BoostBase.SRequirement requirement) {
		if(requirement.m_Requirement == BoostBase.RequirementType.None)
			return true;

		switch(requirement.m_Requirement) {
			case BoostBase.RequirementType.HaveDepartment:
				return OwnsLocation(requirement.m_Department);

			case BoostBase.RequirementType.HaveRecipe:
				return HasRecipe(requirement.m_Product);

			case BoostBase.RequirementType.QuestCompleted:
				if(requirement.m_Quest == null)
					return true; // Should not happen, just in case
				return requirement.m_Quest.GetQuestState() == Quest.QuestState.Grandfathered
					|| requirement.m_Quest.GetQuestState() == Quest.QuestState.Done;

			case BoostBase.RequirementType.MinQuickBoostsUsed:
				int boots = GetUsedQuickBoostCount();
				if(boots >= requirement.m_Value) {
					return true;
				}
				return false;

			case BoostBase.RequirementType.MinTreasureChestsFound:
				int chests = GetTreasureChestFoundCount();
				if(chests >= requirement.m_Value) {
					return true;
				}
				return false;

			case BoostBase.RequirementType.MinAutomationCount:
				int automations = GetBuildingsAutomated();
				if(automations >= requirement.m_Value) {
					return true;
				}
				return false;
		}
		
		// Bad requirement found, defaulting to available
		return true;
	}
	
	public int GetProductSold(Database.Products product) {
		return m_ProductsSold[(int) product];
	}

	public int GetTotalPlayTimeInSecs() {
		return (int) m_TotalPlayTime;
	}
	
	public int GetTotalResetCount() {
		return m_GameResetCounter;
	}
	
	public int GetPlayTimeSinceLastResetInSecs() {
		return (int) m_PlayTimeSinceLastReset;
	}
	
	public bool IsInMainMenu() {
		return m_IsInMainMenu;
	}
	
	public void CompletedBoostAd() {
		m_QuickBoostsUsed ++;
		Database.Instance.UpdateQuestProgess();
		m_QuestUpdateTimer = 2f; // Delay because it takes 1-2s for ad to close and we don't want people to get rewarded twice

		UnityEngine.Analytics.Analytics.CustomEvent("Ad_Completed", new Dictionary<string, object>());
	}
	
	public void BoostAdFailed(string reason) {
	}
	
	public int GetUsedQuickBoostCount() {
		return m_QuickBoostsUsed;
	}
	
	/// <summary>
	/// The count is saved immediately rather than waiting for the next autosave.
	/// </summary>
	public void TreasureChestOpened() {
		m_TreasureChestOpenedCount ++;
		SaveGame.saveGame.playerData_LowFrequency.m_TreasureChestOpenedCount = m_TreasureChestOpenedCount;
		SaveGame.saveGame.playerData_LowFrequency.Save();
	}
	
	public int GetTreasureChestFoundCount() {
		return m_TreasureChestOpenedCount;
	}

	/// <summary>
	/// Ad-free players get 4 quick-boost slots; everyone else gets 1 plus any unlocked extras.
	/// </summary>
	public int GetQuickBoostSlotCount() {
		if(GetAFB()) {
			return 4;
		}

		return 1 + Instance.m_BoostsAndUpgrades.GetExtraQuickBoostSlots();
	}
	
	/// <summary>
	/// The open flag is first read from the menu's actual active state, so it cannot drift from the
	/// hierarchy; Init runs only when opening.
	/// </summary>
	public void ToggleOptionsMenu() {
		m_OptionsMenuOpen = m_OptionsMenu.gameObject.activeInHierarchy;
		m_OptionsMenu.gameObject.SetActive(!m_OptionsMenuOpen);
		m_OptionsMenuOpen = !m_OptionsMenuOpen;
		if(m_OptionsMenuOpen) m_OptionsMenu.Init();
	}
	
	/// <summary>
	/// Linear search of the instantiated locations; returns null for default or unowned types.
	/// </summary>
	public Location GetLocation(Database.LocationTypes location) {
		foreach(Location script in m_AllLocations) {
			if(script.GetLocationType() == location) {
				return script;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Formats seconds as "HHh MMm SSs" and omits leading zero units: 3,725 seconds gives "01h 02m
	/// 05s", 65 gives "01m 05s" and 5 gives "05s". Negative input uses its absolute value. Results
	/// are cached in static fields shared by all callers.
	/// </summary>
	public static string FormatTimeString(float timeInSecs, bool roundUpSecs = false) {
		if(timeInSecs < 0) {
			timeInSecs = -timeInSecs;
		}

		// Builds the strings "00" to "60" once, so common values need no number formatting.
		if(numbersAsString.Count == 0) {
			for(int i = 0; i < 61; i++) {
				numbersAsString.Add(i.ToString("00"));
			}
		}
		
		// With roundUpSecs, 4.2 seconds shows as 5; otherwise it rounds to 4.
		int timeInSecsInt = roundUpSecs ? Mathf.CeilToInt(timeInSecs) : Mathf.RoundToInt(timeInSecs);
		if(timeInSecsInt < 0) {
			timeInSecsInt = 0;
		}

		// A call landing on the same whole second as the previous one returns the cached string.
		if(lastTimeInSecs == timeInSecsInt) {
			return lastString;
		}

		lastTimeInSecs = timeInSecsInt;

		int hours = Mathf.FloorToInt(timeInSecsInt / 3600);
		timeInSecsInt -= hours * 3600;
		
		int mins = Mathf.FloorToInt(timeInSecsInt / 60);
		
		timeInSecsInt -= mins * 60;
		
		int secs = timeInSecsInt;

		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		// Parts of 61 or more, possible only for hours, fall back to direct formatting; for
		// example, 100 hours gives "100h 00m 00s".
		if(hours >= numbersAsString.Count || mins >= numbersAsString.Count || secs >= numbersAsString.Count) {
			stringBuilder.Append(
				(hours > 0 ? hours.ToString("00") + "h " : string.Empty) + 
				((mins > 0 || hours > 0) ? mins.ToString("00") + "m " : string.Empty) +
				secs.ToString("00") + "s") ;
		}
		else {
			if(hours > 0) {
				stringBuilder.AppendFormat("{0}h ", numbersAsString[hours]);
			}

			if(mins > 0 || hours > 0) {
				stringBuilder.AppendFormat("{0}m ", numbersAsString[mins]);
			}

			stringBuilder.AppendFormat("{0}s", numbersAsString[secs]);
		}

		lastString = stringBuilder.ToString();
		return lastString;
	}
	
	/// <summary>
	/// Builds short money text. With accessibility on, English and German amounts over 999 are
	/// written out in words and other languages use the locale format; ignoreAccessibility skips
	/// that and gives plain grouped digits. Otherwise amounts are shortened to one decimal:
	/// 1,234,567 gives "1.2" plus the localized million suffix, 250,000 gives "250.0" plus the
	/// thousand suffix, and amounts below 100,000 keep all their digits.
	/// </summary>
	public static string FormatMoneyString(ulong money, bool ignoreAccessibility = false) {
		string formattedString;
		if(UAP_AccessibilityManager.IsEnabled() && !ignoreAccessibility) {
			if(Localization.language == "English" && money > 999) {
				return  HumanFriendlyInteger.IntegerToWritten(money);
    		}
    		else if(Localization.language == "German" && money > 999) {
    			return HumanFriendlyInteger.IntegerToWritten_German(money);
    		}
    		else {
    			// Not implemented for language in accessibility version or is not needed so use normal output
    			return UAP_AccessibilityManager.FormatNumberToCurrentLocale(money);
    		}
		}
		else {
			if(UAP_AccessibilityManager.IsEnabled()) {
				// Default for blind people before adding language-specific number format
				formattedString = string.Format("{0:n0}", money);
			}
			else {
				// Trillions: 1,500,000,000,000 / 100,000,000,000 = 15, and 15 / 10 = 1.5; the
				// suffix is " B" in milliard languages and " T" otherwise.
				if(money >= 1000000000000) {
					formattedString = string.Format("{0:n1}", Mathf.RoundToInt(money / 100000000000f) / 10f);
					if(IsBillionAMilliard()) {
						formattedString += " B";
					}
					else {
						formattedString += " T";
					}
				}
				else if(money >= 1000000000) {
					// Billions use " Mrd" in milliard languages and " B" elsewhere.
					formattedString = string.Format("{0:n1}", Mathf.RoundToInt(money / 100000000f) / 10f);
					if(IsBillionAMilliard()) {
						formattedString += " Mrd";
					}
					else {
						formattedString += " B";
					}
				}
				else if(money >= 1000000) {
					formattedString = string.Format("{0:n1}", Mathf.RoundToInt(money / 100000f) / 10f);
					formattedString += " " + Localization.Get("Million_Short");
				}
				else if(money >= 100000) {
					formattedString = string.Format("{0:n1}", Mathf.RoundToInt(money / 100f) / 10f);
					formattedString += " " + Localization.Get("Thousand_Short");
				}
				else {
					formattedString = string.Format("{0:n0}", money);
				}
			}
		}
		return formattedString;
	}
	
	/// <summary>
	/// In these three languages a thousand million is a milliard, which moves the B and T suffixes
	/// up one step.
	/// </summary>
	private static bool IsBillionAMilliard() {
		return Localization.language == "German" || Localization.language == "French" || Localization.language == "Italian";
	}
	
	public static string FormatNumberString(int number) {
		return FormatMoneyString((ulong) number);
	}

	/// <summary>
	/// 200 gold times the instant-money boost modifier, rounded; a modifier of 1.5 gives 300.
	/// </summary>
	public uint GetBagOfGoldBoostValue() {
		uint moneyGiven = 0;

		// Boost!
		float moneyBoost = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.InstantMoney, Database.LocationTypes.None, false);
		// L Multiplier
		moneyGiven = (uint) Mathf.RoundToInt((200f) * moneyBoost);

		return moneyGiven;
	}

	public void PrincessBlowKiss() {
		if(m_PrincessAnimator != null) {
			m_PrincessAnimator.SetTrigger("BlowKiss");
		}
	}
	
	public static void MoreGamesScreenOpened() {
		UnityEngine.Analytics.Analytics.CustomEvent("MoreGamesScreenOpened", new Dictionary<string, object>());
		
		// GUA version
		UniversalAnalytics.gua.beginHit(GoogleUniversalAnalytics.HitType.Event);
		UniversalAnalytics.gua.addScreenName("MoreGames");
		UniversalAnalytics.gua.addEventAction("Screen_Opened");
		UniversalAnalytics.gua.sendHit();
	}
	
	public static void MoreGamesVisitAssetStore() {
		UnityEngine.Analytics.Analytics.CustomEvent("MoreGamesVisitAssetStore", new Dictionary<string, object>());
		
		// GUA version
		UniversalAnalytics.gua.beginHit(GoogleUniversalAnalytics.HitType.Event);
		UniversalAnalytics.gua.addScreenName("MoreGames");
		UniversalAnalytics.gua.addEventAction("Visit_AssetStore");
		UniversalAnalytics.gua.sendHit();
	}

   /// <summary>
   /// Reports the boost id and the current total of used boosts; that total is increased separately
   /// in CompletedBoostAd.
   /// </summary>
   public void QuickBoostActivated (QuickBoost quickBoost) {
		TipsManagement.Instance.OnPlayerUsedBoost ();

		UnityEngine.Analytics.Analytics.CustomEvent("QuickBoostActivated", new Dictionary<string, object> {
			{ "boostID", quickBoost.m_ID },
			{ "boostsUsed", m_QuickBoostsUsed }
		});
	}
	
	/// <summary>
	/// Does nothing when ad-free is already stored. With a game running it unlocks all boost slots,
	/// disables the slot quests and refreshes an open quests screen at once. The flag is stored in
	/// every case, and LoadGame disables the quests for games loaded later.
	/// </summary>
	public static void OnAdFreeBoostsPurchased() {
		if(GetAFB()) {
			return;
		}

		if(Instance.m_IsActivelyPlaying) {

			Instance.m_BoostsAndUpgrades.UnlockAllBoostSlots();

			Database.Instance.DeactivateBoostSlotQuests();

			GameObject go = ScreenSystem.GetCurrentScreen();
			if(go != null) {
				QuestsScreen qs = go.GetComponent<QuestsScreen>();
				if(qs != null) {
					qs.EnableAllBoostButtons();
				}
			}

			// GUA version
			if(Instance.m_AnalyticsVersion >= 2) {
				UniversalAnalytics.gua.beginHit(GoogleUniversalAnalytics.HitType.Event);
				UniversalAnalytics.gua.addScreenName("Ad Free Purchased");
				UniversalAnalytics.gua.addEventCategory("Stats");
				UniversalAnalytics.gua.addEventAction("Boosts Used");
				UniversalAnalytics.gua.addEventValue(Instance.m_QuickBoostsUsed);
				UniversalAnalytics.gua.sendHit();
			}
		}
		
		SaveGame.saveGame.playerData_LowFrequency.m_AdFree = 1;
		SaveGame.saveGame.playerData_LowFrequency.Save();
	}
	
	/// <summary>
	/// Ad-free means the stored flag is exactly 1.
	/// </summary>
	public static bool GetAFB() {
		return SaveGame.saveGame.playerData_LowFrequency.m_AdFree == 1;
	}

	public bool HasRefreshAllUnlockedForLocation(Database.LocationTypes location) {
		return m_BoostsAndUpgrades.HasRefreshAllUnlocked(location);
	}

	public void SetNotificationsAllowed(bool allowed) {
		m_NotificationsAllowed = allowed;
	}
	
	/// <summary>
	/// Reports m_NoScreenUpdate, which is true only while ticks are replayed, not for the whole
	/// catch-up coroutine or its closing screen.
	/// </summary>
	public bool IsCatchingUp() {
		return m_NoScreenUpdate;
	}
}
