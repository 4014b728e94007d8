/*
 * Maps the messages button's keys to fixed display text; an unknown key throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;

public class localizeHolder {

	public Dictionary<string, string> table = new Dictionary<string, string>() {
		{ "messages-button-unread", "NEW MESSAGE!" },
		{ "messages-button-read", "MESSAGES" },
	};

	public string localize( string key ) {
		return table[key];
	}
}
