/*
 * Shows one tutorial page, chosen by ID, under a matching header and slides the window away when
 * closed. Init sizes the container to about half the UI root height, pins it vertically and
 * activates the page; Close starts a downward tween and TweenDone asks ScreenSystem to hide the
 * window. Closing the world map tutorial also shows a help arrow on the map view pointing at the
 * Lumberyard.
 */
using UnityEngine;

public class TutorialWindow : MonoBehaviour
{
	/// <summary>
	/// Targets for help arrows; Lumberyard is pinned to 1 and the following members count up from
	/// it to 10.
	/// </summary>
	public enum EHelpArrowTargetId
	{
		None,
        Lumberyard = 1,
        LumberyardFirstBuilding,
        LumberyardFirstProduct,
        LumberyardBuildingInfoOKButton,
        LumberyardBuildingInfoAutomateButton,
        LumberyardFirstBuildingManualButton,
        Market,
        Castle,
        CastleBoostButton,
        BackButton
    }

	public TweenPosition m_ClosingTween;

	public UIWidget m_MainContainer;

	public UILabel m_Header;

	private TutorialWindow.ETutorialID m_ID;

	[Header("Content Pages")]
	public GameObject m_Tut_01_WorldMap;

	public GameObject m_Tut_02_SelectLogs;

	public GameObject m_Tut_03_ManualProduction;

	public GameObject m_Tut_04_FirstSell;

	public GameObject m_Tut_05_Automate;

	public void Init(TutorialWindow.ETutorialID id)
	{
		this.m_ID = id;
		// For an active height of 1080 this gives 1080 / 2.05 ≈ 526.8, cast down to 526.
		this.m_MainContainer.height = (int)(ScreenSystem.GetUIRoot().activeHeight / 2.05f);
		Vector3 position = this.m_MainContainer.transform.position;
		// Sets the world-space y, not the local position.
		position.y = 0.1f;
		this.m_MainContainer.transform.position = position;
		// Each ID is tested separately; None, Tut_06_Boosts and Tut_07_SpeedUpAutomation match no
		// branch and leave header and pages as they were.
		if (id == TutorialWindow.ETutorialID.Tut_01_WorldMap)
		{
			this.m_Header.text = Localization.Get("Welcome", true);
			NGUITools.SetActive(this.m_Tut_01_WorldMap, true);
		}
		if (id == TutorialWindow.ETutorialID.Tut_02_SelectLogs)
		{
			this.m_Header.text = Localization.Get("Lumberyard", true);
			NGUITools.SetActive(this.m_Tut_02_SelectLogs, true);
		}
		if (id == TutorialWindow.ETutorialID.Tut_03_ManualProduction)
		{
			this.m_Header.text = Localization.Get("Lumberyard", true);
			NGUITools.SetActive(this.m_Tut_03_ManualProduction, true);
		}
		if (id == TutorialWindow.ETutorialID.Tut_04_FirstSell)
		{
			this.m_Header.text = Localization.Get("SellProducts", true);
			NGUITools.SetActive(this.m_Tut_04_FirstSell, true);
		}
		if (id == TutorialWindow.ETutorialID.Tut_05_Automate)
		{
			this.m_Header.text = Localization.Get("Automate_Building", true);
			NGUITools.SetActive(this.m_Tut_05_Automate, true);
		}
	}

	public void Close()
	{
		if (this.m_ID == TutorialWindow.ETutorialID.Tut_01_WorldMap)
		{
			TipsManagement.Instance.ShowHelpArrow(ScreenSystem.ScreenId.MapView, TutorialWindow.EHelpArrowTargetId.Lumberyard, TutorialWindow.ETutorialID.Tut_01_WorldMap, true);
		}
		// The target is twice the screen height downward, e.g. −2160 for a 1080-pixel screen; the
		// tween's start point is left as set.
		this.m_ClosingTween.to.y = - Screen.height * 2f;
		this.m_ClosingTween.enabled = true;
		this.m_ClosingTween.ResetToBeginning();
		this.m_ClosingTween.PlayForward();
	}

	public void TweenDone()
	{
		ScreenSystem.ShowTutorialWindow(false, TutorialWindow.ETutorialID.None);
	}

	public enum ETutorialID
	{
		None,
		Tut_01_WorldMap,
		Tut_02_SelectLogs,
		Tut_03_ManualProduction,
		Tut_04_FirstSell,
		Tut_05_Automate,
		Tut_06_Boosts,
		Tut_07_SpeedUpAutomation
	}
}
