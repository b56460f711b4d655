/*
 * Holds one timed boost at a time: ActivateBoost starts a countdown from the database's duration
 * in minutes, UpdateQuickBoost runs it down by the caller's delta time, and EndBoostEffect clears
 * every field once it runs out. For instant-money boosts the total is paid in slices through
 * ReceiveInvestment over the boost's life, and any unpaid rest is paid when it ends. Saving and
 * loading copy the same six fields into and out of SaveGame.BoostSlotData, and a legacy loader
 * reads them from keyed values instead.
 */
using UnityEngine;

public class QuickBoostSlot : MonoBehaviour
{

    private bool m_HasQuickBoost = false;
    private bool m_ReceiveMoneyOverTime = false;
    private uint m_AmountOfMoneyRemaining = 0;

    /// <summary>
    /// Shared by every slot, so the slot picked last wins; nothing here clears it again.
    /// </summary>
    public static QuickBoostSlot gRequestingQuickBoostSlot = null;

    private float m_QuickBoostDuration = -1;
    private float m_QuickBoostDurationRemaining = -1;

    private string m_BoostID = string.Empty;

    public string teststring = "lll";

    /// <summary>
    /// Starts at -1, so the first update of a money boost pays at once.
    /// </summary>
    private float m_MoneyTicker = -1;

    public void OnPickQuickBoostButton()
    {
        if( !Gameplay.Instance.AreWeOnline() )
        {
            ScreenSystem.ShowConfirmationWindow(Localization.Get("NoInternetConnection"), Localization.Get("SorryNoInternetConnection"));
            return;
        }

        gRequestingQuickBoostSlot = this;
    }

    public void ActivateBoost(string boostID)
    {
        // A second activation is ignored while a boost is still running.
        if (m_HasQuickBoost)
            return;

        QuickBoost bost = Database.Instance.GetQuickBoostByID(boostID);
        if (bost != null)
        {
            int bostDur = Database.Instance.GetBoostDurationInMin();
            // Minutes become seconds, e.g. 5 minutes gives 300 seconds.
            m_QuickBoostDuration = bostDur * 60f;
            m_QuickBoostDurationRemaining = m_QuickBoostDuration;
            Gameplay.Instance.QuickBoostActivated(bost);
            if( bost.m_RewardType == BoostBase.RewardType.InstantMoney )
            {
                m_ReceiveMoneyOverTime = true;
                // The money total is the bag value times the minutes, e.g. 100 × 5 = 500, cut to a
                // whole uint.
                m_AmountOfMoneyRemaining = (uint)(Gameplay.Instance.GetBagOfGoldBoostValue()
                    * bostDur);
            }
            m_HasQuickBoost = true;

            m_BoostID = Gameplay.m_NextBoostID;
        }
        else
        {
            Gameplay.Instance.BoostAdFailed("Boost Not Found '"+ boostID+"'");
        }
    }

    public void UpdateQuickBoost(float deltaTime)
    {
        if (!m_HasQuickBoost)
            return;

        if( m_ReceiveMoneyOverTime )
        {
            // The amount is unsigned, so this is true only at exactly zero.
            if( m_AmountOfMoneyRemaining <= 0 )
            {
                m_ReceiveMoneyOverTime = false;
            }
            else
            {
                m_MoneyTicker -= deltaTime;
                if ( m_MoneyTicker <= 0 && m_QuickBoostDurationRemaining > 0 )
                {
                    // Pays the remaining money divided by the seconds left, so slices stay about
                    // even: 500 over 300 s gives 1 (1.66 cut down). Once less than a second
                    // remains, the quotient reaches the whole rest and it is all paid.
                    uint moneyToSpend = (uint)(m_AmountOfMoneyRemaining / m_QuickBoostDurationRemaining);
                    if( moneyToSpend >= m_AmountOfMoneyRemaining )
                    {
                        moneyToSpend = m_AmountOfMoneyRemaining;
                        m_AmountOfMoneyRemaining = 0;
                    }
                    else
                    {
                        m_AmountOfMoneyRemaining -= moneyToSpend;
                    }
                    Gameplay.Instance.ReceiveInvestment(moneyToSpend);
                    // The interval is added rather than reset, so time left over from a long frame
                    // carries into the next tick.
                    m_MoneyTicker += 0.98f;
                }
            }
        }

        // The countdown runs for every boost type, and the boost ends only after it drops below
        // zero.
        m_QuickBoostDurationRemaining -= deltaTime;
        if( m_QuickBoostDurationRemaining < 0 )
        {
            EndBoostEffect();
        }

    }

    private void EndBoostEffect()
    {
        if( m_ReceiveMoneyOverTime && m_AmountOfMoneyRemaining > 0)
        {
            Gameplay.Instance.ReceiveInvestment(m_AmountOfMoneyRemaining);
            m_AmountOfMoneyRemaining = 0;
        }

        // Stays silent while catching up, and for slots that held no boost, such as when a loader
        // clears an empty slot.
        if (!Gameplay.Instance.IsCatchingUp() && m_HasQuickBoost)
        {
             UAP_AccessibilityManager.Say(Localization.Get("Accessibility_BoostRunOut"), true, true);
        }

        m_HasQuickBoost = false;
        m_ReceiveMoneyOverTime = false;
        m_BoostID = string.Empty;
        m_QuickBoostDuration = -1;
        m_QuickBoostDurationRemaining = -1;
      
    }

    public void SaveBoostSlot(ref SaveGame saveGame)
    {
        SaveGame.BoostSlotData s = new SaveGame.BoostSlotData(m_HasQuickBoost,
            m_BoostID, m_QuickBoostDuration, m_QuickBoostDurationRemaining,
            m_ReceiveMoneyOverTime, m_AmountOfMoneyRemaining);

        saveGame.boostData.m_BoostSlots.Add(s);
    }

    public void LoadBoostSlot(SaveGame.BoostSlotData data)
    {
        m_HasQuickBoost = data.b;
        m_BoostID = data.id;
        m_QuickBoostDuration = data.d;
        m_QuickBoostDurationRemaining = data.rd;
        m_ReceiveMoneyOverTime = data.m;
        m_AmountOfMoneyRemaining = data.rm;

        // Only slots with money still owed are checked. A missing ID, an inactive flag or an
        // unknown boost pays out the rest at once and clears the slot.
        if( m_AmountOfMoneyRemaining > 0 )
        {
            if (data.id.Length == 0 || !data.b 
                || Database.Instance.GetQuickBoostByID(m_BoostID) == null)
            {
                EndBoostEffect();
            }
        }
    }
    
    public void LoadBoostSlot_Legacy(int i)
    {
        // The "0" format gives keys such as "Consultant_Slot_3".
        string slot = "Consultant_Slot_" + i.ToString("0");
        string id = LoadAndSave.LoadValue(slot, string.Empty);
        if( id.Length == 0 )
        {
            EndBoostEffect();
            return;
        }

        m_HasQuickBoost = Database.Instance.GetQuickBoostByID(id) != null;
        if( m_HasQuickBoost )
        {
            m_BoostID = id;
            m_QuickBoostDuration = LoadAndSave.LoadValue(slot + "_Duration", -1f);
            m_QuickBoostDurationRemaining = LoadAndSave.LoadValue(slot + "_Remaining", -1f);
            // The flag is stored as an int, and only 1 counts as true.
            m_ReceiveMoneyOverTime = LoadAndSave.LoadValue(slot + "_ReceiveMoneyOverTime", 0) == 1;
            m_AmountOfMoneyRemaining = (uint)LoadAndSave.LoadValue(slot + "_AmountOfMoneyRemaining", 0);
        }
        else
        {
            Debug.LogWarning("Could not find consultant with ID " + id);
            EndBoostEffect();
        }
    }

    void OnEnable()
    {
        teststring = "TEMPORARY_BOOST_ID";
    }

    public QuickBoost GetQuickBoost()
    {
        // Also gives null when the stored ID is no longer in the database.
        if (!m_HasQuickBoost)
            return null;
        return Database.Instance.GetQuickBoostByID( m_BoostID );
    }

    public float GetRemainingDurationInSeconds()
    {
        return m_QuickBoostDurationRemaining;
    }

    public float GetBoostDurationInSeconds()
    {
        return m_QuickBoostDuration;
    }
}
