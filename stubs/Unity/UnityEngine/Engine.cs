// The stand-in's own host API (not a Unity type): runs the lifecycle, coroutines and destroys frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>What the host (Start/ or a test) calls: Step advances one frame, Pause raises OnApplicationPause,
	/// Reachability sets the network state, Reset empties the scene.</summary>
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>Set by Application.Quit; the host ends its loop.</summary>
		public static bool QuitRequested;

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }

		internal static GameObject[] SceneObjects() { return objects.ToArray(); }

		/// <summary>The scene's root objects, in the order they were made.</summary>
		public static GameObject[] Roots() { return objects.FindAll(go => go.transform.parent == null).ToArray(); }

		/// <summary>Advances one frame by deltaTime seconds: Start, FixedUpdate, Update, coroutines, LateUpdate,
		/// end-of-frame coroutines, then the destroys of the frame.</summary>
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (!mb.started && mb.awoken && Live(mb))
					{
						mb.started = true;
						any = true;
						Call(mb, "Start");
					}
			}
			// FixedUpdate is called exactly once for every Step, whatever deltaTime is; Unity
			// instead runs FixedUpdate zero, one or several times per frame to keep pace with its
			// fixed timestep.
			foreach (string message in new[] { "FixedUpdate", "Update" }) CallAll(message);
			RunCoroutines(false);
			CallAll("LateUpdate");
			RunCoroutines(true);
			foreach (var pair in destroys.ToArray())
				if (pair.Value <= Time.time) { destroys.Remove(pair); DestroyNow(pair.Key); }
		}

		/// <summary>Raises OnApplicationPause(paused) on every active script.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnApplicationPause", paused);
		}

		/// <summary>Destroys every scene object at once and sets the clock back (for tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroys.Clear();
			Time.Reset();
			Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && Live(mb)) Call(mb, message);
		}

		/// <summary>Awake and OnEnable for the scripts of an active object and its active children.</summary>
		internal static void Activate(GameObject go)
		{
			if (go.isAsset || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) if (go.activeInHierarchy) Wake(c);
			foreach (Transform child in go.transform) Activate(child.gameObject);
		}

		internal static void Wake(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.destroyed) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.onEnableCalled = true;
				Call(mb, "OnEnable");
			}
		}

		/// <summary>OnDisable for the scripts of an object that became inactive; its coroutines stop.</summary>
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb, co => true);
					Disable(mb);
				}
			foreach (Transform child in go.transform) Deactivate(child.gameObject);
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnableCalled) return;
			mb.onEnableCalled = false;
			Call(mb, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.gameObject == null || mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabled) Wake(mb);
			else Disable(mb);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (obj == null) return;
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				go.transform.Detach();
				Dispose(go);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb, co => true);
					Disable(mb);
					if (mb.awoken) Call(mb, "OnDestroy");
					behaviours.Remove(mb);
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}

		static void Dispose(GameObject go)
		{
			foreach (Transform child in go.transform) Dispose(child.gameObject);
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb, co => true);
					if (mb.awoken) Call(mb, "OnDestroy");
					behaviours.Remove(mb);
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			objects.Remove(go);
		}

		// ---- callbacks by name

		/// <summary>The instance method of that name (public or private, here or in a base class) taking no argument
		/// or one that fits value.</summary>
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			string key = type.FullName + ":" + name + ":" + (value == null ? "" : value.GetType().FullName);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { found = m; break; }
					if (ps.Length == 0 && found == null) found = m;
				}
			methods[key] = found;
			return found;
		}

		internal static bool Call(MonoBehaviour mb, string name, object value = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, value);
			if (m == null) return false;
			Invoke(mb, m, value);
			return true;
		}

		static void Invoke(MonoBehaviour mb, MethodInfo m, object value)
		{
			try
			{
				object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value });
				if (result is IEnumerator routine && m.Name == "Start") StartCoroutine(mb, routine, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// ---- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && match(c)) { c.done = true; coroutines.Remove(c); }
		}

		static void Advance(Coroutine c)
		{
			c.frame = Time.frameCount;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || c.done) { c.done = true; coroutines.Remove(c); return; }
			object y = c.routine.Current;
			if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
			if (y is IEnumerator nested) y = StartCoroutine(c.owner, nested, null);
			c.wait = y;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || (c.wait is WaitForEndOfFrame) != endOfFrame) continue;
				if (!endOfFrame && c.frame >= Time.frameCount) continue;
				object w = c.wait;
				// Any yielded value other than WaitForSeconds, WWW or Coroutine, null included,
				// counts as ready and resumes the coroutine in the next frame's pass after Update;
				// only WaitForEndOfFrame is held back for the pass after LateUpdate.
				bool ready = w is WaitForSeconds ? Time.time >= c.until
					: w is WWW www ? www.isDone
					: w is Coroutine other ? other.done
					: true;
				if (ready) Advance(c);
			}
		}
	}

	/// <summary>A running coroutine; yielding it waits until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
