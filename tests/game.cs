using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("game")]
public class gameCollection : ICollectionFixture<game> { }

// One booted game for all tests (the scripts keep their state in statics), with the high-score server stand-in on
// this machine and the progress file in a fresh temporary place.
public class game {
	public const string server = "http://127.0.0.1:18765/";

	/// <summary>
	/// The high-score server starts first and PlayerPrefs.path is set before the scene is built, so
	/// the boot already finds the server and loads from the fresh, empty progress file.
	/// </summary>
	public game() {
		HighScoreServer.Start(server);
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "jm-tests-" + Guid.NewGuid().ToString("N") + ".txt");
		scene.build(server);
		Program.wait(4);
	}

	public static bool onScreen(string text) { return Program.show().Exists(l => l.Contains(text)); }

	// Brings the game back to the main menu, its buttons shown, as a player would: MENU on the pause or game-over
	// panel, Back to pause a run or to close a menu screen, waiting out what takes no input.
	public static void toMenu() {
		// At most 600 rounds of a quarter second, 150 seconds of game time, before giving up.
		for (int i = 0; i < 600; i++) {
			// Returns only once the start button has grown back to at least 95% of its first
			// scale, so its buttons are really shown.
			if (_setup.state == setupState.waitForInput && _setup.mainMenu_start.transform.localScale.x > _setup.mainMenu_start.origScale.x * .95f) return;
			if (score.showScore && (score.state == 1 || score.state == 2)) Program.tap("_GUI_menu");
			else if (_setup.state > setupState.bounceButton && _setup.state < setupState.showInterstitial || score.state == 20 || _setup.pause.guiText.enabled && Time.timeScale > 0) Program.back();
			Program.wait(.25f);
		}
		throw new Exception("the game did not come back to the main menu");
	}
}
