// Stand-in for Unity's object model: Object, GameObject, Component, Transform, MonoBehaviour.
// Objects live in a tree of transforms; activation, the engine's messages and Instantiate behave as
// the game's scripts expect of the engine (see Engine.cs for the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || x.destroyed, yNull = ReferenceEquals(y, null) || y.destroyed;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original)
		{
			if (original is GameObject go) return Engine.Clone(go);
			if (original is Component c)
			{
				GameObject copy = Engine.Clone(c.gameObject);
				int index = c.gameObject.components.IndexOf(c);
				return copy.components[index];
			}
			// Unity can instantiate any Object, such as a material or a ScriptableObject, but this
			// stub copies only game objects and components and throws for anything else.
			throw new ArgumentException("Instantiate: unsupported object " + original);
		}

		public static void Destroy(Object target) { Engine.Destroy(target); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}
		public static Object FindObjectOfType(Type type) { return Engine.FindObjectOfType(type); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.creatingAsset;
			components.Add(new Transform { gameObjectRef = this });
			Engine.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentRef)
				{
					if (!t.gameObjectRef.activeFlag || t.gameObjectRef.destroyed) return false;
					if (t.parentRef == null && t.gameObjectRef.isAsset) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			List<GameObject> before = Engine.ActiveSubtree(this);
			activeFlag = value;
			Engine.ActivationChanged(this, before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectRef = this;
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.Subtree(this))
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				foreach (Component c in go.components) if (c is T t && !c.destroyed) found.Add(t);
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject gameObjectRef;

		public GameObject gameObject { get { return gameObjectRef; } }
		public Transform transform { get { return gameObjectRef.transform; } }
		public override string name { get { return gameObjectRef.name; } set { gameObjectRef.name = value; } }
		public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in gameObjectRef.components.ToArray())
				if (c is MonoBehaviour) Engine.Send(c, methodName, value == null ? null : new object[] { value });
		}
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentRef;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		Vector3 position_ = Vector3.zero, scale_ = Vector3.one;
		Quaternion rotation_ = Quaternion.identity;

		public Vector3 localPosition { get { return position_; } set { position_ = value; } }
		public Vector3 localScale { get { return scale_; } set { scale_ = value; } }
		public Quaternion localRotation { get { return rotation_; } set { rotation_ = value; } }
		public void Rotate(Vector3 eulerAngles) { rotation_ = rotation_ * Quaternion.Euler(eulerAngles); }

		/// <summary>
		/// Here lossyScale and position combine parent scale and offset only and ignore every
		/// rotation, whereas in Unity a parent's rotation also turns a child's offset and skews its
		/// lossy scale.
		/// </summary>
		public Vector3 lossyScale { get { return parentRef == null ? scale_ : Vector3.Scale(parentRef.lossyScale, scale_); } }
		public Vector3 position
		{
			get { return parentRef == null ? position_ : parentRef.position + Vector3.Scale(parentRef.lossyScale, position_); }
			set { position_ = parentRef == null ? value : Divide(value - parentRef.position, parentRef.lossyScale, position_); }
		}

		static Vector3 Divide(Vector3 v, Vector3 s, Vector3 keep)
		{
			return new Vector3(Math.Abs(s.x) < 1e-6f ? keep.x : v.x / s.x, Math.Abs(s.y) < 1e-6f ? keep.y : v.y / s.y, Math.Abs(s.z) < 1e-6f ? keep.z : v.z / s.z);
		}

		/// <summary>
		/// Built from position and lossy scale only, so unlike Unity's matrix it carries no
		/// rotation; worldToLocalMatrix likewise inverts just scale and translation.
		/// </summary>
		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TS(position, lossyScale); } }
		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Vector3 s = lossyScale, p = position;
				Vector3 inv = new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);
				return Matrix4x4.TS(new Vector3(-p.x * inv.x, -p.y * inv.y, -p.z * inv.z), inv);
			}
		}

		// Setting the parent keeps the world position and scale, as the engine does.
		public Transform parent
		{
			get { return parentRef; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (newParent == parentRef) return;
			Vector3 world = position, worldScale = lossyScale;
			List<GameObject> before = Engine.ActiveSubtree(gameObject);
			if (parentRef != null) parentRef.children.Remove(this);
			parentRef = newParent;
			if (newParent != null) newParent.children.Add(this);
			// Unity also keeps the world rotation when worldPositionStays is true; this stub keeps
			// only position and scale and leaves localRotation as it was.
			if (worldPositionStays)
			{
				position = world;
				if (newParent != null) scale_ = Divide(worldScale, newParent.lossyScale, scale_);
				else scale_ = worldScale;
			}
			Engine.ActivationChanged(gameObject, before);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parentRef) if (t == parent) return true;
			return false;
		}

		public Transform root { get { Transform t = this; while (t.parentRef != null) t = t.parentRef; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class MonoBehaviour : Component
	{
		[NonSerialized] internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
	}

	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
