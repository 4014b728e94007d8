using System;
using System.IO;
using System.Net.Http;
using UnityEngine;
using Xunit;

// The menu screens opened from the main menu: hats, scoreboards, achievements, credits, settings, messages.
[Collection("game")]
public class menus {
	static readonly HttpClient http = new HttpClient();

	/// <summary>
	/// Fails unless the main menu is idle and the button is on screen; the 2 s wait lets the screen
	/// finish opening before anything is read.
	/// </summary>
	static void open(string button) {
		Assert.Equal(setupState.waitForInput, _setup.state);
		Assert.True(Program.tap(button));
		Program.wait(2);
	}
	/// <summary>
	/// After the exit tap and a 3 s wait, the main menu must be idle again with its START text
	/// visible.
	/// </summary>
	static void close(string exit) {
		Assert.True(Program.tap(exit));
		Program.wait(3);
		Assert.Equal(setupState.waitForInput, _setup.state);
		Assert.True(game.onScreen("_GUI_center_start: START"));
	}
	// After a failure inside a screen: back to the main menu, keeping the failure that stopped the test.
	static void leave() {
		// On a passing test the menu is already up, so toMenu returns at its first check; only
		// after a failure can it loop, and then its own exception is dropped.
		try { game.toMenu(); } catch (Exception) { }
	}
	// The text the named object shows, or null; after: the line shown next to it.
	static string shown(string name) {
		// Lines have the form "name: text", so the ": " suffix keeps "_GUI_messages" from matching
		// "_GUI_messages_page1_text"; for "_GUI_messages: MESSAGES" the result is "MESSAGES".
		string l = Program.show().Find(s => s.StartsWith(name + ": "));
		return l == null ? null : l.Substring(name.Length + 2);
	}
	/// <summary>
	/// The line must match whole; the result is the one show lists next in its walk of the objects,
	/// or null if the line is missing or last.
	/// </summary>
	static string after(string line) {
		var s = Program.show();
		int i = s.IndexOf(line);
		return i >= 0 && i + 1 < s.Count ? s[i + 1] : null;
	}
	// Taps the button, reads the store's message, and closes it with a tap.
	static string message(string button) {
		// The 3 s wait covers the billing stub's answer, which arrives a frame later, and the
		// message panel opening; after the tap on the panel its text must be gone.
		Assert.True(Program.tap(button));
		Program.wait(3);
		string text = shown("_GUI_message_text");
		Program.tap("_GUI_message");
		Program.wait(2);
		Assert.Null(shown("_GUI_message_text"));
		return text;
	}
	/// <summary>
	/// A scoreboard stat is shown as a label line followed by its value line, so stat("Wins") gives
	/// for example "_GUI_highscores_value: 3".
	/// </summary>
	static string stat(string name) { return after("_GUI_highscores_stat: " + name); }
	/// <summary>
	/// Blocks until the page answers; it throws if the server is stopped.
	/// </summary>
	static string get(string page) { return http.GetStringAsync(game.server + page).Result; }

	[Fact]
	public void hat_menu_picks_an_unlocked_hat_and_a_locked_one_fails_to_buy_unpaid() {
		hat was = moose.currentHat;
		try {
			open("_GUI_center_swap");
			Assert.Equal("Practice hat", shown("_GUI_difficulty_list_name"));
			Program.swipe(600, 200, 100, 200);
			Program.wait(3);
			Assert.Equal("Poppa Moose", shown("_GUI_difficulty_list_name"));
			Assert.Equal(hatType.big, moose.currentHat.type);
			Program.swipe(600, 200, 100, 200);
			Program.wait(3);
			Assert.Equal("Mag-neato •", shown("_GUI_difficulty_list_name"));
			Assert.Equal(hatType.big, moose.currentHat.type);
			Assert.StartsWith("Purchase failed:", message("_GUI_difficulty_list_buy"));
			Assert.Equal((hatType)0, saveData.data.hatsUnlocked & hatType.magnet);
			Assert.Equal("BUY", shown("_GUI_difficulty_list_buy"));
			close("_GUI_difficulty_exit");
		} finally {
			leave();
			hats.setActiveHat(was);
			difficulty.currentHatInx = hats.hatList.IndexOf(was);
		}
	}

	[Fact]
	public void scoreboards_page_through_hats_with_stats_top_list_rank_and_a_new_name() {
		hatScore big = saveData.data.hatScores[saveData.hatBigInx];
		string name = saveData.data.saveName;
		try {
			// Ann is registered under her returned id and secret, then given scoreCounter.MAXSCORE
			// on the big hat's board. The hash signs id, score and distance followed by the
			// secret, as AddScore.php checks, so "10.00" must be the same text in the query and in
			// the hash. Ann then ranks 1 and the player 2.
			string[] ann = get("NewUser.php?name=Ann").Split('`');
			Assert.Equal("TRUE", get("AddScore.php?type=Scores_big&id=" + ann[0] + "&score=" + scoreCounter.MAXSCORE + "&distance=10.00&hash=" + HighScore.Md5Sum(ann[0] + scoreCounter.MAXSCORE + "10.00" + ann[1])));
			saveData.data.hatScores[saveData.hatBigInx] = new hatScore { wins = 3, bestScore = 1234, bestDistance = 9.5f };
			// The default name is required here, because only that name brings up the anonymous
			// popup this test reads.
			Assert.Equal("Anonymoose", name);
			open("_GUI_center_scoreboards");
			// Polls for up to 32 × 0.25 s = 8 s while the board loads.
			for (int i = 0; i < 32 && !game.onScreen("Anonymooose!"); i++) Program.wait(.25f);
			Assert.Equal("Anonymous? Anonymooose! / Click \"NAME\" to choose a real name!", shown("_GUI_achievements_popup_name"));
			Assert.True(game.onScreen("_GUI_highscores_hat1 [_GUI_hat_practice]"));
			// The first page, the practice hat, shows no left arrow.
			Assert.Null(shown("_GUI_highscores_left"));
			Assert.True(Program.tap("_GUI_highscores_right"));
			Program.wait(3);
			Assert.True(game.onScreen("_GUI_highscores_hat1 [_GUI_hat_big]"));
			Assert.Equal("_GUI_highscores_value: 3", stat("Wins"));
			Assert.Equal("_GUI_highscores_value: 1234", stat("Best score"));
			Assert.Equal("_GUI_highscores_name: Ann", after("_GUI_highscores_number: 1"));
			Assert.Equal("_GUI_highscores_name: " + name, after("_GUI_highscores_number: 2"));
			Assert.Equal("_GUI_highscores_value: 2", stat("World rank"));

			Assert.True(Program.tap("_GUI_highscores_changeButton"));
			Program.wait(1);
			// The back quote, the tab and the outer spaces are all cleaned away, so the saved name
			// is exactly "Bob".
			Program.type("  Bob`\t ");
			Program.wait(3);
			Assert.Equal("Bob", saveData.data.saveName);
			Assert.False(game.onScreen("Anonymooose!"));
			Assert.True(game.onScreen("_GUI_highscores_value: Bob"));
			Assert.Equal("_GUI_highscores_name: Bob", after("_GUI_highscores_number: 2"));

			Assert.True(Program.tap("_GUI_highscores_left"));
			Program.wait(3);
			Assert.True(game.onScreen("_GUI_highscores_hat1 [_GUI_hat_practice]"));
			Assert.Equal("_GUI_highscores_value: 0", stat("Best score"));
			Assert.Equal("_GUI_highscores_value: . . .", stat("World rank"));
			close("_GUI_highscores_exit");
		} finally {
			// Ann's score stays on the running server for the later tests; only the local save is
			// put back and written.
			leave();
			saveData.data.hatScores[saveData.hatBigInx] = big;
			saveData.data.saveName = name;
			saveData.save();
		}
	}

	[Fact]
	public void scoreboards_without_the_server_show_the_error_and_refresh_once_it_is_back() {
		// Tracks whether the server still needs a restart in finally, so the tests after this one
		// still have a server.
		bool stopped = true;
		// Stop closes the listener, which ends serve's loop; Start later opens a new listener on
		// the same address.
		HighScoreServer.Stop();
		try {
			open("_GUI_center_scoreboards");
			Program.wait(3);
			Assert.NotNull(shown("_GUI_highscores_error"));
			Assert.Equal("REFRESH", shown("_GUI_highscores_refresh"));
			HighScoreServer.Start(game.server);
			stopped = false;
			Assert.True(Program.tap("_GUI_highscores_refresh"));
			Program.wait(3);
			Assert.Null(shown("_GUI_highscores_error"));
			Assert.Null(shown("_GUI_highscores_refresh"));
			// A twelfth row with a line after it shows the top list filled up to TopScores.php's
			// limit of 12.
			Assert.NotNull(after("_GUI_highscores_number: 12"));
			close("_GUI_highscores_exit");
		} finally {
			if (stopped) HighScoreServer.Start(game.server);
			leave();
		}
	}

	[Fact]
	public void achievements_slide_with_unlocked_and_locked_shown_apart() {
		// Only the current achievement is unlocked, so its neighbour must show as locked with the
		// "  •" mark. The neighbour is the next achievement, or the previous one when the current
		// is last; the swipe direction follows that choice.
		achievementType was = saveData.data.achievementsUnlocked;
		var list = achievements.achievementList;
		int at = achievements.achievementsInx, next = at + 1 < list.Count ? at + 1 : at - 1;
		try {
			saveData.data.achievementsUnlocked = list[at].type;
			open("_GUI_center_achievements");
			Assert.Equal(list[at].name, shown("_GUI_difficulty_list_name"));
			Program.swipe(next > at ? 600 : 100, 200, next > at ? 100 : 600, 200);
			Program.wait(3);
			Assert.Equal(list[next].name + "  •", shown("_GUI_difficulty_list_name"));
			Assert.Equal(list[next].desc, shown("_GUI_difficulty_list_text"));
			close("_GUI_difficulty_exit");
		} finally {
			leave();
			saveData.data.achievementsUnlocked = was;
		}
	}

	[Fact]
	public void credits_links_open_their_urls() {
		// Each link is expected as an "OpenURL: " line on standard output. Console is therefore
		// redirected into a StringWriter, whose text keeps growing across the taps, and set back
		// in finally.
		TextWriter was = Console.Out;
		StringWriter output = new StringWriter();
		try {
			Console.SetOut(output);
			open("_GUI_credits");
			foreach (string who in new[] { "alex", "robin", "sam", "kim" }) {
				Assert.True(Program.tap("_GUI_credits_www_" + who));
				Program.wait(1);
				Assert.Contains("OpenURL: http://www.credits-page.example/php/Credits.php?name=" + who + "\n", output.ToString());
			}
			close("_GUI_difficulty_exit");
		} finally {
			Console.SetOut(was);
			leave();
		}
	}

	[Fact]
	public void settings_toggle_sound_music_and_analytics() {
		try {
			open("_GUI_settings");
			Assert.True(Program.tap("_GUI_settings_sound"));
			Program.wait(1);
			// Both the saved flag and the live audio flag must be off.
			Assert.False(saveData.data.enable_sound || playAudio.soundEnabled);
			Assert.False(game.onScreen("_GUI_settings_sound_check"));
			Assert.True(Program.tap("_GUI_settings_sound"));
			Program.wait(1);
			Assert.True(saveData.data.enable_sound && playAudio.soundEnabled);
			Assert.True(game.onScreen("_GUI_settings_sound_check"));

			Assert.True(Program.tap("_GUI_settings_music"));
			// The longer waits let the music volume fade before it is checked.
			Program.wait(3);
			Assert.False(saveData.data.enable_music);
			Assert.True(musicClip.musicVolume() < .01f);
			Assert.True(Program.tap("_GUI_settings_music"));
			Program.wait(3);
			Assert.True(saveData.data.enable_music);
			Assert.True(playAudio.thisScript.menuTheme.src.isPlaying && musicClip.musicVolume() > .1f);

			Assert.True(Program.tap("_GUI_settings_analytics"));
			Program.wait(1);
			Assert.False(saveData.data.enable_analytics);
			Assert.False(game.onScreen("_GUI_settings_analytics_check"));
			Assert.True(Program.tap("_GUI_settings_analytics"));
			Program.wait(1);
			Assert.True(saveData.data.enable_analytics);
			close("_GUI_difficulty_exit");
		} finally {
			leave();
			// Each setting is turned back on only if it was left off, through the setters so the
			// audio and analytics state follow.
			if (!saveData.data.enable_sound) saveData.setSound(true);
			if (!saveData.data.enable_music) saveData.setMusic(true);
			if (!saveData.data.enable_analytics) saveData.setAnalytics(true);
		}
	}

	[Fact]
	public void settings_no_ads_fails_unpaid_restores_and_once_paid_toggles_ads() {
		try {
			open("_GUI_settings");
			Assert.StartsWith("Purchase failed:", message("_GUI_settings_ads_buy"));
			Assert.False(saveData.data.adsDisabledUnlocked);
			Assert.Equal("BUY NO ADS", shown("_GUI_settings_ads_buy"));

			// The billing stub's restore always succeeds with nothing to restore, so no ads are
			// unlocked by it.
			Assert.Equal("Purchases restored!", message("_GUI_settings_restore"));

			// Only this call makes the next purchase of this sku complete; before it, buying fails
			// as above.
			SmartIAP.testPaySku("disable_all_ads");
			Assert.True(Program.tap("_GUI_settings_ads_buy"));
			Program.wait(3);
			Assert.True(saveData.adsAreDisabled());
			Assert.Null(shown("_GUI_settings_ads_buy"));
			Assert.True(game.onScreen("_GUI_settings_ads_check"));
			Assert.True(Program.tap("_GUI_settings_ads"));
			Program.wait(1);
			Assert.False(saveData.adsAreDisabled());
			Assert.False(game.onScreen("_GUI_settings_ads_check"));
			close("_GUI_difficulty_exit");
		} finally {
			// The flags are reset by hand and saved, since the paid unlock cannot be undone
			// through the menu.
			leave();
			saveData.data.adsDisabledUnlocked = false;
			saveData.data.adsDisabled = true;
			saveData.save();
		}
	}

	[Fact]
	public void messages_read_clears_the_buttons_unread_look() {
		bool was = saveData.data.unreadMessages;
		try {
			saveData.data.unreadMessages = true;
			// A short run of frames lets the button pick up the unread flag; its two texts come
			// from localizeHolder's table.
			Program.wait(.1f);
			Assert.Equal("NEW MESSAGE!", shown("_GUI_messages"));
			open("_GUI_messages");
			Assert.Equal("Welcome to Jungle Moose!", shown("_GUI_messages_page1_text"));
			close("_GUI_difficulty_exit");
			Assert.Equal("MESSAGES", shown("_GUI_messages"));
			Assert.False(saveData.data.unreadMessages);
		} finally {
			leave();
			saveData.data.unreadMessages = was;
			saveData.save();
		}
	}

	[Fact]
	public void progress_saved_is_what_the_next_start_loads() {
		// The original object is kept. Both calls are expected to reach the stored prefs, so after
		// the data is swapped for a blank object and the prefs are reloaded, load must bring the
		// changes back from storage alone. Finally puts the old values back on the original object
		// and saves it.
		saveData was = saveData.data;
		hatType unlocked = was.hatsUnlocked, gained = 0;
		int plays = was.plays;
		try {
			// gained collects the bits that this call newly unlocks.
			saveData.unlockHat(hatType.magnet, ref gained);
			saveData.newPlay();
			saveData.data = new saveData();
			PlayerPrefs.Reload();
			saveData.load();
			Assert.Equal(unlocked | hatType.magnet, saveData.data.hatsUnlocked);
			Assert.Equal(plays + 1, saveData.data.plays);
			Assert.Equal(was.saveName, saveData.data.saveName);
			Assert.Equal(was.hatScores.Count, saveData.data.hatScores.Count);
		} finally {
			saveData.data = was;
			was.hatsUnlocked = unlocked;
			was.plays = plays;
			saveData.save();
		}
	}

	[Fact]
	public void back_closes_each_menu() {
		bool unread = saveData.data.unreadMessages;
		try {
			// Every screen is expected to show an object whose line ends in "exit: X"; Back must
			// close it and leave the menu idle.
			foreach (string b in new[] { "_GUI_center_swap", "_GUI_center_scoreboards", "_GUI_center_achievements", "_GUI_credits", "_GUI_settings", "_GUI_messages" }) {
				open(b);
				Program.wait(1);
				Assert.NotEqual(setupState.waitForInput, _setup.state);
				Assert.True(game.onScreen("exit: X"), b);
				Program.back();
				Program.wait(3);
				Assert.Equal(setupState.waitForInput, _setup.state);
				Assert.False(game.onScreen("exit: X"), b);
			}
		} finally {
			leave();
			saveData.data.unreadMessages = unread;
			saveData.save();
		}
	}
}
