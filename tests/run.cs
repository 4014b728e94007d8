using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The jobs that happen in a run: a practice run won, a run lost, pause and resume, and the special hats' rules.
[Collection("game")]
public class run {
	// Opens the hat menu, slides the hat bar until the hat is in the middle, and closes the menu.
	static void pickHat(hat h) {
		Program.tap("_GUI_center_swap");
		Program.wait(1);
		int want = hats.hatList.IndexOf(h);
		for (int i = 0; i < 30 && difficulty.difficultyInx != want; i++) {
			float d = difficulty.difficultyInx < want ? 1 : -1;
			Program.swipe(480 + d * 120, 150, 480 - d * 120, 150);
			Program.wait(.5f);
		}
		Program.tap("_GUI_difficulty_exit");
		game.toMenu();
	}

	// Taps START and waits until the run takes swipes.
	static void start() {
		Program.tap("_GUI_center_start");
		for (int i = 0; i < 100 && !control.canSwipe; i++) Program.wait(.2f);
	}

	// Plays body with the hat picked in the hat menu (unlocked for it), then goes back to the menu with the hat and the
	// progress the game had before.
	static void with(hat h, Action body) {
		hat was = moose.currentHat;
		saveData.save();
		string key = PlayerPrefs.GetString("key"), data = PlayerPrefs.GetString("data");
		try {
			saveData.data.hatsUnlocked |= h.type;
			pickHat(h);
			Assert.Same(h, moose.currentHat);
			body();
		} finally {
			game.toMenu();
			pickHat(was);
			PlayerPrefs.SetString("key", key);
			PlayerPrefs.SetString("data", data);
			saveData.load();
		}
	}

	// Waits up to the given game seconds until done() holds, each second keeping what is on screen in seen.
	static bool until(float seconds, Func<bool> done, List<string> seen = null) {
		for (float t = 0; t < seconds && !done(); t += 1) {
			Program.wait(1);
			if (seen != null) seen.AddRange(Program.show());
		}
		return done();
	}

	[Fact]
	public void a_practice_run_is_won_at_ten_metres_and_its_fish_do_not_bite() {
		with(hats.practiceHat, () => {
			start();
			Assert.True(_setup.tutorial_finger.activeSelf);
			Assert.True(game.onScreen("Swipe up over fish to toss them, / Bounce them off antlers to kill them!"));
			Assert.Equal("hit", Program.toss());
			Assert.False(_setup.tutorial_finger.activeSelf);
			List<string> seen = new List<string>();
			Assert.True(until(80, () => score.showScore, seen));
			Assert.Contains(seen, l => l.Contains("Fish don't bite in practice mode!"));
			Assert.Equal(0, moose.biteCount);
			Program.wait(2);
			List<string> shown = Program.show();
			Assert.Contains(shown, l => Array.Exists(_setup.winText, w => l == "_GUI_winText: " + w));
			Assert.Contains("_score_distance: Distance: 10.0m  Hits: 1  Misses: 0", shown);
			Assert.Contains("fruit won: practice", shown);
			Assert.Contains(shown, l => l.StartsWith("_score_scoreVal: ") && int.Parse(l.Substring(17)) > 0);
			Assert.Contains("_GUI_achievements_popup_name: When you feel ready... / Try the next hat!", shown);
			Assert.Equal(10, saveData.data.hatScores[saveData.hatPracticeInx].bestDistance);
			Assert.True((saveData.data.hatsUnlocked & hatType.big) > 0);
			Program.tap("_GUI_menu");
			game.toMenu();
		});
	}

	[Fact]
	public void a_run_left_to_the_fish_is_lost_with_a_lose_text_and_the_score_and_retried() {
		with(hats.largeHat, () => {
			start();
			List<string> seen = new List<string>();
			Assert.True(until(90, () => score.showScore, seen));
			Assert.True(moose.biteCount > 0);
			Program.wait(2);
			List<string> shown = Program.show();
			Assert.Contains(shown, l => Array.Exists(_setup.loseText, w => l == "_GUI_deadText: " + w));
			Assert.Contains(shown, l => l.StartsWith("_score_scoreVal: "));
			Assert.Contains(shown, l => l.StartsWith("_score_distance: Distance: "));
			
			Program.tap("_GUI_retry");
			for (int k = 0; k < 40; k++) { Program.wait(.25f); Console.WriteLine("ST " + _setup.state + " " + _setup.subState + " score " + score.state + " " + score.showScore + " ts " + Time.timeScale + " canSwipe " + control.canSwipe); }
			Assert.True(until(10, () => _setup.state == setupState.mooseSwimming));
			Assert.True(game.onScreen("_GUI_distance: 0.00m"));
			Assert.False(game.onScreen("_GUI_deadText"));
		});
	}
}
