// Not a Unity API: the engine's part of the UnityEngine stand-in, which the host drives. It holds
// the live objects, calls the engine's messages (Awake, OnEnable, Start, Update, OnDisable,
// OnApplicationPause, OnApplicationQuit, OnDestroy) by reflection as Unity does, runs coroutines,
// Invoke and the tweens once per frame with a fixed time step, and loads scenes through a builder
// that the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal int resumeFrame;
		internal float resumeTime;
		internal bool done;
	}

	public static class Engine
	{
		/// <summary>
		/// Unlike Unity, whose frame times vary, game time here grows by exactly this step every
		/// frame, so 30 frames make one second.
		/// </summary>
		public const float FrameStep = 1f / 30f;

		// Host settings
		public static Func<string, bool> SceneBuilder;
		public static int ScreenWidth = 640, ScreenHeight = 960;
		public static string ServerFolder;
		public static bool QuitRequested;

		// Input for the current frame, set by the host
		public static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();
		public static bool MouseHeld;
		public static Vector3 MousePosition;

		internal static bool creatingAsset;
		static bool building;
		static bool inEndOfFrame;
		internal static int frame;
		internal static float time;
		internal static string loadedLevel = string.Empty;
		static string pendingLevel;

		static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<Component> components = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<Action> nextFrame = new List<Action>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<(Type, string, string), MethodInfo> methodCache = new Dictionary<(Type, string, string), MethodInfo>();

		#region Building
		/// <summary>Objects created inside this call are prefabs: kept as assets, sent no messages.</summary>
		public static GameObject CreateAsset(string name, Action<GameObject> fill = null)
		{
			bool was = creatingAsset;
			creatingAsset = true;
			try
			{
				GameObject go = new GameObject(name);
				fill?.Invoke(go);
				return go;
			}
			finally { creatingAsset = was; }
		}

		/// <summary>Loads a scene as Application.LoadLevel does: drops all but the kept objects and asks the builder.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (go.transform.parentRef == null && !go.keepOnLoad && !go.isAsset && !go.destroyed) DestroyNow(go);
			}
			loadedLevel = name;
			building = true;
			bool known;
			try { known = SceneBuilder != null && SceneBuilder(name); }
			finally { building = false; }
			if (!known) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			AwakePending();
		}

		internal static void Register(GameObject go) { gameObjects.Add(go); }

		internal static void ComponentAdded(Component c)
		{
			components.Add(c);
			if (!building && c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Wake(mb);
		}

		static void AwakePending()
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake");
			}
			if (mb.gameObject.activeInHierarchy && !mb.destroyed) Send(mb, "OnEnable");
		}
		#endregion

		#region Hierarchy and activation
		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			Stack<Transform> stack = new Stack<Transform>();
			stack.Push(root.transform);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				list.Add(t.gameObject);
				for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
			}
			return list;
		}

		internal static List<GameObject> ActiveSubtree(GameObject root)
		{
			return Subtree(root).Where(g => g.activeInHierarchy).ToList();
		}

		internal static void ActivationChanged(GameObject root, List<GameObject> activeBefore)
		{
			if (building) return;
			HashSet<GameObject> was = new HashSet<GameObject>(activeBefore);
			foreach (GameObject go in Subtree(root))
			{
				bool now = go.activeInHierarchy;
				if (now == was.Contains(go)) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
					if (now) Wake(mb);
					else Disable(mb);
				}
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.awoken) return;
			StopCoroutines(mb);
			Send(mb, "OnDisable");
		}

		internal static Object FindObjectOfType(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed && c.gameObject.activeInHierarchy) return c;
			return null;
		}

		/// <summary>The active components of a type, in creation order (for the host).</summary>
		public static IEnumerable<T> FindAll<T>() where T : Component
		{
			return components.OfType<T>().Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToList();
		}

		internal static void Destroy(Object target)
		{
			if (target != null && !toDestroy.Contains(target)) toDestroy.Add(target);
		}

		static void DestroyNow(Object target)
		{
			if (target.destroyed) return;
			GameObject go = target as GameObject;
			if (go == null)
			{
				Component c = (Component)target;
				if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Disable(mb);
				if (c is MonoBehaviour woken && woken.awoken) Send(woken, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				components.Remove(c);
				return;
			}
			foreach (GameObject g in Subtree(go))
			{
				foreach (Component c in g.components)
				{
					if (c is MonoBehaviour mb && g.activeInHierarchy) Disable(mb);
					if (c is MonoBehaviour woken && woken.awoken) Send(woken, "OnDestroy");
				}
			}
			foreach (GameObject g in Subtree(go))
			{
				g.destroyed = true;
				foreach (Component c in g.components) { c.destroyed = true; components.Remove(c); }
				gameObjects.Remove(g);
			}
			if (go.transform.parentRef != null) go.transform.parentRef.children.Remove(go.transform);
		}
		#endregion

		#region Instantiate
		internal static GameObject Clone(GameObject original)
		{
			List<GameObject> sources = Subtree(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			bool wasBuilding = building;
			bool wasAsset = creatingAsset;
			building = true;
			creatingAsset = false;
			List<GameObject> copies = new List<GameObject>();
			try
			{
				foreach (GameObject src in sources)
				{
					GameObject copy = new GameObject(src == original ? src.name + "(Clone)" : src.name);
					copy.activeFlag = src.activeFlag;
					copy.layer = src.layer;
					map[src] = copy;
					map[src.transform] = copy.transform;
					copies.Add(copy);
					for (int i = 1; i < src.components.Count; i++)
					{
						Component sc = src.components[i];
						Component cc = (Component)Activator.CreateInstance(sc.GetType(), true);
						cc.gameObjectRef = copy;
						copy.components.Add(cc);
						components.Add(cc);
						map[sc] = cc;
					}
				}
				for (int s = 0; s < sources.Count; s++)
				{
					GameObject src = sources[s], copy = copies[s];
					if (src != original) copy.transform.parentRef = (Transform)map[src.transform.parentRef];
					if (src != original) copy.transform.parentRef.children.Add(copy.transform);
					for (int i = 0; i < src.components.Count; i++) CopyFields(src.components[i], copy.components[i], map);
				}
			}
			finally
			{
				building = wasBuilding;
				creatingAsset = wasAsset;
			}
			// The copy is placed at the root of the scene.
			GameObject root = copies[0];
			if (!building)
			{
				foreach (GameObject go in copies)
					if (go.activeInHierarchy)
						foreach (Component c in go.components.ToArray())
							if (c is MonoBehaviour mb && !mb.awoken) Wake(mb);
			}
			return root;
		}

		// Copies what the engine would serialise: every field of the engine's own types, and the
		// public (or [SerializeField]) fields of the game's types. References into the copied tree
		// point at the copies.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			Assembly engine = typeof(Engine).Assembly;
			for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					bool own = t.Assembly == engine;
					if (!own && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		/// <summary>
		/// Only engine objects are swapped for their copies, and only arrays and generic lists are
		/// rebuilt. Any other reference, such as a dictionary or an instance of a plain
		/// serialisable class, ends up shared by the original and the copy. Unity's Instantiate
		/// instead gives the copy its own duplicate of a serialisable class, and does not carry a
		/// dictionary over at all.
		/// </summary>
		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
			if (value is Array a)
			{
				Array copy = (Array)a.Clone();
				if (a.Rank == 1) for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
		#endregion

		#region Messages
		/// <summary>Calls a method by name on a component, public or not, as the engine's messages do.</summary>
		public static bool Send(Component target, string method, object[] args = null)
		{
			MethodInfo m = FindMethod(target.GetType(), method, args == null ? Type.EmptyTypes : args.Select(a => a?.GetType() ?? typeof(object)).ToArray());
			if (m == null) return false;
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		static MethodInfo FindMethod(Type type, string method, Type[] argTypes)
		{
			var key = (type, method, string.Join(",", argTypes.Select(t => t.FullName)));
			if (methodCache.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == argTypes.Length
						&& x.GetParameters().Select(p => p.ParameterType).Zip(argTypes, (p, a) => p.IsAssignableFrom(a)).All(ok => ok));
			}
			methodCache[key] = m;
			return m;
		}

		static void SendToAll(string method, object[] args = null)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, method, args);
		}

		/// <summary>The device leaves (true) or returns to the game. Leaving writes the preferences, as on a phone.</summary>
		public static void Pause(bool paused)
		{
			SendToAll("OnApplicationPause", new object[] { paused });
			if (paused) PlayerPrefs.Save();
		}

		/// <summary>Ends the run as the engine does on a device: OnApplicationQuit, then the preferences are written.</summary>
		public static void Quit()
		{
			SendToAll("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>Runs an action at the start of the next frame (callbacks of outside services).</summary>
		public static void Post(Action action) { nextFrame.Add(action); }

		internal static void RequestLevel(string name) { pendingLevel = name; }
		#endregion

		#region Coroutines and Invoke
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)owner) co.done = true;
		}

		internal static void Invoke(MonoBehaviour target, string method, float delay)
		{
			invokes.Add((target, method, time + delay));
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; return; }
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waitFor = y;
				co.resumeFrame = frame + 1;
				if (y is WaitForSeconds w) co.resumeTime = time + w.seconds;
				if (y is WaitForEndOfFrame && !inEndOfFrame) co.resumeFrame = frame;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.done || co.owner.destroyed) return false;
			object w = co.waitFor;
			if (w is WaitForEndOfFrame) return endOfFrame && frame >= co.resumeFrame;
			if (endOfFrame) return false;
			// The tolerance absorbs float rounding in the summed steps. A 1 s wait started at time
			// 0 should end once 30 steps of 1/30 have been added, but that sum can land just under
			// 1 rather than on it.
			if (w is WaitForSeconds) return frame >= co.resumeFrame && time >= co.resumeTime - 1e-4f;
			if (w is WWW www) return www.isDone;
			if (w is Coroutine other) return other.done;
			return frame >= co.resumeFrame;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray()) if (Ready(co, endOfFrame)) Advance(co);
			coroutines.RemoveAll(c => c.done || c.owner.destroyed);
		}
		#endregion

		#region Frame
		public static float Time { get { return time; } }

		/// <summary>One frame: Start, Update, coroutines and Invoke, tweens, end of frame, scene load, destroy.</summary>
		public static void Step()
		{
			frame++;
			time += FrameStep;
			Action[] posted = nextFrame.ToArray();
			nextFrame.Clear();
			foreach (Action a in posted)
			{
				try { a(); } catch (Exception e) { Debug.LogException(e); }
			}

			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour mb && mb.awoken && !mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy)
				{
					mb.started = true;
					Send(mb, "Start");
				}
			}
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour mb && mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "Update");
			}
			foreach (var inv in invokes.ToArray())
			{
				if (inv.at > time + 1e-4f) continue;
				invokes.Remove(inv);
				if (!inv.target.destroyed) Send(inv.target, inv.method);
			}
			RunCoroutines(false);
			Go.UpdateTweens(FrameStep);

			inEndOfFrame = true;
			// Unity resumes these after the frame has been rendered. Nothing is rendered here, so
			// they run straight after the tweens, before the scene load and the destroys below.
			RunCoroutines(true);
			inEndOfFrame = false;

			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
			// Objects are destroyed only here, after the end-of-frame coroutines, while Unity
			// destroys them before rendering and so before those coroutines. A coroutine waiting
			// for the end of the frame therefore still finds an object destroyed in that frame
			// alive here.
			foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
			toDestroy.Clear();
			KeysUp.Clear();
		}

		/// <summary>True while something the player waits for is under way: a tween, a short wait, a download, a level load.</summary>
		public static bool Busy
		{
			get
			{
				if (Go.HasRunningTweens || pendingLevel != null || nextFrame.Count > 0) return true;
				if (invokes.Any(i => i.at - time <= 3f)) return true;
				foreach (Coroutine co in coroutines)
				{
					if (co.done || co.owner.destroyed) continue;
					if (co.waitFor is WaitForSeconds && co.resumeTime - time <= 3f) return true;
					if (co.waitFor is WaitForEndOfFrame || co.waitFor is WWW || co.waitFor is int) return true;
				}
				return false;
			}
		}
		#endregion
	}
}
