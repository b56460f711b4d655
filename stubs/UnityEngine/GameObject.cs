// Stand-in for UnityEngine.GameObject and Transform: a named object tree whose activation drives the lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal Func<GameObject> m_PrefabBuilder;
		private readonly Transform m_Transform;

		public int layer;

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!asset)
				Engine.s_Roots.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf || m_Destroyed || m_PrefabBuilder != null)
					return false;
				Transform parent = m_Transform.m_Parent;
				return ReferenceEquals(parent, null) || parent.m_GameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy)
				Engine.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) { return Engine.AddComponent(this, type, true); }

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (c is T t && !c.m_Destroyed)
					return t;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (c is T t && !c.m_Destroyed)
					list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.m_Components)
				if (c is T t && !c.m_Destroyed)
					list.Add(t);
			foreach (Transform child in go.m_Transform.m_Children)
				Collect(child.m_GameObject, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			// Inactive objects up the chain are searched too, while Unity's GetComponentInParent
			// skips inactive objects unless asked to include them.
			for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
			{
				T found = t.m_GameObject.GetComponent<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			if (!Deliver(methodName, null) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in Engine.Subtree(this))
				if (go.activeInHierarchy)
					received |= go.Deliver(methodName, null);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// Calls the named method on every MonoBehaviour of this object, with the value when the method takes one.
		internal bool Deliver(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed)
					continue;
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName, value);
				if (m == null)
					continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new object[] { value ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
				Engine.Call(c, m, args);
			}
			return received;
		}

		// Finds an active object by name, or by a path of names from a root ("Root/Child").
		public static GameObject Find(string name)
		{
			foreach (GameObject root in Engine.s_Roots.ToArray())
				foreach (GameObject go in Engine.Subtree(root))
					if (go.activeInHierarchy && (go.name == name || Engine.PathOf(go) == name))
						return go;
			return null;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion rotation;

		public Vector3 position
		{
			// World position here is only the parent's position plus localPosition, with parent
			// rotation ignored, unlike Unity.
			get { return ReferenceEquals(m_Parent, null) ? localPosition : m_Parent.position + localPosition; }
			set { localPosition = ReferenceEquals(m_Parent, null) ? value : value - m_Parent.position; }
		}

		public Transform parent { get { return m_Parent; } set { SetParent(value); } }

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index) { return m_Children[index]; }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, m_Parent))
				return;
			GameObject go = m_GameObject;
			bool was = go.activeInHierarchy;
			Vector3 world = position;
			if (ReferenceEquals(m_Parent, null))
				Engine.s_Roots.Remove(go);
			else
				m_Parent.m_Children.Remove(this);
			m_Parent = parent;
			if (ReferenceEquals(parent, null))
				Engine.s_Roots.Add(go);
			else
				parent.m_Children.Add(this);
			if (worldPositionStays)
				position = world;
			if (was != go.activeInHierarchy)
				Engine.ActiveChanged(go, !was);
		}

		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
	}
}
