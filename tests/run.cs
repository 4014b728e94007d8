/*
 * Drives the live game through xUnit facts by tapping, swiping and waiting through Program, then
 * asserting on the game's static state and on the text lines Program.show reports. Each fact runs
 * its body inside with, which saves progress and the current hat, selects the hat under test, and
 * puts both back afterwards, even when the body fails. start begins a run; until polls a condition
 * between short waits; play and reach keep a run going by swiping biting fish off and tossing,
 * retrying runs until a goal holds. The shared "game" collection keeps these facts from running in
 * parallel against the one game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The jobs that happen in a run: a practice run won, a run lost, pause and resume, and the special hats' rules.
[Collection("game")]
public class run {
	// Opens the hat menu, slides the hat bar until the hat is in the middle, does then (if any) and closes the menu.
	static void pickHat(hat h, Action then = null) {
		Program.tap("_GUI_center_swap");
		Program.wait(1);
		int want = hats.hatList.IndexOf(h);
		// The loop gives up after 30 swipes without failing; it re-reads difficultyInx after every
		// swipe, so a swipe that moves more or less than one hat is corrected on the next pass.
		for (int i = 0; i < 30 && difficulty.difficultyInx != want; i++) {
			// d sets the swipe direction: with difficultyInx 2 and want 4, d is 1 and the swipe
			// runs from x 600 to x 360 at y 150.
			float d = difficulty.difficultyInx < want ? 1 : -1;
			Program.swipe(480 + d * 120, 150, 480 - d * 120, 150);
			Program.wait(.5f);
		}
		Program.wait(1);
		// then runs while the hat menu is still open, so its taps reach the menu's buttons.
		if (then != null) then();
		Program.tap("_GUI_difficulty_exit");
		game.toMenu();
	}

	// Taps START and waits until the run takes swipes.
	static void start() {
		Program.tap("_GUI_center_start");
		Assert.True(until(20, () => control.canSwipe));
	}

	// Plays body with the hat picked in the hat menu (unlocked for it), then goes back to the menu with the hat and the
	// progress the game had before.
	static void with(hat h, Action body, bool buy = false) {
		// The old hat is read before anything changes so the finally block can select it again.
		hat was = moose.currentHat;
		// save() runs before the two PlayerPrefs strings are copied, so the copies hold the
		// progress as it is now.
		saveData.save();
		string key = PlayerPrefs.GetString("key"), data = PlayerPrefs.GetString("data");
		try {
			if (buy) {
				// The buy path requires the hat to be locked, so the purchase really has to unlock
				// it.
				Assert.Equal((hatType)0, saveData.data.hatsUnlocked & h.type);
				pickHat(h, () => {
					SmartIAP.testPaySku(h.sku);
					Assert.True(Program.tap("_GUI_difficulty_list_buy"));
					// The result of this wait is not asserted.
					until(5, () => (saveData.data.hatsUnlocked & h.type) > 0);
				});
			} else {
				saveData.data.hatsUnlocked |= h.type;
				pickHat(h);
			}
			Assert.Same(h, moose.currentHat);
			body();
		} finally {
			// The finally block runs even when an assertion throws. It returns to the menu first
			// because pickHat starts from there. The prefs are restored after pickHat(was) and
			// then reloaded, so whatever the hat change or the body saved is overwritten.
			game.toMenu();
			pickHat(was);
			PlayerPrefs.SetString("key", key);
			PlayerPrefs.SetString("data", data);
			saveData.load();
		}
	}

	// Waits up to the given game seconds until done() holds, keeping what is on screen meanwhile in seen.
	static bool until(float seconds, Func<bool> done, List<string> seen = null) {
		// t counts waited time in quarter steps, so 20 seconds allows at most 80 waits. done() is
		// checked once more on return, so the result reflects the state after the last wait. seen
		// gains every shown line after each wait, repeats included.
		for (float t = 0; t < seconds && !done(); t += .25f) {
			Program.wait(.25f);
			if (seen != null) seen.AddRange(Program.show());
		}
		return done();
	}

	// Swipes up through each fish closing in to bite, as a player pulls them off.
	static void defend() {
		// ToArray takes a snapshot, so the list can change while swipes are made.
		foreach (fish f in fish.activeFish.ToArray()) {
			fishAction_attack a = f.currentAction as fishAction_attack;
			// Only attacks in the biteMoose or biteHold state are swiped; other fish are left to
			// the tosses.
			if (a == null || a.state != fishAttack.biteMoose && a.state != fishAttack.biteHold) continue;
			Vector3 v = _setup.cam.WorldToViewportPoint(f.trans.position);
			// Viewport (0.5, 0.5) becomes a 300-pixel swipe from (480, 170) to (480, 470) on the
			// 960x640 screen.
			Program.swipe(v.x * 960, v.y * 640 - 150, v.x * 960, v.y * 640 + 150);
		}
	}

	// Pulls off fish closing in to bite and tosses fish, for up to the given game seconds until done() holds.
	static bool play(float seconds, Func<bool> done) {
		// The limit uses realtimeSinceStartup, so it counts real seconds whatever the timeScale
		// is. The loop also stops once swipes are refused or the score panel shows.
		for (float t = Time.realtimeSinceStartup + seconds; Time.realtimeSinceStartup < t && !done() && control.canSwipe && !score.showScore; ) {
			defend();
			string r = Program.toss();
			Program.wait(r == "hit" || r == "miss" ? .25f : .1f);
		}
		return done();
	}

	// Plays runs until one reaches goal (the moose unbitten, if asked), retrying from the pause or game-over panel.
	static void reach(Func<bool> goal, bool unbitten = true) {
		// The inner done also stops play at the first bite. With unbitten set, a run bitten at 12
		// seconds returns true from play, but biteCount > 0 still sends it round the loop for a
		// retry.
		for (int i = 0; !play(40, () => goal() || unbitten && moose.biteCount > 0) || unbitten && moose.biteCount > 0; i++) {
			// i reaches 6 only on the seventh failed run, so seven runs in all are allowed.
			Assert.True(i < 6, "no run reached the goal");
			Program.wait(1);
			// Without the score panel the run is still going, so pausing brings up the panel
			// holding RETRY.
			if (!score.showScore) {
				Program.tap("_GUI_pause");
				Program.wait(1);
			}
			Program.tap("_GUI_retry");
			Assert.True(until(10, () => _setup.state == setupState.mooseSwimming));
		}
	}

	[Fact]
	public void a_practice_run_is_won_at_ten_metres_and_its_fish_do_not_bite() {
		with(hats.practiceHat, () => {
			start();
			Assert.True(_setup.tutorial_finger.activeSelf);
			Assert.True(game.onScreen("Swipe up over fish to toss them, / Bounce them off antlers to kill them!"));
			// This toss must hit; the hit clears the tutorial finger.
			Assert.Equal("hit", Program.toss());
			Assert.False(_setup.tutorial_finger.activeSelf);
			List<string> seen = new List<string>();
			// seen collects the screen text during the run, so the practice hint is caught
			// whenever it appears.
			Assert.True(until(80, () => score.showScore, seen));
			Assert.Contains(seen, l => l.Contains("Fish don't bite in practice mode!"));
			Assert.Equal(0, moose.biteCount);
			Program.wait(2);
			List<string> shown = Program.show();
			Assert.Contains(shown, l => Array.Exists(_setup.winText, w => l == "_GUI_winText: " + w));
			// One hit and no misses shows that only the single toss above was made.
			Assert.Contains("_score_distance: Distance: 10.0m  Hits: 1  Misses: 0", shown);
			Assert.Contains("fruit won: practice", shown);
			// Substring(17) skips the 17-character "_score_scoreVal: " prefix.
			Assert.Contains(shown, l => l.StartsWith("_score_scoreVal: ") && int.Parse(l.Substring(17)) > 0);
			Assert.Contains("_GUI_achievements_popup_name: When you feel ready... / Try the next hat!", shown);
			Assert.Equal(10, saveData.data.hatScores[saveData.hatPracticeInx].bestDistance);
			Assert.True((saveData.data.hatsUnlocked & hatType.big) > 0);
			Program.tap("_GUI_menu");
			Assert.True(until(10, () => _setup.state == setupState.waitForInput));
		});
	}

	[Fact]
	public void a_run_left_to_the_fish_is_lost_with_a_lose_text_and_the_score_and_retried() {
		with(hats.largeHat, () => {
			start();
			List<setupState> states = new List<setupState>();
			Assert.True(until(90, () => {
				// A state is added only when it differs from the last one, so each stretch of one
				// state appears once.
				if (states.Count == 0 || states[states.Count - 1] != _setup.state) states.Add(_setup.state);
				return score.showScore;
			}));
			Assert.True(moose.biteCount > 0);
			Assert.Equal(new[] { setupState.mooseSwimming_worried, setupState.mooseSwimming_panic, setupState.mooseSwimming_dying, setupState.mooseDead },
				states.FindAll(t => t > setupState.mooseSwimming));
			Program.wait(2);
			List<string> shown = Program.show();
			Assert.Contains(shown, l => Array.Exists(_setup.loseText, w => l == "_GUI_deadText: " + w));
			Assert.Contains(shown, l => l.StartsWith("_score_scoreVal: "));
			Assert.Contains(shown, l => l.StartsWith("_score_distance: Distance: "));
			Program.tap("_GUI_retry");
			Assert.True(until(10, () => _setup.state == setupState.mooseSwimming));
			Assert.True(game.onScreen("_GUI_distance: 0.0"));
			Assert.False(game.onScreen("_GUI_deadText"));
		});
	}

	[Fact]
	public void a_run_pauses_by_the_pause_button_or_back_resumes_and_goes_to_the_menu_from_the_pause_panel() {
		with(hats.largeHat, () => {
			start();
			Program.tap("_GUI_pause");
			Program.wait(1);
			// Reading distance and state after the pause, then waiting 2 seconds, shows that
			// nothing advances while timeScale is 0.
			float at = scoreCounter.distance;
			setupState st = _setup.state;
			Program.wait(2);
			Assert.Equal(0, Time.timeScale);
			Assert.Equal(at, scoreCounter.distance);
			Assert.Equal(st, _setup.state);
			List<string> shown = Program.show();
			Assert.Contains("_GUI_retry: RETRY", shown);
			Assert.Contains("_GUI_menu: MENU", shown);
			Assert.Contains(shown, l => l.StartsWith("_score_distance: Distance: "));
			Program.tap("_GUI_pause");
			Program.wait(1);
			Assert.Equal(1, Time.timeScale);
			Assert.False(game.onScreen("_GUI_retry"));
			Assert.True(scoreCounter.distance > at);
			// back() must open the same pause panel as the pause button.
			Program.back();
			Program.wait(1);
			Assert.Equal(0, Time.timeScale);
			Assert.True(game.onScreen("_GUI_retry: RETRY"));
			Program.tap("_GUI_menu");
			Assert.True(until(10, () => _setup.state == setupState.waitForInput));
			Assert.Equal(1, Time.timeScale);
			Assert.True(game.onScreen("_GUI_center_start: START"));
		});
	}

	[Fact]
	public void the_magnet_hat_raises_land_mines_and_a_swiped_mine_explodes() {
		with(hats.magnetHat, () => {
			start();
			landMine m = _setup.landmines[0];
			Assert.False(m.active);
			// The goal needs an active mine while the state is plain mooseSwimming, with the moose
			// unbitten.
			reach(() => m.active && _setup.state == setupState.mooseSwimming);
			Assert.Equal(0, moose.explosion.pe.particleCount);
			int bites = moose.biteCount;
			Vector3 v = _setup.cam.WorldToViewportPoint(m.geo.position);
			// This swipe spans 0.6 of the viewport height, centred on the mine.
			Program.swipe(v.x * 960, (v.y - .3f) * 640, v.x * 960, (v.y + .3f) * 640);
			Assert.True(moose.explosion.pe.particleCount > 0);
			Assert.True(moose.biteCount > bites);
			Assert.Equal(setupState.mooseSwimming_panic, _setup.state);
		});
	}

	[Fact]
	public void the_clock_hat_wound_by_hits_rings_its_alarm_and_sends_the_fish_in() {
		with(hats.clockHat, () => {
			start();
			setupState was = _setup.state;
			int bites = 0;
			// While the alarm is unset, each poll records the state and the bite count, so after
			// reach they hold the values from just before the alarm. unbitten is false, so bites
			// do not force a retry.
			reach(() => { if (hats.clockHat.alarmTime <= 0) { was = _setup.state; bites = moose.biteCount; } return hats.clockHat.alarmTime > 0; }, false);
			Program.wait(.5f);
			Assert.True(hats.hGeo.animation.IsPlaying("clock_alarm"));
			Assert.Equal(fish.totalFish, fish.activeFish.Count);
			// The frenzy is checked only when the moose was calm and unbitten just before the
			// alarm.
			if (was == setupState.mooseSwimming && moose.biteCount == bites) {
				Assert.Equal(setupState.mooseSwimming_worried, _setup.state);
				Assert.True(game.onScreen("GUI_frenzy: DINNER TIME!"));
			}
		});
	}

	[Fact]
	public void the_heli_hats_blades_toss_a_fish_aside() {
		with(hats.heliHat, () => {
			start();
			// Any bites are allowed; the goal is one fish hit by the blades.
			reach(() => fish.fishList.Exists(f => f.heliHitCount > 0), false);
			fish flung = fish.fishList.Find(f => f.heliHitCount > 0);
			Assert.Same(flung.deadMat, flung.fishBody.sharedMaterial);
			Assert.True(scoreCounter.bonks > 0);
		});
	}

	[Fact]
	public void the_time_hat_slows_time_while_hitting_and_speeds_it_back_up() {
		with(hats.timeHat, () => {
			start();
			reach(() => scoreCounter.bonks > 0);
			// Right after a hit, time must run below 0.9 speed; after 4 seconds it must be back
			// above 0.99.
			Assert.True(Time.timeScale < .9f);
			Program.wait(4);
			Assert.True(Time.timeScale > .99f);
		});
	}

	[Fact]
	public void the_turret_hat_bought_in_the_hat_menu_fires_at_tossed_fish() {
		with(hats.turretHat, () => {
			start();
			reach(() => moose.muzzleflash.pe.particleCount > 0, false);
			Assert.True(hats.hGeo.animation.IsPlaying("turret_fire"));
			Assert.True(scoreCounter.bonks > 0);
		}, true);
	}

	[Fact]
	public void the_river_god_hat_impales_five_fish_spells_the_runes_and_the_god_rises_and_eats_the_moose() {
		with(hats.rivergodHat, () => {
			start();
			reach(() => _setup.state == setupState.mooseSacrifice);
			Assert.Equal(5, hats.rivergodHat.impaledFishCount);
			SortedSet<int> lit = new SortedSet<int>();
			// lit collects the index of every rune active at any poll. Because SortedSet orders by
			// index, the concatenation reads the runes in list order.
			Assert.True(until(20, () => {
				for (int i = 0; i < hats.runes.Count; i++) if (hats.runes[i].transform.gameObject.activeSelf) lit.Add(i);
				return lit.Count >= 5;
			}));
			Assert.Equal("DAGON", string.Concat(Array.ConvertAll(new List<int>(lit).ToArray(), i => hats.runes[i].guiText.text)));
			Assert.True(hats.rivergod_root.gameObject.activeSelf);
			Assert.True(until(20, () => _setup.state == setupState.mooseDeadEaten));
			Assert.True(hats.rivergod_root.position.y > -.1f);
			Assert.False(_setup.mooseTrans.gameObject.activeSelf);
			Assert.True(until(30, () => score.showScore));
			Program.wait(2);
			Assert.Contains(Program.show(), l => Array.Exists(_setup.loseText, w => l == "_GUI_deadText: " + w));
		});
	}

	[Fact]
	public void the_river_god_is_beaten_by_eyes_tossed_onto_the_antlers_and_a_missed_eye_comes_back() {
		with(hats.rivergodHat, () => {
			start();
			reach(() => _setup.state == setupState.mooseSacrifice);
			// The fact waits for subState 3 before looking for the eye fish with eyeballInx 0.
			Assert.True(until(30, () => _setup.subState == 3));
			fish eye = fish.activeFish.Find(f => f.currentAction is fishAction_eyeball && f.eyeballInx == 0);
			Vector3 v = _setup.cam.WorldToViewportPoint(eye.trans.position);
			Program.swipe(v.x * 960, v.y * 640 - 150, v.x * 960, v.y * 640 + 150);
			Assert.Equal(1, _setup.eyeJabCount);
			// After subState 65 the jab count is back at 0, the eye still has its eyeball action,
			// and ordinary fish are active again.
			Assert.True(until(10, () => _setup.subState == 65));
			Assert.Equal(0, _setup.eyeJabCount);
			Assert.IsType<fishAction_eyeball>(eye.currentAction);
			Assert.Contains(fish.activeFish, f => f.type == fishType.fish);
			// A toss on every poll drives eyes onto the antlers until rivergodBeaten holds, by
			// which point five jabs are counted.
			Assert.True(until(60, () => { Program.toss(); return _setup.rivergodBeaten; }));
			Assert.Equal(5, _setup.eyeJabCount);
			Assert.True(hats.rivergod_root.position.y < -.5f);
			// After the god sinks, the run goes on until the distance passes 6.
			Assert.True(until(30, () => { Program.toss(); return scoreCounter.distance > 6; }));
		});
	}
}
