/*
 * One reward row in the reset dialog; Init sets its description text.
 */
using UnityEngine;
using MEC;


public class RestartListEntry : MonoBehaviour
{
    public UILabel m_RewardDescription;
    public UIWidget m_MainContainer;

    public void Init(string sDesc)
    {
        m_RewardDescription.text = sDesc;
    }
}
