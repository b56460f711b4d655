// Stand-in for NGUI's layout helpers (UIGrid, UITable, UIScrollView, UICenterOnChild): no positions are computed.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 200f;

	public void Reposition()
	{
	}

	// The active children, in order.
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf)
				list.Add(child);
		return list;
	}
}

public class UITable : MonoBehaviour
{
	public void Reposition()
	{
	}
}

public class UICenterOnChild : MonoBehaviour
{
}

public class UIScrollView : MonoBehaviour
{
	UIPanel m_Panel;

	// The scroll view's panel is on the same object; one is added if the scene gave none.
	public UIPanel panel
	{
		get
		{
			if (m_Panel == null)
				m_Panel = GetComponent<UIPanel>();
			if (m_Panel == null)
				m_Panel = gameObject.AddComponent<UIPanel>();
			return m_Panel;
		}
	}

	public UICenterOnChild centerOnChild { get { return GetComponent<UICenterOnChild>(); } }

	public bool RestrictWithinBounds(bool instant)
	{
		return false;
	}

	public void ResetPosition()
	{
	}
}
