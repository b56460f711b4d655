/*
 * Arrow placed at a screen position and rotated about Z to point at an angle; Hide starts a
 * fade-out tween and RemoveArrow destroys the object.
 */
using UnityEngine;

public class HelpArrow : MonoBehaviour
{

	public UIWidget m_Container;

	public UIWidget m_RotationWidget;
	public UIWidget m_Arrow;

	public TweenAlpha m_FadeIn;
	public TweenAlpha m_FadeOut;

	public Vector2 m_CenterPos = new Vector2(0,0);
	public float m_PointAtAngle;

	//----------------------------------------

	public void Init(Vector2 pos, float angle)
	{
		m_PointAtAngle = angle;
		m_CenterPos = pos;
		m_Container.transform.position = pos;

		// Only the rotation widget turns, so the container keeps its orientation.
		m_RotationWidget.transform.rotation = Quaternion.Euler(0,0,angle);
	}

	public void Hide()
	{
		m_FadeOut.enabled = true;
		m_FadeOut.PlayForward();
	}

	public void RemoveArrow()
	{
		Destroy(this.gameObject);
	}

}
