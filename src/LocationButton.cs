/*
 * Map button for one location that shows buy or enter controls depending on ownership and polls a
 * status icon. UpdateLocationState reads ownership and toggles the buttons, the name and the icon.
 * While the location is owned, Update checks every 0.15 s and shows the icon for full storage in
 * the city, a punchable card at the princess after seven minutes of play, an available boost at
 * the castle, or production errors elsewhere. PlayUnlockFX spawns a particle effect on the button,
 * and OnDisable destroys it.
 */
using UnityEngine;

public class LocationButton : MonoBehaviour
{
	public UISprite m_LocationTexture;
	public UILabel m_LocationName;
	public Database.LocationTypes m_Location;
	
	/// <summary>
	/// Taken from the buy button the first time the state is updated, then reused.
	/// </summary>
	UAP_BaseElement m_BuyLocationButton_Access;

	public UIButton m_BuyLocationButton;
	public UIButton m_EnterLocationButton;

	/// <summary>
	/// Cached ownership that Update reads; it only changes when UpdateLocationState runs again.
	/// </summary>
	bool m_PlayerOwnsLocation = false;
	public GameObject m_StatusIcon;

	public TweenAlpha m_UnlockFadeTween;
	GameObject m_UnlockFX;

	float m_StatusTimer = 0.15f;
	
	//----------------------------------

	public void UpdateLocationState()
	{
		m_PlayerOwnsLocation = Gameplay.Instance.OwnsLocation( m_Location );
		

		if(m_BuyLocationButton != null)
		{
			if(m_BuyLocationButton_Access == null)
			{
				m_BuyLocationButton_Access = m_BuyLocationButton.GetComponent<UAP_BaseElement>();
			}
			if(!m_PlayerOwnsLocation)
			{
				// Screen reader text is the name plus a not-owned notice; it is not rewritten once
				// the location is owned, because the button is hidden then.
				m_BuyLocationButton_Access.m_Text = m_LocationName.text +": "+Localization.Get("Accessibility_YouDontOwnThisProperty");
			}
			
			NGUITools.SetActive( m_BuyLocationButton.gameObject, !m_PlayerOwnsLocation );
		}
		if(m_EnterLocationButton != null)
		{
			NGUITools.SetActive( m_EnterLocationButton.gameObject, m_PlayerOwnsLocation );
		}
		NGUITools.SetActive( m_LocationName.gameObject, m_PlayerOwnsLocation );

		
		
		if(m_StatusIcon != null)
		{
			// The icon is hidden here, and Update shows it again on a later check if needed.
			NGUITools.SetActive( m_StatusIcon.gameObject, false );
		}
	}

	public void Update()
	{
		//update every fraction of a second
		m_StatusTimer -= Time.deltaTime;
		// At 60 fps about nine frames pass between checks.
		if(m_StatusTimer < 0)
		{
			m_StatusTimer = 0.15f;
			
			if(m_PlayerOwnsLocation)
			{
				if(m_Location == Database.LocationTypes.City)
				{
					if(m_StatusIcon != null)
					{
						NGUITools.SetActive( m_StatusIcon.gameObject, Gameplay.Instance.IsStorageFull() );
					}
				}
				else if (m_Location == Database.LocationTypes.Princess)
				{
					if(m_StatusIcon != null)
						if(Gameplay.Instance != null)
							if(Gameplay.Instance.GetTotalPlayTimeInSecs() > (60 * 7))
					{
						NGUITools.SetActive( m_StatusIcon.gameObject, Gameplay.Instance.m_DailyPunchCard.CanBePunched() );
					}
				}
				else if (m_Location == Database.LocationTypes.Castle)
				{
					if(m_StatusIcon != null)
					{
						NGUITools.SetActive( m_StatusIcon.gameObject, Gameplay.Instance.m_BoostsAndUpgrades.IsBoostAvailable() );
					}
				}
				else if (m_Location == Database.LocationTypes.None || m_Location == Database.LocationTypes.Homestead)
				{
					// None and Homestead have no status to show.
					return;
				}
				else
				{
					if ( Gameplay.Instance.GetLocation( m_Location ) == null ||
					    Gameplay.Instance == null ||
					    m_StatusIcon == null)
					{
						// This error is logged on every 0.15 s check while the lookup keeps
						// failing.
						Debug.LogError("Could not query production location for " + m_Location);
					}
					else
					{
						NGUITools.SetActive( m_StatusIcon, Gameplay.Instance.GetLocation( m_Location ).HasProductionErrors() );
					}
				}
			}
			
		}
	}
	
	//-----------------------------------------------------------------

	public void OnBuyLocation()
	{
		GameWorld.OpenBuyLocationWindow(m_Location);
	}

	public void OnEnterLocation()
	{
		GameWorld.EnterLocation(m_Location);
	}

	//---------------------------------------

	public void PlayUnlockFX()
	{
		// Loaded from Resources and parented to this button without keeping its world position.
		m_UnlockFX =  Instantiate( Resources.Load( "Particles/BuildingUnlockFX") , this.gameObject.transform, false) as GameObject;

		RenderQueueModifier renderQueueMod = m_UnlockFX.GetComponent<RenderQueueModifier>();

		// The effect's render queue follows the location sprite.
		renderQueueMod.m_target = m_LocationTexture;

		m_UnlockFadeTween.enabled = true;

		m_UnlockFadeTween.ResetToBeginning();
		m_UnlockFadeTween.PlayForward();
	}


	public void OnDisable()
	{
		if(m_UnlockFX != null)
		{
			Destroy(m_UnlockFX);
		}
	}
}
