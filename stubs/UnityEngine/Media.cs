// Stand-in for the Unity engine (UnityEngine): assets (materials, textures, meshes, clips, fonts), renderers, the
// camera's projections, legacy Animation, audio sources, GUIText/GUITexture, particles, colliders and immediate-mode GUI.
// There is no renderer: nothing is drawn; the state the scripts set and read is kept and advanced each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Shader : Object {
		public static void WarmupAllShaders() { }
	}
	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader;
		Dictionary<string, object> props = new Dictionary<string, object>();
		public Material() { }
		/// <summary>
		/// Copies only color, mainTexture, shader and name, not values stored through SetTexture or
		/// SetTextureOffset, while Unity's copy constructor copies every property.
		/// </summary>
		public Material(Material m) { color = m.color; mainTexture = m.mainTexture; shader = m.shader; name = m.name; }
		/// <summary>
		/// Values are only stored in a private table, so setting "_MainTex" does not change
		/// mainTexture here, as it does in Unity.
		/// </summary>
		public void SetTexture(string n, Texture t) { props[n] = t; }
		public void SetTextureOffset(string n, Vector2 o) { props[n + "_offset"] = o; }
	}
	public class Texture : Object {
		public int width = 1, height = 1;
	}
	public enum TextureFormat { ARGB32, RGB24, RGBA32, Alpha8 }
	public class Texture2D : Texture {
		Color[] pixels;
		public Texture2D(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
		public Texture2D(int w, int h, TextureFormat f, bool mip) : this(w, h) { }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public void SetPixels(Color[] c) { pixels = (Color[])c.Clone(); }
		public void SetPixels(int x, int y, int w, int h, Color[] c) {
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, c[j * w + i]);
		}
		public void Apply() { }
	}
	public class Font : Object { }

	public class AudioClip : Object {
		public float length = 1;
		public int frequency = 44100;
		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public static class AudioListener {
		public static float volume = 1;
		public static bool pause;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop, playOnAwake = true, mute, ignoreListenerVolume, ignoreListenerPause;
		public float time;
		bool playing, paused;
		public bool isPlaying { get { return playing && !paused; } }
		public int timeSamples {
			get { return clip == null ? 0 : (int)(time * clip.frequency); }
			set { time = clip == null ? 0 : value / (float)clip.frequency; }
		}
		public void Play() { playing = true; paused = false; if (clip != null && time >= clip.length) time = 0; }
		/// <summary>
		/// The delay argument is ignored and playback starts at once, while Unity waits that many
		/// samples before playing.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void Stop() { playing = paused = false; time = 0; }
		public void Pause() { paused = true; }
		internal override void Tick(float dt) {
			if (!isPlaying || clip == null || AudioListener.pause && !ignoreListenerPause) return;
			time += Time.unscaledDeltaTime * Mathf.Abs(pitch);
			if (time >= clip.length) {
				if (loop) time = Mathf.Repeat(time, clip.length);
				else { playing = false; time = 0; }
			}
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 5 }

	public class AnimationClip : Object {
		public float length = 1;
		public WrapMode wrapMode;
		public AnimationClip() { }
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AnimationState {
		public string name;
		public AnimationClip clip;
		public float time, speed = 1, weight;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		internal float fadeTarget = -1, fadeSpeed;
		internal bool queued;
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return time / length; } set { time = value * length; } }
		public void AddMixingTransform(Transform t) { }
		public void AddMixingTransform(Transform t, bool recursive) { }
		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
	}

	public class Animation : Behaviour, IEnumerable {
		List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public WrapMode wrapMode;

		public void AddClip(AnimationClip c, string name) {
			AnimationState s = this[name];
			if (s == null) { s = new AnimationState(); s.name = name; states.Add(s); }
			s.clip = c;
			s.wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode;
		}
		public AnimationState this[string name] {
			get { foreach (AnimationState s in states) if (s.name == name) return s; return null; }
		}
		public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
		public bool isPlaying { get { foreach (AnimationState s in states) if (s.enabled) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		void StopOthers(AnimationState keep, PlayMode mode) {
			foreach (AnimationState s in states)
				if (s != keep && (mode == PlayMode.StopAll || s.layer == keep.layer)) { s.enabled = false; s.weight = 0; s.time = 0; s.queued = false; }
		}
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode) {
			AnimationState s = this[name];
			if (s == null) return false;
			StopOthers(s, mode);
			if (!s.enabled) s.time = s.speed < 0 ? s.length : 0;
			s.enabled = true; s.weight = 1; s.fadeTarget = -1; s.queued = false;
			return true;
		}
		public void CrossFade(string name) { CrossFade(name, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string name, float fade) { CrossFade(name, fade, PlayMode.StopSameLayer); }
		public void CrossFade(string name, float fade, PlayMode mode) {
			AnimationState s = this[name];
			if (s == null) return;
			foreach (AnimationState o in states)
				if (o != s && o.enabled && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.fadeTarget = 0; o.fadeSpeed = fade > 0 ? 1 / fade : 1000; }
			if (!s.enabled) { s.time = s.speed < 0 ? s.length : 0; s.weight = 0; }
			s.enabled = true; s.queued = false;
			s.fadeTarget = 1; s.fadeSpeed = fade > 0 ? 1 / fade : 1000;
		}
		public AnimationState CrossFadeQueued(string name) { return CrossFadeQueued(name, 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string name, float fade) { return CrossFadeQueued(name, fade, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string name, float fade, QueueMode q) { return CrossFadeQueued(name, fade, q, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string name, float fade, QueueMode q, PlayMode mode) {
			AnimationState s = this[name];
			if (s == null) return null;
			bool busy = false;
			foreach (AnimationState o in states) if (o != s && o.enabled && o.layer == s.layer) busy = true;
			if (q == QueueMode.PlayNow || !busy) CrossFade(name, fade, mode);
			else { s.queued = true; s.fadeSpeed = fade > 0 ? 1 / fade : 1000; }
			return s;
		}
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0; s.queued = false; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0; s.queued = false; } }
		public void Rewind() { foreach (AnimationState s in states) s.time = 0; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0; }

		internal override void Tick(float dt) {
			foreach (AnimationState s in states) {
				if (!s.enabled) continue;
				if (s.fadeTarget >= 0) {
					s.weight = Mathf.MoveTowards(s.weight, s.fadeTarget, s.fadeSpeed * dt);
					if (s.weight == s.fadeTarget) { if (s.fadeTarget == 0) { s.enabled = false; s.time = 0; } s.fadeTarget = -1; }
				}
				s.time += dt * s.speed;
				WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				bool ended = s.speed >= 0 ? s.time >= s.length : s.time <= 0;
				if (!ended || !s.enabled) continue;
				// PingPong wraps around to the start exactly as Loop does here, while Unity plays
				// a PingPong clip backwards and forwards in turn.
				if (w == WrapMode.Loop || w == WrapMode.PingPong) s.time = Mathf.Repeat(s.time, s.length);
				else if (w == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0, s.length);
				else { s.enabled = false; s.weight = 0; s.time = 0; }
			}
			foreach (AnimationState q in states)
				if (q.queued) {
					bool busy = false;
					foreach (AnimationState o in states) if (o != q && o.enabled && o.layer == q.layer) busy = true;
					if (!busy) CrossFade(q.name, q.fadeSpeed > 0 ? 1 / q.fadeSpeed : 0);
				}
		}
		internal override Component CopyFor(GameObject g) {
			Animation a = (Animation)base.CopyFor(g);
			a.states = new List<AnimationState>();
			foreach (AnimationState s in states) a.states.Add(s.Copy());
			return a;
		}
	}

	public struct Bounds {
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.y >= a.y && p.z >= a.z && p.x <= b.x && p.y <= b.y && p.z <= b.z; }
	}

	public struct BoneWeight {
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public BoneWeight[] boneWeights = new BoneWeight[0];
		public Matrix4x4[] bindposes = new Matrix4x4[0];
		public int vertexCount { get { return vertices.Length; } }
		public Bounds bounds {
			get {
				if (vertices.Length == 0) return new Bounds();
				Vector3 a = vertices[0], b = vertices[0];
				foreach (Vector3 v in vertices) {
					a = new Vector3(Mathf.Min(a.x, v.x), Mathf.Min(a.y, v.y), Mathf.Min(a.z, v.z));
					b = new Vector3(Mathf.Max(b.x, v.x), Mathf.Max(b.y, v.y), Mathf.Max(b.z, v.z));
				}
				return new Bounds((a + b) * 0.5f, b - a);
			}
		}
		/// <summary>
		/// The submesh index is ignored and every triangle is returned, while Unity returns only
		/// the triangles of that submesh.
		/// </summary>
		public int[] GetTriangles(int submesh) { return (int[])triangles.Clone(); }
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material sharedMaterial;
		/// <summary>
		/// Returns the shared material itself, so changes reach every holder of it, while Unity's
		/// material getter gives this renderer its own copy on first use.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		/// <summary>
		/// A fixed unit cube at the transform's position, while Unity computes the bounds from the
		/// rendered geometry.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component {
		public Mesh sharedMesh;
		/// <summary>
		/// Returns the shared mesh itself, while Unity's mesh getter gives this filter its own copy
		/// of the shared mesh on first use.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}
	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public bool updateWhenOffscreen;
		// Each vertex follows its first bone from the bind pose; without bones the mesh moves with the renderer's transform.
		public void BakeMesh(Mesh m) {
			Mesh s = sharedMesh;
			if (s == null) { m.Clear(); return; }
			Vector3[] verts = new Vector3[s.vertices.Length];
			Vector3[] norms = new Vector3[s.vertices.Length];
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			for (int i = 0; i < verts.Length; i++) {
				Matrix4x4 skin = Matrix4x4.identity;
				if (bones.Length > 0 && i < s.boneWeights.Length && s.boneWeights[i].boneIndex0 < bones.Length && bones[s.boneWeights[i].boneIndex0] != null) {
					int b = s.boneWeights[i].boneIndex0;
					skin = toLocal * bones[b].localToWorldMatrix * (b < s.bindposes.Length ? s.bindposes[b] : Matrix4x4.identity);
				}
				verts[i] = skin.MultiplyPoint3x4(s.vertices[i]);
				norms[i] = i < s.normals.Length ? skin.MultiplyVector(s.normals[i]).normalized : Vector3.up;
			}
			m.vertices = verts;
			m.normals = norms;
			m.uv = (Vector2[])s.uv.Clone();
			m.triangles = (int[])s.triangles.Clone();
		}
	}

	public class Collider : Component {
		public bool enabled = true, isTrigger;
	}
	public class SphereCollider : Collider {
		public float radius = 0.5f;
		public Vector3 center;
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5;
		public bool orthographic;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public static Camera main {
			get {
				foreach (Component c in Engine.components) if (c is Camera && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy) return (Camera)c;
				return null;
			}
		}
		Matrix4x4 view { get { return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; } }
		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 v = view.MultiplyPoint3x4(p);
			float h = orthographic ? orthographicSize : Mathf.Abs(v.z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (h == 0) h = 1e-6f;
			return new Vector3(0.5f + 0.5f * v.x / (h * aspect), 0.5f + 0.5f * v.y / h, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p) {
			float h = orthographic ? orthographicSize : p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 v = new Vector3((p.x - 0.5f) * 2 * h * aspect, (p.y - 0.5f) * 2 * h, p.z);
			return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).MultiplyPoint3x4(v);
		}
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class GUIElement : Behaviour {
		// Its screen rectangle: position (viewport) plus the pixel inset, scaled by the transform's scale.
		protected Rect ScreenRect(Rect inset, float w, float h) {
			Vector3 p = transform.position, s = transform.localScale;
			float x = p.x * Screen.width + inset.x, y = p.y * Screen.height + inset.y;
			return new Rect(x - w * 0.5f * s.x, y - h * 0.5f * s.y, inset.width + w * s.x, inset.height + h * s.y);
		}
	}
	public class GUIText : GUIElement {
		public string text = "";
		public Color color = Color.white;
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAlignment alignment;
		public Vector2 pixelOffset;
		public Material material;
		/// <summary>
		/// Assumes 12 pixels per character and a height of 24 pixels without measuring the font,
		/// while Unity measures the text with its font.
		/// </summary>
		public Rect GetScreenRect() { return ScreenRect(new Rect(pixelOffset.x, pixelOffset.y, 0, 0), (text ?? "").Length * 12, 24); }
	}
	public class GUITexture : GUIElement {
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
		// With no inset the texture fills the element's scale of the screen, as a full-screen fader does.
		public Rect GetScreenRect() {
			if (pixelInset.width == 0 && pixelInset.height == 0) return ScreenRect(new Rect(0, 0, 0, 0), Screen.width, Screen.height);
			Vector3 p = transform.position;
			return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
		}
	}

	public struct Particle {
		public Vector3 position, velocity;
		public float energy, size;
		public Color color;
	}
	public class ParticleEmitter : Component {
		public bool enabled = true, useWorldSpace = true;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 1, maxEnergy = 1, minEmission, maxEmission;
		public Vector3 worldVelocity, localVelocity;
		public List<Particle> live = new List<Particle>();
		public int particleCount { get { return live.Count; } }
		public Particle[] particles { get { return live.ToArray(); } set { live = new List<Particle>(value); } }
		public void Emit() { Emit(1); }
		public void Emit(int count) {
			for (int i = 0; i < count; i++) {
				Particle p = new Particle();
				p.position = transform.position;
				p.velocity = worldVelocity + transform.rotation * localVelocity;
				p.energy = Random.Range(minEnergy, maxEnergy);
				p.size = Random.Range(minSize, maxSize);
				p.color = Color.white;
				live.Add(p);
			}
		}
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) {
			Particle p = new Particle();
			p.position = pos; p.velocity = velocity; p.size = size; p.energy = energy; p.color = color;
			live.Add(p);
		}
		public void ClearParticles() { live.Clear(); }
		internal override void Tick(float dt) {
			for (int i = live.Count - 1; i >= 0; i--) {
				Particle p = live[i];
				p.energy -= dt;
				p.position += p.velocity * dt;
				if (p.energy <= 0) live.RemoveAt(i); else live[i] = p;
			}
		}
		internal override Component CopyFor(GameObject g) {
			ParticleEmitter e = (ParticleEmitter)base.CopyFor(g);
			e.live = new List<Particle>();
			return e;
		}
	}
	public class ParticleRenderer : Renderer { }

	public class GUISettings {
		public Color cursorColor = Color.white, selectionColor = Color.white;
	}
	public class GUIStyleState {
		public Color textColor = Color.white;
	}
	public class GUIStyle {
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap;
		public GUIStyleState normal = new GUIStyleState(), active = new GUIStyleState(), hover = new GUIStyleState(), focused = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) {
			if (other == null) return;
			font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
			normal = other.normal; active = other.active; hover = other.hover; focused = other.focused;
		}
	}
	public class GUISkin : Object {
		public Font font;
		public GUISettings settings = new GUISettings();
		public GUIStyle textField = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle();
	}
	public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, KeyUp, Repaint, Layout, Used }

	public class Event {
		public static Event current = new Event();
		public char character;
		public KeyCode keyCode;
		public EventType type = EventType.Repaint;
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public void Use() { type = EventType.Used; }
	}

	public static class GUI {
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;
		static string next, focused;
		public static void SetNextControlName(string n) { next = n; }
		public static void FocusControl(string n) { focused = n; }
		// Keyboard typing reaches the focused text field through Event.current.character.
		public static string TextField(Rect r, string text, int maxLength, GUIStyle style) {
			string n = next; next = null;
			Event e = Event.current;
			if (n != null && n == focused && e.type == EventType.KeyDown) {
				if (e.keyCode == KeyCode.Backspace && text.Length > 0) text = text.Substring(0, text.Length - 1);
				else if (e.character != 0 && e.character != '\n' && text.Length < maxLength) text += e.character;
			}
			return text;
		}
		public static string TextField(Rect r, string text) { return TextField(r, text, int.MaxValue, skin.textField); }
		public static void Label(Rect r, string text, GUIStyle style) { next = null; }
		public static void Label(Rect r, string text) { next = null; }
		/// <summary>
		/// Always returns false, so no button is ever reported as clicked, while Unity returns true
		/// on the frame the button is clicked.
		/// </summary>
		public static bool Button(Rect r, string text) { next = null; return false; }
	}
}
