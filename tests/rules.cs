/*
 * Checks scoring, save data, hat unlocking, name cleaning, water-edge, bite and water rules by
 * calling the game's static methods on the shared booted game. withData swaps in blank save data
 * for one body and restores the data, the stored prefs, the analytics log and the achievement
 * popups afterwards. The other tests save and restore the statics they set themselves. Only the
 * water test runs frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rules under the jobs, called directly on the shared booted game (no frames run); every global touched is put back.
[Collection("game")]
public class rules {
	/// <summary>
	/// Every hat bit but the river god's, the starting point for checking that the last unlock adds
	/// the river god too.
	/// </summary>
	const hatType allButRivergod = hatType.practice | hatType.big | hatType.med | hatType.small | hatType.magnet | hatType.clock
		| hatType.heli | hatType.time | hatType.turret;

	// Runs body on fresh save data, then puts back the game's data, its saved copy, analytics events and popups.
	static void withData(hatType unlocked, Action body) {
		// The stored "key" and "data" strings are copied because body may save or delete them; the
		// analytics count is kept so only events added during body are removed. Ten blank
		// hatScores give per-hat lookups such as hatScores[hatMagnetInx] an entry.
		saveData keep = saveData.data;
		string key = PlayerPrefs.GetString("key"), data = PlayerPrefs.GetString("data");
		int events = Analytics.events.Count;
		var popups = new List<achievementEarned>(achievements.achievementPopups);
		try {
			saveData.data = new saveData();
			for (int i = 0; i < 10; i++) saveData.data.hatScores.Add(new hatScore());
			saveData.data.hatsUnlocked = unlocked;
			body();
		} finally {
			saveData.data = keep;
			PlayerPrefs.SetString("key", key);
			PlayerPrefs.SetString("data", data);
			Analytics.events.RemoveRange(events, Analytics.events.Count - events);
			achievements.achievementPopups.Clear();
			achievements.achievementPopups.AddRange(popups);
		}
	}

	/// <summary>
	/// The asserts show the multipliers: no misses doubles the score (3500 to 7000), going from 5
	/// to 10 m triples it (3500 to 10500), 0 fish instead of 8 gives 28000 = 8 × 3500, and the
	/// medium hat is 1.5 times the large one (5250).
	/// </summary>
	[Fact]
	public void calcScore_doubles_with_no_miss_and_half_again_at_the_finish_times_the_hat() {
		hat keep = moose.currentHat;
		try {
			moose.currentHat = hats.largeHat;
			// 5 m, 4 hits of 8 fish, best streak 3, 1 combo: 0.5 * 1000 * (9 + 4 + 1) * 4/8
			Assert.Equal(3500, scoreCounter.calcScore(5, 4, 1, 1, 3, 8));
			Assert.Equal(7000, scoreCounter.calcScore(5, 4, 0, 1, 3, 8));
			Assert.Equal(10500, scoreCounter.calcScore(10, 4, 1, 1, 3, 8));
			Assert.Equal(21000, scoreCounter.calcScore(10, 4, 0, 1, 3, 8));
			Assert.Equal(28000, scoreCounter.calcScore(5, 4, 1, 1, 3, 0));
			moose.currentHat = hats.medHat;
			Assert.Equal(5250, scoreCounter.calcScore(5, 4, 1, 1, 3, 8));
		} finally {
			moose.currentHat = keep;
		}
	}

	[Fact]
	public void load_drops_data_whose_hash_does_not_match() {
		// A sound save and load gives a new object with the same name. A changed stored string
		// must be rejected: the current object stays, and both stored keys are deleted. A second
		// load with nothing stored also leaves the data alone.
		withData(hatType.big, () => {
			saveData.data.saveName = "Moosey";
			saveData.save();
			saveData before = saveData.data;
			saveData.load();
			Assert.NotSame(before, saveData.data);
			Assert.Equal("Moosey", saveData.data.saveName);

			string d = PlayerPrefs.GetString("data");
			// Character 40 becomes 'A', or 'B' if it already was 'A', so the stored text always
			// changes.
			PlayerPrefs.SetString("data", d.Substring(0, 40) + (d[40] == 'A' ? 'B' : 'A') + d.Substring(41));
			before = saveData.data;
			saveData.load();
			Assert.Same(before, saveData.data);
			Assert.False(PlayerPrefs.HasKey("key") || PlayerPrefs.HasKey("data"));
			saveData.load();
			Assert.Same(before, saveData.data);
		});
	}

	[Fact]
	public void unlockHat_unlocks_the_river_god_with_the_last_other_hat() {
		withData(allButRivergod & ~hatType.heli & ~hatType.turret, () => {
			hatType got = 0;
			Assert.Equal(1, saveData.unlockHat(hatType.heli, ref got));
			Assert.Equal(0, saveData.unlockHat(hatType.heli, ref got));
			Assert.Equal(hatType.heli, got);
			Assert.Equal(2, saveData.unlockHat(hatType.turret, ref got));
			Assert.Equal(hatType.heli | hatType.turret | hatType.rivergod, got);
			Assert.Equal(allButRivergod | hatType.rivergod, saveData.data.hatsUnlocked);
		});
	}

	[Fact]
	public void cleanString_keeps_printable_ascii_but_the_back_quote_cuts_at_18_then_trims() {
		Assert.Equal("Mo~ose Man", nameField.cleanString(" \tMo`~o\u007fse\u00e9 Man\n "));
		Assert.Equal("abcdefghijklmnopqr", nameField.cleanString("\u00e9`abcdefghijklmnopqrstuvwxyz"));
		Assert.Equal("abcdefghijklmnopq", nameField.cleanString("abcdefghijklmnopq yz"));
	}

	[Fact]
	public void close_names_an_emptied_name_anonymoose_and_keeps_an_unchanged_one() {
		string temp = nameField.tempName;
		bool closed = nameField.shouldBeClosed;
		TouchScreenKeyboard kb = nameField.keyboard, visible = TouchScreenKeyboard.visibleKeyboard;
		int sub = scoreNew.subState;
		bool field = score.highscore_nameField.gameObject.activeSelf, enter = score.highscore_enterName.gameObject.activeSelf;
		try {
			withData(hatType.big, () => {
				saveData.data.saveName = "Bob";
				nameField.init();
				nameField.tempName = " `\t ";
				nameField.close();
				Assert.Equal("Anonymoose", saveData.data.saveName);
				Assert.Equal(scoreNewSubState.animUpward, scoreNew.subState);
				Assert.False(nameField.keyboard.active);

				saveData.data.saveName = "Bob";
				string saved = PlayerPrefs.GetString("data");
				nameField.init();
				nameField.tempName = "Bob ";
				nameField.close();
				Assert.Equal("Bob", saveData.data.saveName);
				Assert.Equal(scoreNewSubState.animLeft, scoreNew.subState);
				Assert.Equal(saved, PlayerPrefs.GetString("data"));
			});
		} finally {
			nameField.tempName = temp;
			nameField.shouldBeClosed = closed;
			nameField.keyboard = kb;
			TouchScreenKeyboard.visibleKeyboard = visible;
			scoreNew.subState = sub;
			score.highscore_nameField.gameObject.SetActive(field);
			score.highscore_enterName.gameObject.SetActive(enter);
		}
	}

	[Fact]
	public void atWaterEdge_clamps_a_fish_past_the_sloping_bank_heading_out() {
		float clamp = 0;
		// half way up (y -0.55) the banks are at x -0.725 and 0.725; at the bottom (y -1) at -0.55 and 0.55
		Assert.True(fishAction.atWaterEdge(-0.8f, -0.55f, -1f, ref clamp));
		Assert.Equal(-0.725f, clamp, 4);
		Assert.True(fishAction.atWaterEdge(0.8f, -0.55f, 0.5f, ref clamp));
		Assert.Equal(0.725f, clamp, 4);
		Assert.False(fishAction.atWaterEdge(-0.8f, -0.55f, 1f));
		Assert.False(fishAction.atWaterEdge(-0.7f, -0.55f, -1f));
		Assert.True(fishAction.atWaterEdge(0.6f, -1f, 1f));
		Assert.False(fishAction.atWaterEdge(0.6f, -0.1f, 1f));
	}

	[Fact]
	public void canUnlockNextHat_only_from_an_unlocked_hat_to_a_locked_one_never_the_river_god() {
		int keep = difficulty.difficultyInx;
		try {
			withData(hatType.practice | hatType.big | hatType.magnet, () => {
				difficulty.difficultyInx = hats.hatList.IndexOf(hats.magnetHat);
				Assert.True(difficulty.canUnlockNextHat());
				saveData.data.hatsUnlocked |= hats.medHat.type;
				Assert.False(difficulty.canUnlockNextHat());
				saveData.data.hatsUnlocked = hatType.practice | hatType.big;
				Assert.False(difficulty.canUnlockNextHat());
				saveData.data.hatsUnlocked = allButRivergod;
				difficulty.difficultyInx = hats.hatList.IndexOf(hats.turretHat);
				Assert.False(difficulty.canUnlockNextHat());
				saveData.data.hatsUnlocked |= hatType.rivergod;
				difficulty.difficultyInx = hats.hatList.Count - 1;
				Assert.False(difficulty.canUnlockNextHat());
			});
		} finally {
			difficulty.difficultyInx = keep;
		}
	}

	[Fact]
	public void a_won_run_unlocks_the_next_hat_but_not_with_the_practice_hat_or_into_the_river_god() {
		hat keep = moose.currentHat;
		int inx = difficulty.currentHatInx;
		bool finished = achievements.finished, over = achievements.gameOver;
		try {
			withData(hatType.practice | hatType.big | hatType.magnet, () => {
				moose.currentHat = hats.magnetHat;
				difficulty.currentHatInx = hats.hatList.IndexOf(hats.magnetHat);
				scoreCounter.addWin();
				Assert.Equal(hatType.practice | hatType.big | hatType.magnet | hatType.med, saveData.data.hatsUnlocked);
				Assert.Equal(1, saveData.data.hatScores[saveData.hatMagnetInx].wins);

				saveData.data.hatsUnlocked = allButRivergod & ~hatType.heli;
				moose.currentHat = hats.turretHat;
				difficulty.currentHatInx = hats.hatList.IndexOf(hats.turretHat);
				scoreCounter.addWin();
				Assert.Equal(allButRivergod & ~hatType.heli, saveData.data.hatsUnlocked);

				saveData.data.hatsUnlocked = hatType.practice;
				moose.currentHat = hats.practiceHat;
				difficulty.currentHatInx = hats.hatList.IndexOf(hats.practiceHat);
				scoreCounter.addWin();
				Assert.Equal(hatType.practice, saveData.data.hatsUnlocked);
			});
		} finally {
			moose.currentHat = keep;
			difficulty.currentHatInx = inx;
			achievements.finished = finished;
			achievements.gameOver = over;
		}
	}

	[Fact]
	public void a_bite_takes_half_a_vertex_and_the_next_goes_to_the_least_hurt_free_one_under_water() {
		mooseVert[] keep = moose.mooseVerts;
		int bites = moose.biteCount;
		bloodPixel pix = moose.bloodPixels[9][9], edge = moose.bloodPixels[17][17];
		try {
			// above the water line; held by another fish; a triangle vertex (bitten last); two far ones
			float[] ys = { -0.05f, -0.1f, -0.2f, -3f, -4f }, prio = { 2, 2, 2, 1, 1 };
			moose.mooseVerts = new mooseVert[5];
			for (int i = 0; i < 5; i++)
				moose.mooseVerts[i] = new mooseVert { vert = new Vector3(0, ys[i], 0), UV = new Vector2(0.5f, 0.5f), HP = 100, origHP = 100, priority = prio[i], bitten = i == 1 };
			Assert.Equal(3, moose.getNearestBitePos(Vector3.zero));
			Assert.True(moose.mooseVerts[3].bitten);
			Assert.Equal(0, moose.addBiteSimple(3));
			Assert.Equal(50f, moose.mooseVerts[3].HP);
			Assert.False(moose.mooseVerts[3].bitten);
			Assert.Equal(bites + 1, moose.biteCount);
			Assert.Equal(4, moose.getNearestBitePos(Vector3.zero));
			Assert.Equal(0, moose.addBiteSimple(4));
			Assert.Equal(1, moose.addBiteSimple(3));
			Assert.Equal(1, moose.addBiteSimple(4));
			Assert.Equal(2, moose.getNearestBitePos(Vector3.zero));
			// nothing alive is free: the nearest eaten one is bitten again
			Assert.Equal(3, moose.getNearestBitePos(Vector3.zero));
			// a vertex at the texture's edge bleeds on the map's last pixel
			moose.mooseVerts[0].UV = new Vector2(1, 1);
			moose.addBiteSimple(0);
			Assert.True(moose.bloodPixels[17][17].requiresUpdate);
		} finally {
			moose.mooseVerts = keep;
			moose.biteCount = bites;
			moose.bloodPixels[9][9] = pix;
			moose.bloodPixels[17][17] = edge;
		}
	}

	[Fact]
	public void a_splash_moves_the_water_there_and_ripples_out_then_settles_back_to_rest() {
		Water2D w = _setup.water2D;
		int mid = w.columns.Length / 2;
		w.MoveSpring(mid, w.idleFactor * 4);
		Program.wait(.1f);
		Assert.NotEqual(1f, w.columns[mid].Height, 3);
		Assert.NotEqual(1f, w.columns[mid + 2].Height, 4);
		Program.wait(15);
		foreach (Water2D.Column c in w.columns) Assert.Equal(1f, c.Height, 3);
	}
}
