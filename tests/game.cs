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

	public game() {
		HighScoreServer.Start(server);
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "jm-tests-" + Guid.NewGuid().ToString("N") + ".txt");
		scene.build(server);
		Program.wait(4);
	}

	public static bool onScreen(string text) { return Program.show().Exists(l => l.Contains(text)); }
}
