// Stand-in for the Unity player loop: scenes, lifecycle calls, Invoke, coroutines and destruction, run a frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// once a frame, after the MonoBehaviour Updates and coroutines
		public static event Action onFrame;
		// when a scene is torn down
		public static event Action onSceneUnload;

		internal static readonly List<GameObject> s_Roots = new List<GameObject>();
		private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		private static readonly Dictionary<int, Action> s_Scenes = new Dictionary<int, Action>();
		private static readonly List<Timed> s_Invokes = new List<Timed>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<Timed> s_Destroys = new List<Timed>();
		private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		// Set by SceneManager.LoadScene: the scene to build when the next frame begins.
		internal static int s_PendingScene = -1;

		private class Timed
		{
			public Object target;
			public string method;
			public float time;
		}

		public static List<GameObject> roots { get { return s_Roots; } }
		public static bool hasQuit { get; internal set; }

		public static void RegisterScene(int index, Action build) { s_Scenes[index] = build; }

		// Destroys every object and builds the scene at once, as the player does at start.
		public static void LoadScene(int index)
		{
			Unload();
			s_Scenes[index]();
		}

		public static void RunFrame(float deltaTime)
		{
			if (s_PendingScene >= 0)
			{
				int index = s_PendingScene;
				s_PendingScene = -1;
				LoadScene(index);
			}
			Time.Advance(deltaTime);
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (Runs(mb) && !mb.m_Started)
				{
					mb.m_Started = true;
					Call(mb, "Start");
				}
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (Runs(mb) && mb.m_Started)
					Call(mb, "Update");
			foreach (Timed inv in s_Invokes.ToArray())
				if (inv.time <= Time.time && s_Invokes.Remove(inv) && !inv.target.m_Destroyed)
					Call(inv.target, FindMethod(inv.target.GetType(), inv.method, null), null);
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (co.Ready())
					co.Step();
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (Runs(mb) && mb.m_Started)
					Call(mb, "LateUpdate");
			onFrame?.Invoke();
			foreach (Timed d in s_Destroys.ToArray())
				if (d.time <= Time.time && s_Destroys.Remove(d))
					DestroyNow(d.target);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
		}

		// Runs frames until that much game time has passed.
		public static void Run(float seconds, float step = 0.1f)
		{
			for (float t = 0f; t < seconds - 0.0001f && !hasQuit; t += step)
				RunFrame(Math.Min(step, seconds - t));
		}

		// Destroys every object and clears pending work and the clock, as a fresh start of the player.
		public static void Reset()
		{
			Unload();
			s_Destroys.Clear();
			s_PendingScene = -1;
			hasQuit = false;
			Time.Reset();
		}

		// Sends a message to every active object, as the player does for OnApplicationPause and the like.
		public static void SendToAll(string methodName, object value = null)
		{
			foreach (GameObject root in s_Roots.ToArray())
				foreach (GameObject go in Subtree(root))
					if (go.activeInHierarchy)
						go.Deliver(methodName, value);
		}

		public static void Quit()
		{
			SendToAll("OnApplicationQuit");
			hasQuit = true;
		}

		public static string PathOf(GameObject go)
		{
			Transform parent = go.transform.m_Parent;
			return ReferenceEquals(parent, null) ? go.name : PathOf(parent.m_GameObject) + "/" + go.name;
		}

		public static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.m_Children.ToArray())
				foreach (GameObject g in Subtree(child.m_GameObject))
					yield return g;
		}

		private static void Unload()
		{
			foreach (GameObject root in s_Roots.ToArray())
				DestroyNow(root);
			s_Roots.Clear();
			s_Behaviours.Clear();
			s_Invokes.Clear();
			s_Coroutines.Clear();
			onSceneUnload?.Invoke();
		}

		private static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Enabled && mb.m_Awoken && mb.m_GameObject.activeInHierarchy;
		}

		//-------------------------------------------------
		// Components and activation

		internal static Component AddComponent(GameObject go, Type type, bool fillFields)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			// Filling empty public fields with new child objects is this stub's own doing; Unity's
			// AddComponent creates no child objects and leaves reference fields null.
			if (fillFields)
				FillSerializedFields(c);
			if (c is MonoBehaviour mb)
			{
				s_Behaviours.Add(mb);
				if (go.activeInHierarchy)
					Activate(mb);
			}
			return c;
		}

		// Stands in for the scene's serialized links: every empty UI or engine field gets a child object named after it.
		private static void FillSerializedFields(Component c)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(c) != null)
						continue;
					Type ft = f.FieldType;
					if (ft == typeof(GameObject))
						f.SetValue(c, NewChild(c, f.Name));
					else if (typeof(Component).IsAssignableFrom(ft) && ft.Assembly == typeof(Engine).Assembly && !ft.IsAbstract
						&& ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour))
					{
						GameObject child = NewChild(c, f.Name);
						f.SetValue(c, ft == typeof(Transform) ? child.transform : child.AddComponent(ft));
					}
				}
			}
		}

		private static GameObject NewChild(Component c, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(c.transform, false);
			child.layer = c.gameObject.layer;
			return child;
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			foreach (GameObject g in Subtree(go))
			{
				if (active && !g.activeInHierarchy)
					continue;
				foreach (Component c in g.m_Components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_Destroyed)
					{
						if (active)
							Activate(mb);
						else
							Disable(mb);
					}
			}
		}

		private static void Activate(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
				Enable(mb);
		}

		internal static void Enable(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				Activate(mb);
				return;
			}
			if (mb.m_OnEnableCalled)
				return;
			mb.m_OnEnableCalled = true;
			Call(mb, "OnEnable");
		}

		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_GameObject.activeInHierarchy)
				StopCoroutines(mb);
			if (!mb.m_OnEnableCalled)
				return;
			mb.m_OnEnableCalled = false;
			Call(mb, "OnDisable");
		}

		//-------------------------------------------------
		// Destruction

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!Object.IsNull(obj))
				s_Destroys.Add(new Timed { target = obj, time = Time.time + t });
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
				return;
			if (obj is GameObject go)
			{
				List<GameObject> all = new List<GameObject>(Subtree(go));
				if (go.activeInHierarchy)
					foreach (GameObject g in all)
						foreach (Component c in g.m_Components.ToArray())
							if (c is MonoBehaviour mb)
								Disable(mb);
				foreach (GameObject g in all)
					foreach (Component c in g.m_Components.ToArray())
						DestroyComponent(c);
				Transform parent = go.transform.m_Parent;
				if (ReferenceEquals(parent, null))
					s_Roots.Remove(go);
				else
					parent.m_Children.Remove(go.transform);
				foreach (GameObject g in all)
					g.m_Destroyed = true;
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb)
					Disable(mb);
				DestroyComponent(c);
				c.m_GameObject.m_Components.Remove(c);
			}
		}

		private static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed)
				return;
			if (c is MonoBehaviour mb)
			{
				if (mb.m_Awoken)
					Call(mb, "OnDestroy");
				StopCoroutines(mb);
				CancelInvokes(mb);
			}
			c.m_Destroyed = true;
		}

		//-------------------------------------------------
		// Instantiate: prefabs run their builder again; scene objects are copied

		internal static Object Instantiate(Object original, Transform parent)
		{
			// Only a GameObject can be copied here, so passing a component fails this cast, while
			// Unity copies the component's whole object and returns the new component.
			GameObject source = (GameObject)original;
			GameObject copy;
			if (source.m_PrefabBuilder != null)
				copy = source.m_PrefabBuilder();
			else
			{
				Dictionary<Object, Object> map = new Dictionary<Object, Object>();
				copy = Clone(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component from && !(from is Transform))
						CopyFields(from, (Component)pair.Value, map);
			}
			if (!ReferenceEquals(parent, null))
				copy.transform.SetParent(parent, false);
			if (source.m_PrefabBuilder == null && source.m_ActiveSelf)
				copy.SetActive(true);
			return copy;
		}

		// The copy is built under an inactive root, so no Awake runs before its fields are copied.
		private static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			bool isRoot = ReferenceEquals(parent, null);
			GameObject copy = new GameObject(source.name + (isRoot ? "(Clone)" : ""));
			copy.m_ActiveSelf = !isRoot && source.m_ActiveSelf;
			if (!isRoot)
				copy.transform.SetParent(parent, false);
			copy.layer = source.layer;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.rotation = source.transform.rotation;
			foreach (Component c in source.m_Components)
				if (!(c is Transform) && !c.m_Destroyed)
					map[c] = AddComponent(copy, c.GetType(), false);
			foreach (Transform child in source.transform.m_Children)
				Clone(child.m_GameObject, copy.transform, map);
			return copy;
		}

		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (t == typeof(MonoBehaviour))
						continue;
					object value = f.GetValue(from);
					if (value is Object o && map.TryGetValue(o, out Object mapped))
						value = mapped;
					f.SetValue(to, value);
				}
		}

		//-------------------------------------------------
		// Reflection calls

		internal static MethodInfo FindMethod(Type type, string name, object arg)
		{
			int wanted = arg == null ? 0 : 1;
			if (s_Methods.TryGetValue((type, name, wanted), out MethodInfo cached))
				return cached;
			MethodInfo best = null;
			for (Type t = type; t != null && best == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.GetParameters().Length > 1)
						continue;
					if (best == null || m.GetParameters().Length == wanted)
						best = m;
				}
			s_Methods[(type, name, wanted)] = best;
			return best;
		}

		private static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, null);
			if (m != null && m.GetParameters().Length == 0)
				Call(mb, m, null);
		}

		internal static void Call(Object target, MethodInfo m, object[] args)
		{
			if (m == null)
				return;
			try
			{
				object result = m.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour mb)
					StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		// When set (tests), an exception in game code is thrown on after it is logged, which stops the frame.
		public static bool RethrowErrors;

		internal static void Report(Exception e)
		{
			Debug.LogError(e);
			if (RethrowErrors)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
		}

		//-------------------------------------------------
		// Invoke and coroutines

		internal static void AddInvoke(MonoBehaviour mb, string method, float time)
		{
			s_Invokes.Add(new Timed { target = mb, method = method, time = Time.time + time });
		}

		internal static void CancelInvokes(MonoBehaviour mb)
		{
			s_Invokes.RemoveAll(i => ReferenceEquals(i.target, mb));
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			// The owner's state is not checked, so a routine starts even on an inactive object,
			// where Unity logs an error and starts nothing.
			Coroutine co = new Coroutine(mb, routine);
			s_Coroutines.Add(co);
			co.Step();
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (ReferenceEquals(co.m_Owner, mb))
					co.Finish();
		}

		internal static void CoroutineDone(Coroutine co) { s_Coroutines.Remove(co); }
	}

	public sealed class WaitForSeconds
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate { }

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour m_Owner;
		private readonly IEnumerator m_Routine;
		private float m_ResumeTime;
		private Coroutine m_Waiting;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}

		internal bool Ready()
		{
			return !m_Done && Time.time >= m_ResumeTime && (m_Waiting == null || m_Waiting.m_Done);
		}

		internal void Step()
		{
			bool more;
			try
			{
				more = m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Finish();
				Engine.Report(e);
				return;
			}
			if (!more)
			{
				Finish();
				return;
			}
			object current = m_Routine.Current;
			m_Waiting = null;
			m_ResumeTime = Time.time + 0.00001f;
			// WaitForFixedUpdate and any other yielded value resume on the next frame, as null
			// does, while Unity resumes WaitForFixedUpdate after the next physics step.
			if (current is WaitForSeconds w)
				m_ResumeTime = Time.time + w.m_Seconds;
			else if (current is Coroutine c)
				m_Waiting = c;
			else if (current is IEnumerator nested)
				m_Waiting = Engine.StartCoroutine(m_Owner, nested);
		}

		internal void Finish()
		{
			m_Done = true;
			Engine.CoroutineDone(this);
		}
	}
}
