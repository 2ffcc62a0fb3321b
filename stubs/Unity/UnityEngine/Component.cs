// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (coroutines run by Engine).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } internal set { go = value; } }

		public Transform transform { get { return go == null ? null : go.transform; } }

		public override string name { get { return go == null ? null : go.name; } set { if (go != null) go.name = value; } }

		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }

		public Renderer renderer { get { return go.renderer; } }
		public Collider collider { get { return go.collider; } }
		public GUIText guiText { get { return go.guiText; } }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool isEnabled = true;

		/// <summary>Setting it on an active object calls OnEnable or OnDisable.</summary>
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (value == isEnabled) return;
				isEnabled = value;
				if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, onEnableCalled, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		/// <summary>Starts the named coroutine method (with at most one argument); StopCoroutine(name) stops it.</summary>
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
