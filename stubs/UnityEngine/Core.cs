// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, the transform hierarchy and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }
		public HideFlags hideFlags;

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		protected virtual Object CloneObject() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original) {
			if (original is GameObject) return ((GameObject)original).Clone(null);
			if (original is Component) {
				Component c = (Component)original;
				GameObject copy = c.gameObject.Clone(null);
				return copy.components[c.gameObject.components.IndexOf(c)];
			}
			return original.CloneObject();
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object o = Instantiate(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : o is Component ? ((Component)o).transform : null;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static void Destroy(Object o) {
			if (IsNull(o)) return;
			if (o is GameObject) ((GameObject)o).DestroyTree();
			else if (o is Transform) ((Transform)o).gameObject.DestroyTree();
			else if (o is Component) { Component c = (Component)o; c.gameObject.components.Remove(c); c.destroyed = true; Engine.Remove(c); }
			else o.destroyed = true;
		}
		public static void Destroy(Object o, float t) { Destroy(o); }
		public static void DestroyImmediate(Object o) { Destroy(o); }
		public static void DontDestroyOnLoad(Object o) { }
		public static T FindObjectOfType<T>() where T : Object {
			foreach (Component c in Engine.components) if (c is T && c.gameObject.activeInHierarchy) return c as T;
			return null;
		}
	}

	public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 4 }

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
			get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value) {
			if (value && !activeSelfValue) {
				activeSelfValue = true;
				if (activeInHierarchy) Engine.Activated(this);
			}
			activeSelfValue = value;
		}
		public void SetActiveRecursively(bool value) {
			SetActive(value);
			foreach (Transform c in transform) c.gameObject.SetActiveRecursively(value);
		}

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
		public T GetComponentInChildren<T>() where T : Component { T[] a = GetComponentsInChildren<T>(); return a.Length > 0 ? a[0] : null; }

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
		public static GameObject FindWithTag(string tag) {
			foreach (GameObject g in Engine.objects) if (g.tag == tag && g.activeInHierarchy) return g;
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
		internal void DestroyTree() {
			if (transform.parent != null) transform.parent.children.Remove(transform);
			transform.parentT = null;
			MarkDestroyed();
		}
		void MarkDestroyed() {
			destroyed = true;
			Engine.objects.Remove(this);
			foreach (Component c in components) { c.destroyed = true; Engine.Remove(c); }
			foreach (Transform ch in transform.children) ch.gameObject.MarkDestroyed();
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
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }

		internal virtual void Tick(float dt) { }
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
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float s) { seconds = s; }
	}
	public class Coroutine : YieldInstruction {
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal float waitUntil;
		internal WWW waitFor;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour {
		internal List<Coroutine> coroutines = new List<Coroutine>();
		internal bool awoken, started;
		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine();
			c.stack.Push(routine);
			coroutines.Add(c);
			Engine.Step(c);
			return c;
		}
		public void StopAllCoroutines() { foreach (Coroutine c in coroutines) c.done = true; coroutines.Clear(); }
		public void StopCoroutine(Coroutine c) { c.done = true; coroutines.Remove(c); }
		public static void print(object message) { Debug.Log(message); }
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
		public void SetParent(Transform p) { SetParent(p, true); }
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
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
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
		public Transform FindChild(string n) { return Find(n); }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
		public void DetachChildren() { foreach (Transform c in children.ToArray()) c.parent = null; }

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
		public Vector3 InverseTransformPoint(Vector3 p) { return localToWorldMatrix.inverse.MultiplyPoint3x4(p); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public void Translate(Vector3 d) { position += rotation * d; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Translate(Vector3 d, Space s) { if (s == Space.World) position += d; else Translate(d); }
		public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 euler, Space s) { if (s == Space.World) rotation = Quaternion.Euler(euler) * rotation; else Rotate(euler); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Vector3 target, Vector3 up) { Vector3 d = target - position; if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, up); }
		public void LookAt(Transform target) { LookAt(target.position); }

		internal override Component CopyFor(GameObject g) { throw new InvalidOperationException(); }
	}

	public enum Space { World, Self }
}
