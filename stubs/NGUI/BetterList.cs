// Stand-in for NGUI's BetterList<T>: a List<T> with NGUI's names.
using System.Collections.Generic;

public class BetterList<T>
{
	List<T> m_List = new List<T>();

	public int size { get { return m_List.Count; } }

	public T this[int i] { get { return m_List[i]; } }

	public void Add(T item) { m_List.Add(item); }
	public void Clear() { m_List.Clear(); }
	public IEnumerator<T> GetEnumerator() { return m_List.GetEnumerator(); }
}
