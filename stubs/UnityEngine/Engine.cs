// Stand-in for the Unity engine (UnityEngine): the player loop that the host drives headless.
// Engine is not a Unity type: it is the handle the host program uses to run frames and build scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal bool m_bDone;
	}

	public static class Engine
	{
		static readonly List<GameObject> s_listObjects = new List<GameObject>();
		static readonly List<Coroutine> s_listCoroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_listDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<InvokeEntry> s_listInvokes = new List<InvokeEntry>();
		static readonly List<Action> s_listFrameActions = new List<Action>();
		static string s_strPendingScene;
		static float s_fFixedTime;

		class InvokeEntry { public MonoBehaviour owner; public string method; public float time; public float repeat; }

		/// <summary>Builds a scene by name (the host's part); returns false when it has no builder for it.</summary>
		public static Func<string, bool> SceneBuilder;
		/// <summary>The scene names in build order, so LoadLevel(int) and OnLevelWasLoaded(int) agree.</summary>
		public static List<string> Scenes = new List<string>();
		public static string CurrentScene = "";
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;
		public static float FrameTime = 1f / 30f;

		/// <summary>Raised by Reset, so the stand-ins of outside services start afresh too, as in a new process.</summary>
		public static event Action Resetting;

		/// <summary>Forgets every object and timer, for a fresh start in the same process.</summary>
		public static void Reset()
		{
			s_bLoading = false;
			if (Resetting != null) Resetting();
			foreach (GameObject go in s_listObjects.ToArray()) if (!go.m_bDestroyed && go.transform.parent == null) DestroyNow(go);
			s_listObjects.Clear(); s_listCoroutines.Clear(); s_listDestroy.Clear(); s_listInvokes.Clear(); s_listFrameActions.Clear();
			s_strPendingScene = null; QuitRequested = false; CurrentScene = "";
			Time.Reset(); s_fFixedTime = 0f; Input.Reset(); PlayerPrefs.Reload();
		}

		internal static void Register(GameObject go) { s_listObjects.Add(go); }
		public static IEnumerable<GameObject> Live() { return s_listObjects.Where(g => !g.m_bDestroyed).ToArray(); }
		/// <summary>Runs an action at the end of the current frame (used by stand-ins that answer later).</summary>
		public static void Later(Action a) { s_listFrameActions.Add(a); }

		internal static void Log(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Debug.LogException(e);
		}

		internal static MethodInfo FindMethod(Type t, string name, int nArgs)
		{
			MethodInfo best = null;
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					int n = m.GetParameters().Length;
					if (n == nArgs) return m;
					if (n <= 1 && best == null) best = m;
				}
			}
			return best;
		}

		/// <summary>Calls a method by name with no argument or one, as SendMessage does; false when there is none.</summary>
		public static bool Call(object target, string name, object arg, bool bLog = true)
		{
			MethodInfo m = FindMethod(target.GetType(), name, arg == null ? 0 : 1);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			try
			{
				object ret = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
				if (ret is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)ret);
			}
			catch (Exception e) { if (bLog) Log(e); else throw; }
			return true;
		}

		static void Message(MonoBehaviour b, string name, object arg = null)
		{
			if (b.m_bDestroyed) return;
			Call(b, name, arg);
		}

		// Lifecycle -----------------------------------------------------------------------------
		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || c.gameObject.m_bAsset || !c.gameObject.activeInHierarchy) return;
			Wake(b);
		}
		static void Wake(MonoBehaviour b)
		{
			if (!b.m_bAwoken)
			{
				b.m_bAwoken = true;
				Message(b, "Awake");
			}
			if (b.enabled && !b.m_bOnEnabled && !b.m_bDestroyed && b.gameObject.activeInHierarchy)
			{
				b.m_bOnEnabled = true;
				Message(b, "OnEnable");
			}
		}
		static void Sleep(MonoBehaviour b)
		{
			if (!b.m_bOnEnabled) return;
			b.m_bOnEnabled = false;
			Message(b, "OnDisable");
		}
		internal static void EnabledChanged(Behaviour be)
		{
			MonoBehaviour b = be as MonoBehaviour;
			if (b == null || b.gameObject == null || b.gameObject.m_bAsset || !b.gameObject.activeInHierarchy) return;
			if (b.enabled) Wake(b); else Sleep(b);
		}
		internal static void ActivationChanged(GameObject go)
		{
			if (go.m_bAsset) return;
			List<GameObject> tree = new List<GameObject>();
			Tree(go, tree);
			foreach (GameObject g in tree)
			{
				bool bActive = g.activeInHierarchy;
				if (bActive == g.m_bWasActive) continue;
				g.m_bWasActive = bActive;
				foreach (Component c in g.m_listComponents.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null) continue;
					if (bActive) Wake(b);
					else { Sleep(b); StopCoroutines(b, x => true); }
				}
			}
		}
		internal static void Tree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform.m_listChildren.ToArray()) Tree(t.gameObject, list);
		}

		// Destroy -------------------------------------------------------------------------------
		internal static void Destroy(Object o, float t)
		{
			if (ReferenceEquals(o, null) || o.m_bDestroyed) return;
			s_listDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}
		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.m_bDestroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				if (go.transform.parent != null) go.transform.SetParentRaw(null);
				List<GameObject> tree = new List<GameObject>();
				Tree(go, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_listComponents.ToArray()) DestroyComponent(c);
				foreach (GameObject g in tree) { g.m_bDestroyed = true; s_listObjects.Remove(g); }
				return;
			}
			Component comp = o as Component;
			if (comp != null) { DestroyComponent(comp); if (comp.gameObject != null) comp.gameObject.m_listComponents.Remove(comp); return; }
			o.m_bDestroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c.m_bDestroyed) return;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !c.gameObject.m_bAsset)
			{
				Sleep(b);
				StopCoroutines(b, x => true);
				CancelInvoke(b, null);
				if (b.m_bAwoken) Message(b, "OnDestroy");
			}
			c.m_bDestroyed = true;
		}

		// Coroutines and Invoke -----------------------------------------------------------------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			Coroutine co = new Coroutine { m_owner = owner };
			co.m_stack.Push(routine);
			s_listCoroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine co in s_listCoroutines.ToArray())
				if (co.m_owner == (object)owner && match(co)) { co.m_bDone = true; s_listCoroutines.Remove(co); }
		}
		static bool Ready(object wait)
		{
			if (wait == null) return true;
			WaitForSeconds w = wait as WaitForSeconds;
			if (w != null) return Time.time >= w.m_fUntil;
			Coroutine c = wait as Coroutine;
			if (c != null) return c.m_bDone;
			WWW www = wait as WWW;
			if (www != null) return www.isDone;
			return true;
		}
		static void Advance(Coroutine co)
		{
			while (!co.m_bDone)
			{
				if (co.m_owner.m_bDestroyed) { co.m_bDone = true; break; }
				IEnumerator e = co.m_stack.Peek();
				bool bMore;
				try { bMore = e.MoveNext(); }
				catch (Exception ex) { Log(ex); co.m_bDone = true; break; }
				if (!bMore)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) { co.m_bDone = true; break; }
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator) { co.m_stack.Push((IEnumerator)y); continue; }
				WaitForSeconds ws = y as WaitForSeconds;
				if (ws != null) ws.m_fUntil = Time.time + ws.m_fSeconds;
				co.m_wait = y;
				return;
			}
			s_listCoroutines.Remove(co);
		}
		static void RunCoroutines()
		{
			foreach (Coroutine co in s_listCoroutines.ToArray())
			{
				if (co.m_bDone) continue;
				if (!Ready(co.m_wait)) continue;
				co.m_wait = null;
				Advance(co);
			}
		}
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_listInvokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_listInvokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry i in s_listInvokes.ToArray())
			{
				if (Time.time < i.time || !s_listInvokes.Contains(i)) continue;
				if (i.repeat > 0f) i.time += i.repeat; else s_listInvokes.Remove(i);
				if (i.owner.m_bDestroyed) { s_listInvokes.Remove(i); continue; }
				Message(i.owner, i.method);
			}
		}

		// The frame -----------------------------------------------------------------------------
		static IEnumerable<MonoBehaviour> Running()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_listObjects.ToArray())
			{
				if (go.m_bDestroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_listComponents.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.enabled && b.m_bAwoken && !b.m_bDestroyed) list.Add(b);
				}
			}
			return list;
		}
		static void Each(IEnumerable<MonoBehaviour> list, string name)
		{
			foreach (MonoBehaviour b in list)
				if (!b.m_bDestroyed && b.enabled && b.gameObject.activeInHierarchy) Message(b, name);
		}

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Step()
		{
			Time.Advance(FrameTime);
			foreach (MonoBehaviour b in Running())
				if (!b.m_bStarted && !b.m_bDestroyed && b.enabled && b.gameObject.activeInHierarchy) { b.m_bStarted = true; Message(b, "Start"); }
			while (s_fFixedTime + Time.fixedDeltaTime <= Time.time)
			{
				s_fFixedTime += Time.fixedDeltaTime;
				Each(Running().Where(b => b.m_bStarted), "FixedUpdate");
			}
			if (Time.timeScale == 0f) s_fFixedTime = Time.time;
			Each(Running().Where(b => b.m_bStarted), "Update");
			RunInvokes();
			RunCoroutines();
			foreach (GameObject go in s_listObjects.ToArray())
				foreach (Animator a in go.m_listComponents.OfType<Animator>().ToArray())
					if (a.m_Events.Count > 0 && !a.m_bDestroyed) a.Tick();
			Each(Running().Where(b => b.m_bStarted), "LateUpdate");
			foreach (Action a in s_listFrameActions.ToArray()) { s_listFrameActions.Remove(a); try { a(); } catch (Exception e) { Log(e); } }
			foreach (KeyValuePair<Object, float> d in s_listDestroy.ToArray())
				if (d.Value <= Time.time) { s_listDestroy.Remove(d); DestroyNow(d.Key); }
			Input.EndFrame();
			s_bJustLoaded = s_strPendingScene != null;
			if (s_strPendingScene != null)
			{
				string scene = s_strPendingScene;
				s_strPendingScene = null;
				s_bLoading = true;
				BuildScene(scene);
			}
		}
		/// <summary>Runs frames for the given simulated seconds, then goes on while a WWW request is under way
		/// (up to 20 s of real time), so answers that take real time arrive.</summary>
		public static void Run(float seconds)
		{
			int n = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime));
			for (int i = 0; i < n && !QuitRequested; i++) Step();
			DateTime until = DateTime.Now.AddSeconds(20);
			while (WWW.Pending > 0 && DateTime.Now < until && !QuitRequested) { System.Threading.Thread.Sleep(10); Step(); }
			// A scene built in the last frame gets its first frame (its Start) before the next input, as on a device.
			if (s_bJustLoaded && !QuitRequested) Step();
		}
		static bool s_bJustLoaded;

		internal static void LoadLevel(string name) { s_strPendingScene = name; }

		static bool s_bLoading;
		/// <summary>Destroys every object not kept by DontDestroyOnLoad, builds the named scene, then tells the kept behaviours.</summary>
		public static void BuildScene(string name)
		{
			List<MonoBehaviour> kept = new List<MonoBehaviour>();
			foreach (GameObject go in s_listObjects.ToArray())
			{
				if (go.m_bDestroyed || go.transform.parent != null) continue;
				if (go.m_bKeep) { kept.AddRange(go.GetComponentsInChildren<MonoBehaviour>(true)); continue; }
				DestroyNow(go);
			}
			s_listDestroy.RemoveAll(d => d.Key.m_bDestroyed);
			CurrentScene = name;
			bool bBuilt = SceneBuilder != null && SceneBuilder(name);
			if (!bBuilt) Debug.LogWarning("Scene '" + name + "' has no builder yet");
			int index = Scenes.IndexOf(name);
			// After a load (not for the first scene), the kept behaviours and the new scene's all hear of it.
			if (s_bLoading)
				foreach (MonoBehaviour b in kept.Concat(Running().Except(kept)).ToList())
					if (!b.m_bDestroyed && b.isActiveAndEnabled) Message(b, "OnLevelWasLoaded", index);
		}

		// Instantiate ---------------------------------------------------------------------------
		internal static Object Clone(Object original, Transform parent, bool worldStays = false, Vector3? pos = null, Quaternion? rot = null)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (srcGo == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject dst = CopyTree(srcGo, map);
			foreach (KeyValuePair<object, object> kv in map.ToArray())
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
			foreach (KeyValuePair<object, object> kv in map.ToArray())
				if (kv.Key is Transform) CopyFields(kv.Key, kv.Value, map);
			dst.name = srcGo.name + "(Clone)";
			Transform t = dst.transform;
			if (parent != null)
			{
				Vector3 lp = t.m_localPosition; Quaternion lr = t.m_localRotation; Vector3 ls = t.m_localScale;
				t.SetParentRaw(parent);
				if (worldStays && pos == null) { t.position = lp; t.rotation = lr; }
			}
			if (pos != null) t.position = pos.Value;
			if (rot != null) t.rotation = rot.Value;
			List<GameObject> tree = new List<GameObject>();
			Tree(dst, tree);
			foreach (GameObject g in tree) { g.m_bAsset = false; s_listObjects.Add(g); g.m_bWasActive = g.activeInHierarchy; }
			foreach (GameObject g in tree)
				if (g.activeInHierarchy)
					foreach (Component c in g.m_listComponents.ToArray())
						if (c is MonoBehaviour) Wake((MonoBehaviour)c);
			return original is Component ? (Object)map[original] : dst;
		}
		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.name, src.transform is RectTransform, true);
			dst.tag = src.tag; dst.layer = src.layer; dst.m_bActiveSelf = src.m_bActiveSelf;
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (Component c in src.m_listComponents)
			{
				if (c is Transform || c.m_bDestroyed) continue;
				Component d = (Component)Activator.CreateInstance(c.GetType(), true);
				d.m_gameObject = dst;
				if (c is Behaviour) ((Behaviour)d).enabled = ((Behaviour)c).enabled;
				dst.m_listComponents.Add(d);
				map[c] = d;
			}
			foreach (Transform ct in src.transform.m_listChildren)
			{
				GameObject child = CopyTree(ct.gameObject, map);
				child.transform.SetParentRaw(dst.transform);
			}
			return dst;
		}

		/// <summary>Copies what Unity serialises: public and [SerializeField] fields; the engine's own components copy all their state.</summary>
		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			bool bEngine = src.GetType().Assembly == typeof(Engine).Assembly;
			for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				bool bEngineType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly && !bEngineType) continue;
					if (!bEngineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!bEngine && !bEngineType && !Serialisable(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, bEngineType));
				}
			}
		}
		static bool Serialisable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serialisable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialisable(t.GetGenericArguments()[0]);
			if (t.IsValueType && t.Assembly == typeof(Engine).Assembly) return true;
			return t.IsSerializable && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
		}
		static object CopyValue(object v, Dictionary<object, object> map, bool bShallow)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (o != null) { object m; return map.TryGetValue(o, out m) ? m : o; }
			if (v is Events.UnityEvent) return ((Events.UnityEvent)v).Copy(x => { object m; return x != null && map.TryGetValue(x, out m) ? (Object)m : x; });
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (v is Array)
			{
				Array a = (Array)v;
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(CopyValue(a.GetValue(i), map, bShallow), i);
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(CopyValue(e, map, bShallow));
				return l;
			}
			if (bShallow || !t.IsSerializable || t.IsGenericType) return v;
			object copy = Activator.CreateInstance(t, true);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsNotSerialized) f.SetValue(copy, CopyValue(f.GetValue(v), map, false));
			return copy;
		}
	}
}
