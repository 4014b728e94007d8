// Stand-in for the Unity engine (UnityEngine): Time, Screen, Input and touches, the on-screen keyboard, Application,
// Debug, PlayerPrefs (kept in a file) and WWW (a real HTTP GET).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public static class Time {
		public static float time, deltaTime, unscaledDeltaTime, fixedDeltaTime = 0.02f, realtimeSinceStartup;
		public static float timeScale = 1;
		public static int frameCount;
	}

	public static class Screen {
		public static int width = 960, height = 640;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119, F12 = 293, Mouse0 = 323 }

	public static class Input {
		static bool fingerDown, wasDown, simDown;
		static Vector2 simPos, lastPos;
		static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), downKeys = new HashSet<KeyCode>();
		static Touch[] current = new Touch[0];
		public static Vector3 mousePosition;

		// Host side: where the one simulated finger is, and whether it is down.
		public static void SimFinger(bool down, Vector2 screenPos) { simDown = down; simPos = screenPos; }
		public static void SimKey(KeyCode k) { pendingKeys.Add(k); }

		internal static void BeginFrame() {
			downKeys = pendingKeys;
			pendingKeys = new HashSet<KeyCode>();
			wasDown = fingerDown;
			fingerDown = simDown;
			Vector2 prev = lastPos;
			lastPos = simPos;
			mousePosition = simPos;
			if (fingerDown || wasDown) {
				Touch t = new Touch();
				t.position = simPos;
				t.deltaPosition = simPos - prev;
				t.deltaTime = Time.unscaledDeltaTime;
				t.phase = !wasDown ? TouchPhase.Began : !fingerDown ? TouchPhase.Ended : t.deltaPosition.magnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary;
				if (!wasDown) t.deltaPosition = Vector2.zero;
				current = new Touch[] { t };
			} else current = new Touch[0];
		}

		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int i) { return current[i]; }
		/// <summary>
		/// Only button 0 ever reads as pressed, driven by the single simulated finger, whereas
		/// Unity reports the real mouse buttons.
		/// </summary>
		public static bool GetMouseButton(int b) { return b == 0 && fingerDown; }
		public static bool GetMouseButtonDown(int b) { return b == 0 && fingerDown && !wasDown; }
		public static bool GetKeyDown(KeyCode k) { return downKeys.Contains(k); }
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	public class TouchScreenKeyboard {
		public static TouchScreenKeyboard visibleKeyboard;
		public string text;
		public bool done, wasCanceled, active;
		public static Rect area { get { return visibleKeyboard != null && visibleKeyboard.active ? new Rect(0, 0, Screen.width, Screen.height * 0.4f) : new Rect(0, 0, 0, 0); } }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline) {
			visibleKeyboard = new TouchScreenKeyboard();
			visibleKeyboard.text = text;
			visibleKeyboard.active = true;
			return visibleKeyboard;
		}
		public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default, false, false); }
		// Host side: the player types on the open keyboard and presses done.
		public static void SimType(string typed) {
			if (visibleKeyboard == null || !visibleKeyboard.active) return;
			visibleKeyboard.text = typed;
			visibleKeyboard.done = true;
			visibleKeyboard.active = false;
		}
	}


	public static class Application {
		public static int targetFrameRate = -1;
		/// <summary>
		/// Only prints the address and opens nothing, unlike Unity, which opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		/// <summary>
		/// Prints the file name and writes no image, unlike Unity, which saves a screenshot.
		/// </summary>
		public static void CaptureScreenshot(string file) { Console.WriteLine("CaptureScreenshot: " + file); }
	}

	public static class Debug {
		public static bool isDebugBuild = true;
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class PlayerPrefs {
		// Where the prefs live; the host sets it (default: JM_PLAYERPREFS, else playerprefs.txt in the working folder).
		public static string path = Environment.GetEnvironmentVariable("JM_PLAYERPREFS") ?? "playerprefs.txt";
		static Dictionary<string, string> prefs;
		static string loadedFrom;

		static Dictionary<string, string> Prefs() {
			if (prefs == null || loadedFrom != path) {
				prefs = new Dictionary<string, string>();
				loadedFrom = path;
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path)) {
						int i = line.IndexOf('\t');
						if (i > 0) prefs[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
					}
			}
			return prefs;
		}
		public static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Prefs()) lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value));
			File.WriteAllLines(path, lines);
		}
		// Forget what was read, so the next call reads the file again (as a new start of the game would).
		public static void Reload() { prefs = null; }
		public static bool HasKey(string k) { return Prefs().ContainsKey(k); }
		public static string GetString(string k) { return GetString(k, ""); }
		public static string GetString(string k, string d) { string v; return Prefs().TryGetValue(k, out v) ? v : d; }
		/// <summary>
		/// Writes the whole file on every change, unlike Unity, which keeps changes in memory until
		/// Save or quitting.
		/// </summary>
		public static void SetString(string k, string v) { Prefs()[k] = v; Save(); }
		public static void DeleteKey(string k) { Prefs().Remove(k); Save(); }
		public static void DeleteAll() { Prefs().Clear(); Save(); }
	}

	public class WWW {
		static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<string> task;
		public string url;
		string err;
		public WWW(string url) {
			this.url = url;
			task = Fetch(url);
		}
		async Task<string> Fetch(string u) {
			try {
				HttpResponseMessage r = await client.GetAsync(u);
				string body = await r.Content.ReadAsStringAsync();
				if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
				return body;
			} catch (Exception e) {
				err = e.Message;
				return "";
			}
		}
		public bool isDone {
			get {
				// Blocks for up to 50 ms, whereas Unity's isDone returns at once.
				if (!task.IsCompleted) task.Wait(50);
				return task.IsCompleted;
			}
		}
		public string text { get { return isDone ? task.Result : ""; } }
		public string error { get { return isDone ? err : null; } }
		/// <summary>
		/// Only 0 or 1, unlike Unity, which reports fractions while downloading.
		/// </summary>
		public float progress { get { return isDone ? 1 : 0; } }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
	}
}
