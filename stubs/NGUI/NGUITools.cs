// Stand-in for NGUI's NGUITools: adding, showing and destroying objects.
using UnityEngine;

public static class NGUITools
{
	// The volume UIPlaySound would play at; 0 silences the sound effects.
	public static float soundVolume = 1f;

	// Instantiates the prefab (or makes an empty object) under the parent, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? Object.Instantiate(prefab) as GameObject : new GameObject("GameObject");
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
			go.layer = parent.layer;
		}
		return go;
	}

	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}

	// As in NGUI, a destroyed object leaves its parent at once, so layouts no longer count it.
	public static void Destroy(Object obj)
	{
		GameObject go = obj as GameObject;
		if (go != null)
			go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		Object.DestroyImmediate(obj);
	}

	public static void DestroyChildren(Transform t)
	{
		while (t.childCount != 0)
			Destroy(t.GetChild(0).gameObject);
	}
}
