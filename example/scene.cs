// The host's scene: what Unity would load from the game's scene file, made here of blank placeholders (no art,
// no scene file): the objects the scripts look up with their components, the game's behaviours where the scripts
// find them, and the inspector fields those behaviours read. build() makes it and boots the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class scene {
	/// <summary>
	/// Fallback high-score address; Program.Main uses it when neither the JM_SCORE_URL variable nor
	/// a --server argument gives one.
	/// </summary>
	public const string defaultServer = "http://127.0.0.1:8765/";
	/// <summary>
	/// Top-level objects in creation order: obj adds every parentless object here and prefab takes
	/// it back out, so Program.show walks only the objects left in the scene.
	/// </summary>
	public static List<GameObject> roots = new List<GameObject>();
	/// <summary>
	/// Every object obj made, by name; a later object with the same name replaces the earlier
	/// entry, so "apple" ends up as the environment's apple and the second _GUI_highscores_line row
	/// wins.
	/// </summary>
	static Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
	/// <summary>
	/// Every behaviour added through add, in order, so build can fill their empty inspector fields
	/// just before the engine boots.
	/// </summary>
	static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

	/// <summary>
	/// Fruit names, used both for the children of the fruit template (each with a mesh of that
	/// name) and for the achievements popup textures.
	/// </summary>
	public static readonly string[] fruits = { "practice", "apple", "mango", "orange", "pear", "melon", "lemon", "kiwi", "cantaloupe", "durian" };
	/// <summary>
	/// One 110-pixel icon per name under _GUI_difficulty_list, all placed at the list's origin.
	/// </summary>
	static readonly string[] hatImgs = { "practice", "big", "magnet", "med", "clock", "time", "sm", "heli", "turret", "rivergod" };
	/// <summary>
	/// Achievement icons, laid out along x under _GUI_achievements_list at .25 viewport apart, so
	/// the fourth sits at .75.
	/// </summary>
	static readonly string[] achieveImgs = { "apple", "mango", "orange", "pear", "melon", "lemon", "kiwi", "cantaloupe", "durian",
		"combos", "two_for_one", "safe_swim", "maniac", "under_budget", "trigger_finger", "total_kills_tier1", "total_kills_tier2",
		"total_kills_tier3", "kill_streak1", "kill_streak2", "kill_streak3", "kill_streak4", "kill_streak5", "divine_powers",
		"score_tier1", "score_tier2", "score_tier3", "score_tier4", "score_tier5" };

	// The GUI, one object a row: name, parent ("-" for none), kind, x, y (viewport, local to the parent), width, height
	// (pixels), text. Kind letters: t GUIText, x GUITexture of that size, f full-screen GUITexture, b hit box child of
	// that size (the button's screen place), c check mark child, e empty.
	static readonly string[] gui = {
		"_GUI - e 0 0 0 0", "_GUI_left _GUI e 0 0 0 0", "_GUI_right _GUI e 0 0 0 0",
		"_GUI_center_start _GUI tb .5 .55 240 90 START", "_GUI_center_swap _GUI txb .3 .3 160 70 HATS",
		"_GUI_center_scoreboards _GUI tb .5 .3 160 70 SCORES", "_GUI_center_achievements _GUI tb .7 .3 200 70 ACHIEVEMENTS",
		"_GUI_messages _GUI tb .15 .9 200 60 MESSAGES", "_GUI_settings _GUI tb .5 .9 200 60 SETTINGS", "_GUI_credits _GUI tb .85 .9 200 60 CREDITS",
		"_GUI_distance _GUI t .5 .93 0 0 0.00m", "GUI_frenzy _GUI t .5 .75 0 0", "_GUI_pause _GUI tb .94 .92 80 80 ||",
		"__GUI_score _GUI e .5 .4 0 0", "_score_score __GUI_score t -.025 .655 0 0 Score:", "_score_scoreVal _score_score t .25 0 0 0 0",
		"_score_record _score_score t .5 0 0 0 NEW RECORD!", "_score_best __GUI_score t -.025 .575 0 0 Best:",
		"_score_bestVal _score_best t .25 0 0 0 0", "_score_distance __GUI_score t 0 .5 0 0", "_score_stats __GUI_score t 0 .44 0 0",
		"_GUI_winText __GUI_score t 0 .075 0 0", "_GUI_deadText __GUI_score t 0 .3 0 0", "_GUI_retry __GUI_score tb -.3 -.05 150 60 RETRY",
		"_GUI_menu __GUI_score tb 0 -.05 150 60 MENU", "_GUI_scoreboards __GUI_score tb .3 -.05 150 60 SCORES",
		"_GUI_difficulty _GUI e .5 .22 0 0", "_GUI_difficulty_list _GUI_difficulty e 0 0 0 0", "_GUI_achievements_list _GUI_difficulty e 0 0 0 0",
		"_GUI_difficulty_backdrop _GUI x .5 .2 960 256", "_GUI_difficulty_list_name _GUI t .5 .37 0 0", "_GUI_difficulty_list_text _GUI t .5 .07 0 0",
		"_GUI_difficulty_list_counttext _GUI t .5 .45 0 0", "_GUI_difficulty_list_buy _GUI tb .5 .07 160 50 BUY",
		"_GUI_difficulty_list_buyWait _GUI x .5 .07 40 40", "_GUI_difficulty_exit _GUI tb .94 .07 80 60 X",
		"_GUI_credits_text_main _GUI t .5 .3 0 0 Jungle Moose", "_GUI_credits_copyright _GUI t .5 .03 0 0 (c) the Jungle Moose team",
		"_GUI_credits_www_alex _GUI tb .2 .17 150 50 alex", "_GUI_credits_www_robin _GUI tb .4 .17 150 50 robin",
		"_GUI_credits_www_sam _GUI tb .6 .17 150 50 sam", "_GUI_credits_www_kim _GUI tb .8 .17 150 50 kim",
		"_GUI_settings_sound _GUI tbc .15 .25 150 60 SOUND", "_GUI_settings_music _GUI tbc .35 .25 150 60 MUSIC",
		"_GUI_settings_analytics _GUI tbc .55 .25 150 60 ANALYTICS", "_GUI_settings_ads _GUI tbc .75 .25 150 60 NO ADS",
		"_GUI_settings_ads_buy _GUI tb .75 .25 150 60 BUY NO ADS", "_GUI_settings_ads_buyWait _GUI x .75 .25 40 40",
		"_GUI_settings_restore _GUI tb .45 .1 220 50 RESTORE PURCHASES",
		"_GUI_messages_page1_img _GUI x .3 .2 100 100", "_GUI_messages_page1_text _GUI t .6 .2 0 0 Welcome to Jungle Moose!",
		"_GUI_message _GUI x .5 .5 500 200", "_GUI_message_box _GUI_message e 0 0 0 0", "_GUI_message_text _GUI_message_box t 0 .03 0 0",
		"_GUI_message_spinner _GUI_message_box x 0 -.08 40 40",
		"_GUI_achievements_popup - e .5 0 0 0", "_GUI_achievements_popup_backdrop _GUI_achievements_popup xb 0 .87 640 90",
		"_GUI_achievements_popup_icon _GUI_achievements_popup x -.28 .87 64 64", "_GUI_achievements_popup_nameparent _GUI_achievements_popup e .05 .87 0 0",
		"_GUI_achievements_popup_name _GUI_achievements_popup_nameparent t 0 0 0 0",
		"GUI_app_store _GUI x .1 .1 64 64", "GUI_change_name _GUI x .1 .1 64 64",
		"GUI_fader - f .5 .5 0 0", "GUI_messageFader - f .5 .5 0 0", "__debug - t .02 .98 0 0",
		"debugBox1 - x .01 .01 8 8", "debugBox2 - x .02 .01 8 8", "debugBox3 - x .03 .01 8 8",
		"_GUI_scoreboard - e 0 0 0 0", "_GUI_scoreboard_scaler _GUI_scoreboard e 0 0 0 0",
		"_GUI_highscores_hats _GUI_scoreboard_scaler e .5 .9 0 0", "_GUI_highscores_hat1 _GUI_highscores_hats x 0 0 100 100",
		"_GUI_highscores_hat2 _GUI_highscores_hats x 0 0 100 100", "_GUI_highscores_left _GUI_scoreboard_scaler tb .3 .9 70 70 <",
		"_GUI_highscores_right _GUI_scoreboard_scaler tb .7 .9 70 70 >", "_GUI_highscores_exit _GUI_scoreboard_scaler tb .94 .07 80 60 X",
		"_GUI_highscores_statboard _GUI_scoreboard_scaler e 0 0 0 0", "_GUI_highscores_statline _GUI_highscores_statboard e .25 .78 0 0",
		"_GUI_highscores_stat _GUI_highscores_statline t -.1 0 0 0", "_GUI_highscores_value _GUI_highscores_statline t .1 0 0 0",
		"_GUI_highscores_line _GUI_highscores_statline x 0 -.025 300 2", "_GUI_highscores_changeButton _GUI_scoreboard_scaler xb .15 .78 140 30",
		"_GUI_highscores_scoreboard _GUI_scoreboard_scaler e 0 0 0 0", "_GUI_highscores_scoreline _GUI_highscores_scoreboard e .72 .78 0 0",
		"_GUI_highscores_number _GUI_highscores_scoreline t -.18 0 0 0", "_GUI_highscores_name _GUI_highscores_scoreline t -.06 0 0 0",
		"_GUI_highscores_score _GUI_highscores_scoreline t .1 0 0 0", "_GUI_highscores_distance _GUI_highscores_scoreline t .2 0 0 0",
		"_GUI_highscores_line _GUI_highscores_scoreline x 0 -.025 400 2",
		"_GUI_highscores_error _GUI_scoreboard_scaler t .72 .55 0 0 Cannot reach the high-score server.",
		"_GUI_highscores_wait _GUI_scoreboard_scaler x .72 .45 40 40", "_GUI_highscores_refresh _GUI_scoreboard_scaler tb .72 .38 160 50 REFRESH",
		"_GUI_highscores_enterNameRoot _GUI_scoreboard_scaler e .5 .5 0 0", "_GUI_highscores_enterName _GUI_highscores_enterNameRoot e 0 0 0 0",
		"_GUI_highscores_enterNameFader _GUI_highscores_enterName f 0 0 0 0", "_GUI_highscores_enterNameBackdrop _GUI_highscores_enterName x 0 0 600 200",
		"_GUI_highscores_enterNameBox _GUI_highscores_enterName x 0 0 400 50", "_GUI_highscores_enterNameLabel _GUI_highscores_enterName t 0 .12 0 0 Enter your name:",
		"_GUI_highscores_nameField _GUI_scoreboard_scaler e 0 0 0 0",
	};

	/// <summary>
	/// Invariant culture, so table values such as ".55" parse as 0.55 whatever the machine's
	/// locale.
	/// </summary>
	static float num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>
	/// Makes a named object at a position local to its parent, or to the world when parent is null,
	/// and registers it in made and, when parentless, in roots.
	/// </summary>
	static GameObject obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0) {
		GameObject g = new GameObject(name);
		if (parent == null) roots.Add(g); else g.transform.parent = parent.transform;
		g.transform.localPosition = new Vector3(x, y, z);
		made[name] = g;
		return g;
	}
	/// <summary>
	/// Centres the inset on the object's position: 240 by 90 gives Rect(-120, -45, 240, 90). The
	/// blank texture takes the object's name, which show prints in brackets.
	/// </summary>
	static GUITexture tex(GameObject g, float w, float h) {
		GUITexture t = g.AddComponent<GUITexture>();
		t.texture = texture(g.name);
		t.pixelInset = new Rect(-w / 2, -h / 2, w, h);
		return t;
	}
	static Texture2D texture(string name) { Texture2D t = new Texture2D(4, 4); t.name = name; return t; }
	static Material mat(string name) { Material m = new Material(); m.name = name; return m; }
	static Mesh mesh(string name) { Mesh m = new Mesh(); m.name = name; return m; }
	/// <summary>
	/// Going through behaviours is what lets build fill this behaviour's fields later; components
	/// added with AddComponent directly are never filled.
	/// </summary>
	static T add<T>(GameObject g) where T : MonoBehaviour { T b = g.AddComponent<T>(); behaviours.Add(b); return b; }
	/// <summary>
	/// Mesh and material both take the object's name.
	/// </summary>
	static MeshRenderer rend(GameObject g) {
		g.AddComponent<MeshFilter>().sharedMesh = mesh(g.name);
		MeshRenderer r = g.AddComponent<MeshRenderer>();
		r.sharedMaterial = mat(g.name);
		return r;
	}
	// Named animation states, each "name", "name=length" (seconds, default 1) or "name*" (looping).
	static Animation anim(GameObject g, string states) {
		Animation a = g.AddComponent<Animation>();
		foreach (string s in states.Split(' ')) {
			// "exit_water=18" splits into exit_water with length 18; "swim_paddle*" loses its star
			// before the split and loops; a bare "dive" gets length 1. The star is read from the
			// untrimmed text, so "name=2*" works too.
			string[] p = s.TrimEnd('*').Split('=');
			AnimationClip c = new AnimationClip(p[0], p.Length > 1 ? num(p[1]) : 1);
			if (s.EndsWith("*")) c.wrapMode = WrapMode.Loop;
			a.AddClip(c, p[0]);
		}
		return a;
	}
	/// <summary>
	/// Takes the object out of roots, so show never walks it, and hands back what Engine.MakePrefab
	/// returns.
	/// </summary>
	static GameObject prefab(GameObject g) { roots.Remove(g); return Engine.MakePrefab(g); }

	static void buildGUI() {
		foreach (string row in gui) {
			// At most eight pieces, so the text column keeps its spaces: "Cannot reach the
			// high-score server." stays one piece. Rows without text give seven pieces and an
			// empty GUIText.
			string[] c = row.Split(new[] { ' ' }, 8);
			// Kind letters combine: "tbc" gives one object a GUIText, a hit box and a check mark.
			string k = c[2];
			float w = num(c[5]), h = num(c[6]);
			// The parent is looked up in made, so it must come earlier in the table; a later or
			// misspelt parent throws KeyNotFoundException.
			GameObject g = obj(c[0], c[1] == "-" ? null : made[c[1]], num(c[3]), num(c[4]));
			if (k.Contains("t")) g.AddComponent<GUIText>().text = c.Length > 7 ? c[7] : "";
			if (k.Contains("x")) tex(g, w, h);
			// The full-screen kind gets a zero-sized inset.
			if (k.Contains("f")) tex(g, 0, 0);
			// The hit box child, named with "_hitBox", carries the button's size but is disabled,
			// so it is never drawn and show leaves it out.
			if (k.Contains("b")) tex(obj(c[0] + "_hitBox", g), w, h).enabled = false;
			// A 24-pixel check mark child, .07 to the right of its button.
			if (k.Contains("c")) tex(obj(c[0] + "_check", g, .07f, 0), 24, 24);
		}
		for (int i = 0; i < hatImgs.Length; i++) tex(obj("_GUI_hat_" + hatImgs[i], made["_GUI_difficulty_list"]), 110, 110);
		for (int i = 0; i < achieveImgs.Length; i++) tex(obj("_GUI_achieve_" + achieveImgs[i], made["_GUI_achievements_list"], i * .25f), 100, 100);
		// Thirteen one-letter GUITexts from x .08 to .92, .07 apart; the sixth holds the space,
		// which walk trims to nothing, so show lists only twelve.
		for (int i = 1; i <= 13; i++) obj("_GUI_runes" + i, made["_GUI"], .08f + .07f * (i - 1), .6f).AddComponent<GUIText>().text = "DAGON AWAKENS".Substring(i - 1, 1);
		made["GUI_fader"].guiTexture.color = Color.black;
		// The debug boxes keep their textures but start hidden.
		for (int i = 1; i <= 3; i++) made["debugBox" + i].guiTexture.enabled = false;
	}

	// The moose: its rig, a skinned body and a vertex map the fish bite (the lower vertices are under the water line).
	static GameObject buildMoose() {
		// The rig sits under a separate _moose root, which build later gives the moose and hats
		// behaviours.
		GameObject m = obj("moose_01", obj("_moose", null), .75f, .015f, -.35f);
		// Every clip but exit_water lasts 1 second; the starred ones loop.
		anim(m, "hat_bounce moose_tentacle_release moose_tentacle_grab moose_tentacle_grab_slow moose_tentacle_eat exit_water=18 " +
			"idle_sniff* idle_sniff_copy* idle_peek peek_excited dive swim_paddle* swim_panic_upright* swim_panic* swim_dying swim_dead* swim_worried* bite_jerk");
		GameObject body = obj("jungleMoose_body", m, 0, -.05f);
		// Four vertices lie below y 0 and two above; the normals take their direction from that
		// sign.
		Vector3[] v = { new Vector3(-.15f, -.1f, 0), new Vector3(-.05f, -.11f, .04f), new Vector3(.05f, -.11f, -.04f), new Vector3(.15f, -.1f, 0),
			new Vector3(-.12f, .05f, 0), new Vector3(.12f, .05f, 0) };
		Mesh skin = mesh("moose"), map = mesh("moose_vertMap");
		skin.vertices = map.vertices = v;
		skin.normals = map.normals = Array.ConvertAll(v, p => p.y < 0 ? Vector3.down : Vector3.up);
		// Maps x and y around .5 in UV space: the corner (-.15, -.1) gives (.2, .3).
		skin.uv = map.uv = Array.ConvertAll(v, p => new Vector2(.5f + p.x * 2, .5f + p.y * 2));
		// Every vertex is weighted fully to bone 0, which the map's bones set to the body
		// transform with an identity bind pose.
		map.boneWeights = Array.ConvertAll(v, p => new BoneWeight { weight0 = 1 });
		map.bindposes = new[] { Matrix4x4.identity };
		// The visible skin and the vertex map are two renderers over the same vertex values.
		obj("moose", body).AddComponent<SkinnedMeshRenderer>().sharedMesh = skin;
		SkinnedMeshRenderer vm = obj("moose_vertMap", body).AddComponent<SkinnedMeshRenderer>();
		vm.sharedMesh = map;
		vm.bones = new[] { body.transform };
		// Legs at x -.1, -.1, .1, .1 and z .05, -.05, .05, -.05, all at y -.15.
		for (int i = 0; i < 4; i++) obj("leg" + (i + 1), m, i < 2 ? -.1f : .1f, -.15f, i % 2 == 0 ? .05f : -.05f);
		obj("jawBone", m, -.15f, .02f);
		obj("mooseHatRoot", m, -.05f, .13f);
		obj("vertMapPoint1", m, -.1f, -.1f);
		obj("vertMapPoint2", m, .1f, -.1f);
		// This apple's entry in made is replaced by the environment's apple made later in build.
		rend(obj("apple", m, -.2f, .1f));
		for (int i = 1; i <= 3; i++) rend(obj("stool_0" + i, m, -.2f, 0));
		obj("tentacles_root_global", m);
		return m;
	}

	/// <summary>
	/// Builds the fish, dead fish, gore and hats templates into the out parameters and returns the
	/// fruit template.
	/// </summary>
	static GameObject buildPrefabs(out GameObject fishGeo, out GameObject deadFish, out GameObject gore, out GameObject hatsGeo) {
		GameObject f = obj("fish", null);
		anim(f, "swim_01* swim_fast* anticipate_bite bite_open2 bite_close bite_shake* bite_rip dead* bounce bite_open_dead");
		f.AddComponent<SphereCollider>();
		obj("fishGeo", f).AddComponent<SkinnedMeshRenderer>();
		for (int i = 1; i <= 4; i++) obj("fishGore" + i, f).AddComponent<SkinnedMeshRenderer>();
		// A three-deep chain under the fish: Point001, then Bone009, then goreBone1.
		obj("goreBone1", obj("Bone009", obj("Point001", f)));
		fishGeo = prefab(f);
		rend(deadFish = obj("deadFish", null));
		prefab(deadFish);
		gore = obj("mooseGore", null);
		rend(obj("gore1", gore));
		rend(obj("gore2", gore));
		obj("goreskin", gore).AddComponent<SkinnedMeshRenderer>();
		prefab(gore);
		hatsGeo = obj("hats", null);
		anim(hatsGeo, "time_spin* propellor_spin* turret_fire clock_alarm* clock_hands rivergod_blood idle*");
		foreach (string h in new[] { "practice", "large", "magnet", "med", "clock", "time", "small", "heli", "turret", "rivergod" }) {
			GameObject root = obj("hat_" + h + "_root", hatsGeo);
			// Three collider objects per hat, at x -.06, 0 and .06, the middle one higher (.07
			// against .04).
			for (int i = 0; i < 3; i++) rend(obj("coll" + (i + 1), root, (i - 1) * .06f, i == 1 ? .07f : .04f));
			// Only the turret hat gets the swivel and pivot pair.
			if (h == "turret") obj("hat_turret_pivot", obj("hat_turret_swivel", root, 0, .05f));
		}
		prefab(hatsGeo);
		GameObject fruit = obj("fruit", null);
		foreach (string n in fruits) obj(n, fruit).AddComponent<MeshFilter>().sharedMesh = mesh(n);
		return prefab(fruit);
	}
	/// <summary>
	/// One rendered child per character, .1 apart, all under one clip "anim"; in "DEAD" both D
	/// children share a name, so made keeps the last.
	/// </summary>
	static GameObject letters(string name, string text) {
		GameObject g = obj(name, null);
		anim(g, "anim");
		for (int i = 0; i < text.Length; i++) rend(obj(text.Substring(i, 1), g, i * .1f, 0));
		return prefab(g);
	}

	// Fills the inspector fields left empty with blank assets named after the field: clips, materials, textures,
	// meshes, fonts, and the game's serializable field classes (clip groups, music clips), themselves filled.
	static void fill(object o, string prefix) {
		// Only public instance fields are touched.
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			Type t = f.FieldType;
			string n = prefix + f.Name;
			object v = f.GetValue(o);
			// An empty texture list gets eight textures named after the field plus 0 to 7; this
			// runs before the null check because the list itself is not null.
			if (v is List<Texture2D> && ((IList)v).Count == 0) for (int i = 0; i < 8; i++) ((List<Texture2D>)v).Add(texture(n + i));
			// Fields already set stay, so fill has to come after build has assigned its real
			// objects.
			if (v != null) continue;
			// Clips whose name contains "Theme" last 60 seconds, all others 1.
			if (t == typeof(AudioClip)) v = new AudioClip(n, n.Contains("Theme") ? 60 : 1);
			else if (t == typeof(AudioClip[])) v = new[] { new AudioClip(n + "1", 1), new AudioClip(n + "2", 1), new AudioClip(n + "3", 1) };
			else if (t == typeof(Material)) v = mat(n);
			else if (t == typeof(Texture2D)) v = texture(n);
			else if (t == typeof(Mesh)) v = mesh(n);
			else if (t == typeof(Font)) { Font ft = new Font(); ft.name = n; v = ft; }
			else if (t.IsClass && t.IsSerializable && t.Assembly == typeof(_setup).Assembly && t.GetConstructor(Type.EmptyTypes) != null) {
				v = Activator.CreateInstance(t);
				fill(v, n + ".");
			}
			f.SetValue(o, v);
		}
	}

	/// <summary>
	/// Order matters: the GUI comes first because later steps look its objects up in made, fields
	/// are filled once every behaviour and assignment exists, and the engine boots last.
	/// </summary>
	public static void build(string serverUrl) {
		// Program.tap and toss turn viewport points into pixels with these sizes, so (.5, .55)
		// becomes (480, 352).
		Screen.width = 960;
		Screen.height = 640;
		buildGUI();
		GameObject setup = obj("__setup", null);
		add<control>(setup);
		_setup s = add<_setup>(setup);
		add<score>(setup);
		// One popup texture per fruit, named after it, in the order of fruits.
		add<achievements>(setup).difficultyPopupImgs = Array.ConvertAll(fruits, texture);
		add<HighScore>(setup).serverURL = serverUrl.EndsWith("/") ? serverUrl : serverUrl + "/";
		add<inputDebug>(setup);
		add<playAudio>(obj("__audio", null));
		add<_preloader>(obj("_preloader", null));
		add<SmartIAPListener>(obj("SmartIAPListener", null));
		add<nameField>(made["_GUI_highscores_nameField"]);

		// Chain of _cameraParent at (0, .15, 4.8), _cameraShake, then Main Camera one unit further
		// along local z.
		GameObject cam = obj("Main Camera", obj("_cameraShake", obj("_cameraParent", null, 0, .15f, 4.8f)), 0, 0, 1);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// Turned 180 degrees about y, so it looks back along -z toward the scene.
		cam.transform.localEulerAngles = new Vector3(0, 180, 0);
		// A second camera at z -10, not turned.
		obj("Swipe Camera", null, 0, 0, -10).AddComponent<Camera>();

		GameObject m = buildMoose();
		// Plain root objects, each with a particle emitter and a renderer whose material takes its
		// name; they stay in roots.
		foreach (string p in ("goreDebris splat_01 splat_02 splat_03 splat_04 splat_05 muzzleflash muzzledust muzzlebullet muzzlestreak slice_01 slice_02 " +
				"slice_debris_01 slice_debris_02 chair_debris_01 sacrifice_debris_01 sacrifice_debris_02 sacrifice_blood_01 explosion electricity " +
				"stars_01 stars_02 stars_03 stars_04 combo_01 sound_bonk sound_crunch sound_slice sound_splat sound_thunk bubbles").Split(' ')) {
			GameObject g = obj(p, null);
			g.AddComponent<ParticleEmitter>();
			g.AddComponent<ParticleRenderer>().sharedMaterial = mat(p);
		}
		GameObject env = obj("env_01", null);
		anim(env, "scale_up idle_01* sparkle exit_water=18");
		rend(obj("apple", env, -1.35f, .12f, -.1f));
		rend(obj("stool", env, -1.35f, .02f, -.1f));
		// The water line is a root of its own, carrying Water2D.
		rend(obj("waterLine", null, 0, 0, -.2f));
		add<Water2D>(made["waterLine"]);
		anim(obj("finger_swipe", null), "swipe");
		GameObject god = obj("rivergod_01", obj("_rivergod", null, 0, -.65f));
		anim(god, "eye_open1 eye_open2 eye_open3 eye_open4 eye_open5 idle_01* eyes_open moose_grab moose_grab_slow moose_eat burp eye_jab shiver roar_start roar* pain");
		obj("rivergod_mouth", god, 0, .3f, .1f);
		obj("rivergod_throat", god, 0, .25f, .1f);
		// Five eye roots at x -.6, -.3, 0, .3 and .6 and y -.6 under the god, each with its
		// eyeball child.
		for (int i = 1; i <= 5; i++) obj("rivergod_eyeball" + i, obj("rivergod_eye_root_" + i, god, -.6f + .3f * (i - 1), -.6f));

		GameObject fishGeo, deadFish, gore, hatsGeo;
		// The fruit template goes to _setup; the other templates go to the behaviours below.
		s.fruit = buildPrefabs(out fishGeo, out deadFish, out gore, out hatsGeo);
		GameObject mine = obj("landmine", null);
		rend(obj("landmine_geo", mine));
		s.landmine = prefab(mine);
		s.youreDead = letters("youreDead", "DEAD");
		s.youMadeIt = letters("youMadeIt", "YAY");
		s.GUIRoot = made["_GUI"];
		s.env = env;
		moose mo = add<moose>(made["_moose"]);
		mo.mooseGore = gore;
		add<hats>(made["_moose"]).hatsGeo = hatsGeo;
		fishScript fs = add<fishScript>(obj("_fish", null));
		fs.fishGeo = fishGeo;
		fs.deadFishGeo = deadFish;
		// Fills every added behaviour's still-empty fields; the fields set above are kept.
		foreach (MonoBehaviour b in behaviours) fill(b, "");
		Engine.Boot();
	}
}
