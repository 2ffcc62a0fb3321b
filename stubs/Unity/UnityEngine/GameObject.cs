// Stand-in for UnityEngine.GameObject: components, activation, tags and layers, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		/// <summary>True for a view loaded by Resources.Load: a template outside the scene that gets no callbacks.</summary>
		internal bool isAsset;
		bool active = true;

		/// <summary>
		/// Any string is accepted here and matched as given by FindGameObjectsWithTag, so an
		/// unknown tag just finds nothing; Unity throws when a tag that is not defined in the
		/// project is set or searched for.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { Engine.Activate(this); }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponentUnawake(t);
			Engine.Activate(this);
		}

		internal GameObject(string name, bool isAsset)
		{
			this.name = name;
			this.isAsset = isAsset;
			var t = new Transform();
			t.gameObject = this;
			components.Add(t);
			if (!isAsset) Engine.Register(this);
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return (Transform)components[0]; } }

		public bool activeSelf { get { return active; } internal set { active = value; } }

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == active) return;
			bool was = activeInHierarchy;
			active = value;
			bool now = activeInHierarchy;
			if (!was && now) Engine.Activate(this);
			else if (was && !now) Engine.Deactivate(this);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components) if (c is T t && !c.destroyed) list.Add(t);
			foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, list);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds a component; in an active scene object it gets Awake and OnEnable at once.</summary>
		public Component AddComponent(Type type)
		{
			Component c = AddComponentUnawake(type);
			if (!isAsset && activeInHierarchy) Engine.Wake(c);
			return c;
		}

		internal Component AddComponentUnawake(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (!isAsset && c is MonoBehaviour mb) Engine.Register(mb);
			return c;
		}

		/// <summary>Calls the named method on every script of this object (not on inactive objects).</summary>
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }


		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour mb && !c.destroyed) received |= Engine.Call(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>Finds an active scene object by name, or by "a/b/c" path from a root.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (name.Contains("/"))
				{
					string path = name.TrimStart('/');
					int slash = path.IndexOf('/');
					if (go.transform.parent != null || go.name != path.Substring(0, slash)) continue;
					Transform t = go.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				else if (go.name == name) return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects()) if (go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
	}
}
