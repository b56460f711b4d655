// Stand-in for RenderQueueModifier, a community NGUI helper that draws particles above a widget: it only keeps the target.
using UnityEngine;

public class RenderQueueModifier : MonoBehaviour
{
	public UIWidget m_target;
}
