// Stand-in for the Unity player loop. Unity has no API for this part: it is the host-side entry that registers
// scenes, sets input, runs frames and answers device alerts, and the engine work behind the object model:
// lifecycle (Reset, Awake, OnEnable/OnDisable, Start, Update, OnDestroy), SendMessage, coroutines, Instantiate, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }

	public static class Player
	{
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		public static readonly List<string[]> alerts = new List<string[]>();
		public static GameObject assets;
		public static bool quit;
		public static int errors;
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Action> nextFrame = new List<Action>();
		internal static readonly List<WWW> downloads = new List<WWW>();
		static readonly List<KeyValuePair<float, Object>> doomed = new List<KeyValuePair<float, Object>>();
		static readonly List<string> sceneNames = new List<string>();
		static readonly List<Action> scenes = new List<Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static int loading, frameCount, pendingLevel = -1, loadedLevel;
		internal static Vector3 mouse;
		internal static bool mouseDown, mouseUp, escape;

		public static void RegisterScene(string name, Action build) { sceneNames.Add(name); scenes.Add(build); }
		internal static int SceneIndex(string name) { return sceneNames.IndexOf(name); }

		// Clears every object, scene and pending state: a new run of the player.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear(); resources.Clear(); alerts.Clear(); coroutines.Clear(); doomed.Clear(); nextFrame.Clear(); downloads.Clear();
			sceneNames.Clear(); scenes.Clear();
			quit = false; errors = 0; pendingLevel = -1; loadedLevel = 0; frameCount = 0; loading = 0;
			Time.time = Time.timeSinceLevelLoad = 0;
			assets = new GameObject("Assets");
			assets.active = false;
			assets.kept = assets.asset = true;
		}

		// Whether a WWW request of this run is still waiting for its answer.
		public static bool waiting
		{
			get
			{
				downloads.RemoveAll(w => w.isDone);
				return downloads.Count > 0;
			}
		}

		public static void SetMouse(Vector3 position, bool down)
		{
			mouse = position;
			mouseUp = mouseDown && !down;
			mouseDown = down;
		}

		public static void PressEscape() { escape = true; }

		public static void Pause(bool paused)
		{
			foreach (GameObject go in objects.ToArray()) Send(go, "OnApplicationPause", paused);
		}

		// Answers the oldest open alert: its callback object gets its handler message with the button's index.
		public static void Reply(int button)
		{
			if (alerts.Count == 0) return;
			string[] alert = alerts[0];
			alerts.RemoveAt(0);
			GameObject target = GameObject.Find(alert[4]);
			if (target == null) Debug.Log("UnitySendMessage: object " + alert[4] + " not found");
			else target.SendMessage(alert[5], button.ToString());
		}

		public static void Frame(float deltaTime)
		{
			frameCount++;
			Time.deltaTime = Time.smoothDeltaTime = deltaTime;
			Time.time += deltaTime;
			Time.timeSinceLevelLoad += deltaTime;
			Action[] callbacks = nextFrame.ToArray();
			nextFrame.Clear();
			foreach (Action callback in callbacks) callback();
			foreach (MonoBehaviour b in Behaviours())
				if (b.live && !b.started) { b.started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in Behaviours())
				if (b.live && b.started) Call(b, "Update");
			RunCoroutines(false);
			RunCoroutines(true);
			mouseUp = escape = false;
			foreach (KeyValuePair<float, Object> d in doomed.ToArray())
				if (d.Key <= Time.time) { doomed.Remove(d); DestroyNow(d.Value); }
			if (pendingLevel >= 0) LoadNow();
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		static void LoadNow()
		{
			int level = pendingLevel;
			pendingLevel = -1;
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.kept) DestroyNow(go);
			loadedLevel = level;
			Time.timeSinceLevelLoad = 0;
			loading++;
			try { scenes[level](); }
			finally { loading--; }
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null) Sync(go);
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform) Collect(child.gameObject, list);
		}

		// Brings a hierarchy's lifecycle in line with its active state: Awake on first activation, then OnEnable/OnDisable.
		internal static void Sync(GameObject root)
		{
			if (loading > 0 || root.destroyed) return;
			List<GameObject> list = new List<GameObject>();
			Collect(root, list);
			foreach (GameObject go in list)
				foreach (Component c in go.components.ToArray())
					if (!c.awoken && go.activeInHierarchy && !c.destroyed) { c.awoken = true; Call(c, "Awake"); }
			foreach (GameObject go in list)
				foreach (Component c in go.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null || !b.awoken) continue;
					bool on = go.activeInHierarchy && b.enabled && !b.destroyed;
					if (on && !b.live) { b.live = true; Call(b, "OnEnable"); }
					else if (!on && b.live) { b.live = false; Call(b, "OnDisable"); }
				}
			foreach (Coroutine co in coroutines)
				if (!co.owner.gameObject.activeInHierarchy) co.done = true;
		}

		static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition) { found = m; break; }
			methods[key] = found;
			return found;
		}

		// Calls a message method (with one argument or none) and starts it as a coroutine when it returns IEnumerator.
		internal static bool Call(Component c, string name, params object[] args)
		{
			MethodInfo m = FindMethod(c.GetType(), name, args.Length);
			if (m == null && args.Length == 1)
			{
				m = FindMethod(c.GetType(), name, 0);
				args = new object[0];
			}
			if (m == null) return false;
			if (args.Length == 1 && args[0] != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(args[0]))
				args[0] = Convert.ChangeType(args[0], m.GetParameters()[0].ParameterType);
			try
			{
				IEnumerator routine = m.Invoke(c, args) as IEnumerator;
				if (routine != null) StartCoroutine((MonoBehaviour)c, routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					received |= value == null ? Call(c, name) : Call(c, name, value);
			return received;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.owner = owner;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			co.stack.Push(routine);
			Step(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; break; }
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; break; }
				if (!more)
				{
					co.stack.Pop();
					co.done = co.stack.Count == 0;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				if (y is Coroutine && ((Coroutine)y).done) continue;
				co.wait = y;
				co.frame = frameCount;
				if (y is WaitForSeconds) co.until = Time.time + ((WaitForSeconds)y).seconds;
				break;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || co.frame >= frameCount) return false;
			if (co.wait is WaitForSeconds) return Time.time >= co.until - 1e-4f;
			if (co.wait is Coroutine) return ((Coroutine)co.wait).done;
			if (co.wait is WWW) return ((WWW)co.wait).isDone;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && Ready(co, endOfFrame)) Step(co);
			coroutines.RemoveAll(co => co.done);
		}

		internal static List<Object> FindAll(Type type, bool activeOnly)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in objects.ToArray())
			{
				if (activeOnly ? !go.activeInHierarchy : go.destroyed || go.transform.root.gameObject.asset) continue;
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found;
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (obj != null) doomed.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
		}

		static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			// A Transform passed here is only marked destroyed by the final branch, with no
			// OnDestroy and no removal from its object; Unity instead refuses to destroy a
			// Transform and logs an error.
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyNow(c);
				go.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (obj is Component && !(obj is Transform))
			{
				Component c = (Component)obj;
				Behaviour b = c as Behaviour;
				if (b != null && b.live) { b.live = false; Call(b, "OnDisable"); }
				if (c.awoken) Call(c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				coroutines.ForEach(co => { if (co.owner == c) co.done = true; });
			}
			else obj.destroyed = true;
		}

		// Instantiate: clones the hierarchy, copies serialized fields and points references inside the original at the clone.
		internal static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy;
			loading++;
			try
			{
				copy = CloneTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				copy.transform.localPosition = source.transform.position;
				copy.transform.localRotation = source.transform.rotation;
				copy.name = source.name + "(Clone)";
			}
			finally { loading--; }
			Sync(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			if (parent != null) { parent.children.Add(copy.transform); copy.transform.SetParentRaw(parent); }
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static void CopyFields(Object source, Object copy, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					Type ft = f.FieldType;
					if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					if (typeof(Delegate).IsAssignableFrom(ft) || ft.IsGenericType && ft.GetGenericTypeDefinition() != typeof(List<>)) continue;
					f.SetValue(copy, Remap(f.GetValue(source), map));
				}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null)) return map.ContainsKey(o) ? map[o] : o;
			Array array = value as Array;
			if (array != null)
			{
				Array a = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < a.Length; i++) a.SetValue(Remap(array.GetValue(i), map), i);
				return a;
			}
			IList list = value as IList;
			// An instance of a plain serializable class comes back unchanged here, so the clone
			// and the original share one object; Unity's Instantiate gives the clone its own copy
			// of such a value.
			if (list == null) return value;
			IList l = (IList)Activator.CreateInstance(value.GetType());
			foreach (object item in list) l.Add(Remap(item, map));
			return l;
		}
	}
}
