// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, the transform hierarchy and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }

		/// <summary>
		/// Only a reference null check here; Unity also reports destroyed objects as false.
		/// </summary>
		public static implicit operator bool(Object o) { return (object)o != null; }
		public override string ToString() { return name; }

		/// <summary>
		/// The copy keeps the original name, where Unity appends "(Clone)"; a non-GameObject is
		/// copied alone by MemberwiseClone, whereas Unity copies its whole GameObject and returns
		/// the matching component.
		/// </summary>
		public static Object Instantiate(Object original) {
			if (original is GameObject) return ((GameObject)original).Clone(null);
			return (Object)original.MemberwiseClone();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.objects.Add(this);
		}
		public GameObject(string name, params Type[] comps) : this(name) {
			foreach (Type t in comps) AddComponent(t);
		}

		void Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
		}

		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		/// <summary>
		/// Only Awake is sent on activation and nothing on deactivation; Unity also sends OnEnable
		/// and OnDisable.
		/// </summary>
		public void SetActive(bool value) {
			if (value && !activeSelfValue) {
				activeSelfValue = true;
				if (activeInHierarchy) Engine.Activated(this);
			}
			activeSelfValue = value;
		}

		/// <summary>
		/// Awake runs here only after Engine.Boot; Unity runs it at once for an active object.
		/// </summary>
		public Component AddComponent(Type t) {
			Component c = (Component)Activator.CreateInstance(t);
			Attach(c);
			Engine.Add(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component GetComponent(Type t) {
			foreach (Component c in components) if (t.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : class {
			foreach (Component c in components) if (c is T) return c as T;
			return null;
		}
		public Component GetComponent(string type) {
			foreach (Component c in components) if (c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : class {
			List<T> l = new List<T>();
			foreach (Component c in components) if (c is T) l.Add(c as T);
			return l.ToArray();
		}
		internal void CollectInChildren(Type t, IList list, bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components) if (t.IsInstanceOfType(c)) list.Add(c);
			foreach (Transform ch in transform.children) ch.gameObject.CollectInChildren(t, list, includeInactive);
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
			List<T> l = new List<T>();
			CollectInChildren(typeof(T), l, includeInactive);
			return l.ToArray();
		}
		public Component[] GetComponentsInChildren(Type t) { return GetComponentsInChildren(t, false); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) {
			List<Component> l = new List<Component>();
			CollectInChildren(t, l, includeInactive);
			return l.ToArray();
		}

		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public static GameObject Find(string name) {
			if (name.Contains("/")) {
				string[] parts = name.TrimStart('/').Split('/');
				foreach (GameObject g in Engine.objects)
					if (g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy) {
						Transform t = g.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject g in Engine.objects) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}

		internal GameObject Clone(Transform parent) {
			GameObject g = new GameObject(name);
			g.tag = tag; g.layer = layer; g.activeSelfValue = activeSelfValue;
			Transform t = g.transform;
			t.localPosition = transform.localPosition; t.localRotation = transform.localRotation; t.localScale = transform.localScale;
			if (parent != null) t.SetParentLocal(parent);
			foreach (Component c in components) {
				if (c is Transform) continue;
				Component copy = c.CopyFor(g);
				g.Attach(copy);
			}
			foreach (Transform ch in transform.children.ToArray()) ch.gameObject.Clone(t);
			foreach (Component c in g.components) c.FixReferences(this, g);
			if (parent == null) g.RegisterTree();
			return g;
		}
		void RegisterTree() {
			foreach (Component c in components) if (!(c is Transform)) Engine.Add(c);
			foreach (Transform ch in transform.children) ch.gameObject.RegisterTree();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public GUIText guiText { get { return gameObject.guiText; } }
		public GUITexture guiTexture { get { return gameObject.guiTexture; } }
		public Animation animation { get { return gameObject.animation; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Camera camera { get { return gameObject.camera; } }
		public Collider collider { get { return gameObject.collider; } }
		public ParticleEmitter particleEmitter { get { return gameObject.particleEmitter; } }
		public Component GetComponent(Type t) { return gameObject.GetComponent(t); }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : class { return gameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t) { return gameObject.GetComponentsInChildren(t); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return gameObject.GetComponentsInChildren(t, includeInactive); }

		internal virtual void Tick(float dt) { }
		/// <summary>
		/// Copies by MemberwiseClone, so list and array fields are shared between original and
		/// copy; Unity's Instantiate gives the copy its own serialized values.
		/// </summary>
		internal virtual Component CopyFor(GameObject g) {
			Component c = (Component)MemberwiseClone();
			c.gameObject = g;
			return c;
		}
		// After a deep copy, fields that pointed into the original's hierarchy point at the copy's.
		internal virtual void FixReferences(GameObject from, GameObject to) {
			for (Type t = GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject)) {
						Object o = f.GetValue(this) as Object;
						Object m = Map(o, from, to);
						if (!ReferenceEquals(m, o)) f.SetValue(this, m);
					}
				}
		}
		internal static Object Map(Object o, GameObject from, GameObject to) {
			if ((object)o == null) return o;
			GameObject g = o is GameObject ? (GameObject)o : o is Component ? ((Component)o).gameObject : null;
			if (g == null) return o;
			List<int> path = new List<int>();
			Transform t = g.transform;
			while (t != null && t != from.transform) { path.Insert(0, t.parentT == null ? -1 : t.parentT.children.IndexOf(t)); t = t.parentT; }
			if (t == null) return o;
			Transform target = to.transform;
			foreach (int i in path) target = target.children[i];
			if (o is GameObject) return target.gameObject;
			return target.gameObject.components[g.components.IndexOf((Component)o)];
		}
	}

	public class Behaviour : Component {
		bool _enabled = true;
		/// <summary>
		/// Setting enabled sends no OnEnable or OnDisable here, unlike Unity.
		/// </summary>
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
	}

	public class YieldInstruction { }
	public class Coroutine : YieldInstruction {
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal WWW waitFor;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour {
		internal List<Coroutine> coroutines = new List<Coroutine>();
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine();
			c.stack.Push(routine);
			coroutines.Add(c);
			Engine.Step(c);
			return c;
		}
		public void StopAllCoroutines() { foreach (Coroutine c in coroutines) c.done = true; coroutines.Clear(); }
		internal override Component CopyFor(GameObject g) {
			MonoBehaviour m = (MonoBehaviour)base.CopyFor(g);
			m.coroutines = new List<Coroutine>();
			m.awoken = m.started = false;
			return m;
		}
	}

	public class Transform : Component, IEnumerable {
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentT; }
			set { SetParent(value, true); }
		}
		/// <summary>
		/// Only position and rotation are kept; Unity also adjusts localScale to keep the world
		/// scale.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 pos = position; Quaternion rot = rotation;
			SetParentLocal(p);
			if (worldPositionStays) { position = pos; rotation = rot; }
		}
		internal void SetParentLocal(Transform p) {
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
		}
		public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				Transform found = null;
				foreach (Transform c in t.children) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return parentT == null ? m : parentT.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
		public Vector3 position {
			get { return parentT == null ? localPosition : parentT.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
			set { localPosition = parentT == null ? value : parentT.localToWorldMatrix.inverse.MultiplyPoint3x4(value); }
		}
		public Quaternion rotation {
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale {
			get { Vector3 s = localScale; for (Transform t = parentT; t != null; t = t.parentT) s = Vector3.Scale(s, t.localScale); return s; }
		}
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }

		internal override Component CopyFor(GameObject g) { throw new InvalidOperationException(); }
	}

}
