/*
 * Flying copy of a product sprite. Init matches a given sprite's size, position and image, then
 * picks a random spin direction and sideways drift. Update moves the copy along x each frame until
 * FadedOut destroys it.
 */
using UnityEngine;
using MEC;

public class ProductPopup : MonoBehaviour
{
    public UISprite m_ProductTexture;
    public UIWidget m_Widget;
    public TweenRotation m_RotationTween;
    private Vector3 m_RotationVector = new Vector3(0, 0, 0);
    private Vector3 m_SideMovement = new Vector3(0, 0, 0);
    private float m_Direction;

    public void Init(UISprite texture)
    {
        UIWidget symbolWidget = texture.GetComponent<UIWidget>();
        m_Widget.width = symbolWidget.width;
        m_Widget.height = symbolWidget.height;
        m_Widget.transform.position = symbolWidget.transform.position;
        m_ProductTexture.spriteName = texture.spriteName;

        // Random.Range with int bounds excludes 2, so this is an even choice between a +360 and a
        // -360 degree turn.
        if (Random.Range(0, 2) == 1)
        {
            m_RotationVector.z = 360.0f;
        }
        else
        {
            m_RotationVector.z = -360.0f;
        }
        m_RotationTween.to = m_RotationVector;

        m_SideMovement = m_Widget.transform.position;
        // Drift speed in world units per second, between -0.5 and 0.5.
        m_Direction = Random.Range(-0.5f, 0.5f);
    }

    public void Update()
    {
        m_SideMovement = m_Widget.transform.position;
        m_SideMovement.x += m_Direction * Time.deltaTime;
        m_Widget.transform.position = m_SideMovement;
    }

    public void FadedOut()
    {
        NGUITools.Destroy(this.gameObject);
    }
}
