// Stand-in for the Unity engine's player loop: the host calls Boot() once the scene is built, then Frame() or Run(seconds).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static float step = 0.02f;
		public static bool booted;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static void Add(Component c) {
			components.Add(c);
			MonoBehaviour m = c as MonoBehaviour;
			if (booted && m != null && c.gameObject.activeInHierarchy) Awake(m);
		}
		// Host side: takes a built object tree out of the scene, so it is only a template for Instantiate, as a prefab is.
		public static GameObject MakePrefab(GameObject g) {
			objects.Remove(g);
			foreach (Component c in g.components) components.Remove(c);
			foreach (Transform t in g.transform) MakePrefab(t.gameObject);
			return g;
		}
		internal static void Activated(GameObject g) {
			if (!booted) return;
			foreach (MonoBehaviour m in g.GetComponentsInChildren<MonoBehaviour>()) if (!m.awoken) Awake(m);
		}

		static void Call(MonoBehaviour m, string name) {
			Type t = m.GetType();
			string key = t.FullName + "." + name;
			MethodInfo mi;
			if (!methods.TryGetValue(key, out mi)) {
				for (Type b = t; b != null && mi == null; b = b.BaseType)
					mi = b.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[key] = mi;
			}
			if (mi == null) return;
			try {
				object r = mi.Invoke(m, null);
				if (r is IEnumerator) m.StartCoroutine((IEnumerator)r);
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
		static void Awake(MonoBehaviour m) { m.awoken = true; Call(m, "Awake"); }

		static bool Live(Component c) { return c.gameObject.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled); }

		public static void Boot() {
			booted = true;
			foreach (Component c in components.ToArray()) {
				MonoBehaviour m = c as MonoBehaviour;
				if (m != null && !m.awoken && c.gameObject.activeInHierarchy) Awake(m);
			}
			StartPending();
		}
		static void StartPending() {
			foreach (Component c in components.ToArray()) {
				MonoBehaviour m = c as MonoBehaviour;
				if (m != null && m.awoken && !m.started && Live(m)) { m.started = true; Call(m, "Start"); }
			}
		}

		static void Each(string name) {
			foreach (Component c in components.ToArray()) {
				MonoBehaviour m = c as MonoBehaviour;
				if (m != null && m.started && Live(m)) Call(m, name);
			}
		}

		public static void Frame() {
			// Time advances by a fixed step per frame, so realtimeSinceStartup is simulated rather
			// than wall-clock time as in Unity.
			Time.realtimeSinceStartup += step;
			Time.unscaledDeltaTime = step;
			Time.deltaTime = step * Time.timeScale;
			Time.fixedDeltaTime = Time.deltaTime;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			Input.BeginFrame();
			StartPending();
			// FixedUpdate runs exactly once per frame with the frame's delta; Unity runs it on its
			// own fixed timestep, zero or more times a frame.
			if (Time.timeScale > 0) Each("FixedUpdate");
			Each("Update");
			foreach (Component c in components.ToArray()) {
				MonoBehaviour m = c as MonoBehaviour;
				if (m == null || !m.started || !m.gameObject.activeInHierarchy) continue;
				foreach (Coroutine co in m.coroutines.ToArray()) Step(co);
				m.coroutines.RemoveAll(co => co.done);
			}
			Each("LateUpdate");
			foreach (Component c in components.ToArray()) if (Live(c)) c.Tick(Time.deltaTime);
			Event.current = new Event();
			// OnGUI is called once per frame here; Unity calls it once per GUI event, usually
			// several times a frame.
			Each("OnGUI");
		}

		public static void Run(float seconds) {
			for (float t = 0; t < seconds - step * 0.5f; t += step) Frame();
		}

		internal static void Step(Coroutine co) {
			if (co.done) return;
			if (co.waitFor != null && !co.waitFor.isDone) return;
			co.waitFor = null;
			while (co.stack.Count > 0) {
				IEnumerator e = co.stack.Peek();
				if (!e.MoveNext()) { co.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				if (y is WWW) co.waitFor = (WWW)y;
				return;
			}
			co.done = true;
		}
	}
}
