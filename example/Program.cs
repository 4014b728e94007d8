// The host's action loop: builds the scene, then plays one player action a line from standard input on it.
// The actions are public for tests too: wait, tap, swipe, toss, back, type, show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		string server = Environment.GetEnvironmentVariable("JM_SCORE_URL") ?? scene.defaultServer;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--server") server = args[i + 1];
			else if (args[i] == "--prefs") PlayerPrefs.path = args[i + 1];
		}
		scene.build(server);
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] a = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0 || a[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			string arg = a.Length > 1 ? a[1] : "";
			try {
				if (a[0] == "wait") wait(num(arg));
				else if (a[0] == "tap") { if (!tap(arg)) Console.WriteLine("no " + arg + " on screen"); }
				else if (a[0] == "swipe") { string[] p = arg.Split(' '); swipe(num(p[0]), num(p[1]), num(p[2]), num(p[3])); }
				else if (a[0] == "toss") Console.WriteLine("toss: " + toss());
				else if (a[0] == "back") back();
				else if (a[0] == "type") type(arg);
				else if (a[0] == "show") show();
				else Console.WriteLine("actions: wait SECONDS | tap NAME | swipe X1 Y1 X2 Y2 | toss | back | type TEXT | show");
			} catch (FormatException) {
				Console.WriteLine("bad numbers: " + line);
			} catch (IndexOutOfRangeException) {
				Console.WriteLine("swipe needs X1 Y1 X2 Y2");
			}
		}
	}
	static float num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static void wait(float seconds) { Engine.Run(seconds); }

	static void frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

	// Finger down at the named GUI object's place for a few frames, then up.
	public static bool tap(string name) {
		GameObject g = GameObject.Find(name);
		if (g == null) return false;
		Vector3 p = g.transform.position;
		Vector2 at = new Vector2(p.x * Screen.width, p.y * Screen.height);
		Input.SimFinger(true, at);
		frames(3);
		Input.SimFinger(false, at);
		frames(2);
		return true;
	}

	// Finger down at (x1, y1), moved to (x2, y2) over 0.2 s, held there 0.1 s, then up (screen pixels, y up).
	public static void swipe(float x1, float y1, float x2, float y2) {
		for (int i = 0; i <= 10; i++) {
			Input.SimFinger(true, new Vector2(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10));
			Engine.Frame();
		}
		frames(5);
		Input.SimFinger(false, new Vector2(x2, y2));
		frames(2);
	}

	public static void back() {
		Input.SimKey(KeyCode.Escape);
		frames(2);
	}

	public static void type(string text) {
		TouchScreenKeyboard.SimType(text);
		frames(2);
	}

	// Swipes up through a live fish (or a river god's eye, when one can be jabbed), aimed so that its flight comes down on
	// an antler, and plays until it lands: "hit", "miss", or why there was no toss. Of the fish a swipe would grab (the
	// game takes the first two fish in its list near the swipe), it takes the one whose flight comes closest to an antler.
	public static string toss() {
		if (!control.canSwipe) return "the game takes no swipes now";
		hat h = moose.currentHat;
		List<fish> live = fish.activeFish.FindAll(c => grabbable(c) && (c.currentAction is fishAction_attack && c.trans.position.y < -.05f || c.currentAction is fishAction_eyeball));
		if (live.Count == 0) return "no fish to toss";
		List<Vector3> was = live.ConvertAll(c => c.trans.position);
		Engine.Frame();
		List<float[]> aims = new List<float[]>();
		List<Vector3> antlers = h.colliders.ConvertAll(c => c.position).FindAll(c => c.y > -.1f);
		for (int i = 0; i < live.Count; i++) {
			Vector3 from = live[i].trans.position * 3 - was[i] * 2;
			float dis = Mathf.Lerp(0, Mathf.Min(Mathf.Max(0, Vector3.Distance(h.geo.transform.position, from) - .25f), .5f), Mathf.Abs(from.y));
			float speed = .05f * (1 + dis * .5f) * (_setup.state == setupState.mooseSacrifice ? 1.15f : 1);
			float[] a = { i, 0, float.MaxValue };
			for (float deg = -55; deg <= 55; deg += .5f) {
				float m = flight(from, new Vector3(Mathf.Sin(deg * Mathf.Deg2Rad), Mathf.Cos(deg * Mathf.Deg2Rad)) * speed, antlers);
				if (m < a[2]) { a[1] = deg; a[2] = m; }
			}
			aims.Add(a);
		}
		aims.Sort((x, y) => x[2].CompareTo(y[2]));
		foreach (float[] a in aims) {
			if (a[2] > h.collDist * .6f) return "no fish in reach of the hat";
			fish f = live[(int)a[0]];
			Vector3 at = _setup.cam.WorldToViewportPoint(f.trans.position * 3 - was[(int)a[0]] * 2);
			Vector3 dir = new Vector3(-Mathf.Sin(a[1] * Mathf.Deg2Rad), Mathf.Cos(a[1] * Mathf.Deg2Rad)) * .03f;
			at.z = dir.z = 0;
			// The fish ahead of f in the game's list, where they will be, and how many of the two grabs each takes (a
			// grabbable eye takes the jab itself).
			List<Vector3> ahead = new List<Vector3>();
			List<int> takes = new List<int>();
			foreach (fish c in fish.activeFish) {
				if (c == f) break;
				int k = live.IndexOf(c);
				fishAction_throw t = c.currentAction as fishAction_throw;
				Vector3 v = _setup.cam.WorldToViewportPoint(k >= 0 ? c.trans.position * 3 - was[k] * 2 : t != null ? c.trans.position + t.velocity * 2 : c.trans.position);
				v.z = 0;
				ahead.Add(v);
				takes.Add(c.type == fishType.eyeball && grabbable(c) ? 2 : 1);
			}
			foreach (float o in new[] { 0, .9f, -.9f }) {
				Vector3 s = at + dir * (o - 1), e = at + dir * (o + 1);
				int before = 0;
				for (int j = 0; j < ahead.Count; j++) if (touch.pointLineDist(e, s, ahead[j]) < control.touchDist) before += takes[j];
				if (before > 1) continue;
				Input.SimFinger(true, new Vector2(s.x * Screen.width, s.y * Screen.height));
				Engine.Frame();
				Input.SimFinger(true, new Vector2(e.x * Screen.width, e.y * Screen.height));
				frames(2);
				Input.SimFinger(false, new Vector2(e.x * Screen.width, e.y * Screen.height));
				if (!(f.currentAction is fishAction_throw)) return "the swipe missed the fish";
				for (int i = 0; i < 150 && f.currentAction is fishAction_throw && !((fishAction_throw)f.currentAction).dead; i++) Engine.Frame();
				return f.currentAction is fishAction_attack || f.currentAction is fishAction_eyeball || f.currentAction is fishAction_throw && !((fishAction_throw)f.currentAction).dead ? "miss" : "hit";
			}
		}
		return "no fish a swipe could single out";
	}
	// Whether a swipe over the fish grabs it (as touch.checkTouchingFish decides).
	static bool grabbable(fish c) {
		fishAction_attack a = c.currentAction as fishAction_attack;
		fishAction_throw t = c.currentAction as fishAction_throw;
		return c.type == fishType.fish && (a != null && a.state != fishAttack.ripChunk || t != null && !t.goingUp && !t.dead && c.trans.position.y < -.125f)
			|| c.currentAction is fishAction_eyeball && fish.canDetach && moose.currentHat.hitCount <= 0;
	}
	// How close a flight from p at velocity v comes to an antler on its way down (the game's throw, frame by frame).
	static float flight(Vector3 p, Vector3 v, List<Vector3> antlers) {
		float best = float.MaxValue;
		bool up = true;
		for (int i = 0; i < 200 && (up || p.y > -.1f); i++) {
			p += v;
			if (up || p.y >= -.05f) v.y -= .115f * Engine.step * Time.timeScale;
			if (v.y <= 0) up = false;
			if (v.y < 0) foreach (Vector3 c in antlers) best = Mathf.Min(best, new Vector2(c.x - p.x, c.y - p.y).magnitude);
		}
		return best;
	}

	// Prints what is on screen: the enabled GUI texts and textures under active objects (leaving out those scaled to
	// nothing, fully faded, empty or moved off the screen), and the fruit the moose has won.
	public static List<string> show() {
		List<string> lines = new List<string>();
		foreach (GameObject r in scene.roots) walk(r.transform, lines);
		if (_setup.mooseApple != null && _setup.mooseApple.activeInHierarchy && _setup.mooseApple.renderer.enabled)
			lines.Add("fruit won: " + _setup.mooseApple.GetComponent<MeshFilter>().sharedMesh.name);
		foreach (string l in lines) Console.WriteLine("  " + l);
		return lines;
	}
	static void walk(Transform t, List<string> lines) {
		if (!t.gameObject.activeInHierarchy) return;
		Vector3 s = t.lossyScale, p = t.position;
		GUIText tx = t.GetComponent<GUIText>();
		GUITexture tt = t.GetComponent<GUITexture>();
		string text = tx == null ? "" : Regex.Replace(tx.text ?? "", "<[^>]*>", "").Replace("\n", " / ").Trim();
		if (s.x > .001f && s.y > .001f && p.x > -.05f && p.x < 1.05f && p.y > -.05f && p.y < 1.05f) {
			if (tx != null && tx.enabled && tx.color.a > .01f && text != "") lines.Add(t.name + ": " + text);
			if (tt != null && tt.enabled && tt.color.a > .01f) lines.Add(t.name + " [" + (tt.texture != null ? tt.texture.name : "") + "]");
		}
		foreach (Transform c in t) walk(c, lines);
	}
}
