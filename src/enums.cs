/*
 * Shared enums and int constants naming states and kinds. hatType and achievementType are bit
 * flags, so values combine with OR and are tested with AND; the rest are plain sequences whose
 * member order sets their values.
 */
using System;

/// <summary>
/// Each hat has its own bit, so one int holds a set of hats; e.g. big | magnet is 1 + 8 = 9.
/// </summary>
[Flags]
public enum hatType {
	big = 1 << 0,
	med = 1 << 1,
	small = 1 << 2,
	magnet = 1 << 3,
	clock = 1 << 4,
	heli = 1 << 5,
	time = 1 << 6,
	turret = 1 << 7,
	rivergod = 1 << 8,
	practice = 1 << 9
};

/// <summary>
/// none is 0, the empty set. Bit positions differ from hatType (magnet is bit 1 here, bit 3 there),
/// so converting between them needs a mapping, not a cast.
/// </summary>
[Flags]
public enum achievementType {
	none = 0,
	hat_big = 1 << 0,
	hat_magnet = 1 << 1,
	hat_med = 1 << 2,
	hat_clock = 1 << 3,
	hat_time = 1 << 4,
	hat_small = 1 << 5,
	hat_heli = 1 << 6,
	hat_turret = 1 << 7,
	hat_rivergod = 1 << 8,
	five_combos = 1 << 9,
	more_than_20_combos = 1 << 10,
	no_bites = 1 << 11,
	more_than_200_kills = 1 << 12,
	less_than_40_kills = 1 << 13,
	frenzy_25_hits = 1 << 14,
	total_kills_tier1 = 1 << 15,
	total_kills_tier2 = 1 << 16,
	total_kills_tier3 = 1 << 17,
	kill_streak1 = 1 << 18,
	kill_streak2 = 1 << 19,
	kill_streak3 = 1 << 20,
	kill_streak4 = 1 << 21,
	kill_streak5 = 1 << 22,
	no_misses = 1 << 23,
	score_tier1 = 1 << 24,
	score_tier2 = 1 << 25,
	score_tier3 = 1 << 26,
	score_tier4 = 1 << 27,
	score_tier5 = 1 << 28
};

/// <summary>
/// Not flags: members count up from none = 0, so a value holds one choice and inserting a member
/// renumbers every later one.
/// </summary>
public enum achievementType2 {
	none,
	hat_magnet_unlocked, hat_clock_unlocked, hat_time_unlocked, hat_med_unlocked,
	hat_small_unlocked, hat_heli_unlocked, hat_turret_unlocked, hat_rivergod_unlocked,
	finger_tutorial, practice_mode_alert, practice_greeting, practice_mode, practice_done,
	newVersion, change_name
};

public enum setupState {
	none, playAnimation, animationPreroll, waitForNoInput, waitForInput, bounceButton,
	changeDifficulty, showScore, showAchievements, showCredits, showSettings, showMessages,
	showInterstitial, neutral, waitForPeek, zoomToStool, mooseJump, zoomToChar, gameUI2,
	mooseSwimmingPracticeStart, mooseSwimming, loser, mooseSwimming_worried, mooseSacrifice,
	mooseSwimming_happy, mooseSwimming_panic, mooseSwimming_dying, dumping, mooseDead,
	mooseDeadEaten, mooseExitWater
};

public enum fishType { fish, eyeball };

public enum fishAttack { pickStartPos, gotoStartPos, biteMoose, biteHold, ripChunk, getOutOfMouth, swimAway, scared };

public enum fishThrow { grab };

public enum particleType { none, blood, bubbles };

public enum deviceType { desktop, ios, android };

public enum audioType { sfx, music };

public enum scoreState { none, initScore, zoomToScore, loadStats, displayScore, exit };

public enum purchaseState { start, waitForHello, noHello, waitForResponse, showMessage, complete };

public enum msgState { inactive, waitForNoInput, waitForInput, exit };

public enum messageState { inactive, none, init, waitForNoInput, waitForInput, close };

public enum achievementState { none, waitForNoInput, init, waitForInput, slideBar, tossBar, close };

/// <summary>
/// Plain int constants rather than enum members, so they compare directly with int values.
/// </summary>
public static class scoreStateType {
	public const int clickToTree_home = 3;
}

public static class scoreNewSubState {
	public const int animUpward = 32;
	public const int animLeft = 33;
}
