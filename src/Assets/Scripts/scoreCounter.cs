/*
 * Tracks the current run's counters as static state and mirrors them into the saved per-hat
 * statistics. The counters are distance, bonks, combos, misses and streaks. Each add method
 * updates the run counters, then reads the hatScore for the current difficulty, changes that copy
 * and writes it back, since hatScore is a struct. The add methods then notify achievements; of the
 * stat methods, only newPlay saves. calcScore turns the run counters into a score capped at
 * MAXSCORE.
 */
using UnityEngine;

public class scoreCounter {
	public static int MAXSCORE = 999999999;
	public static float distance=0;
	public static int bonks;
	public static int fishCount;
	public static int combos;
	public static int comboFishCounter;
	public static int misses;
	public static int streak;
	public static int bestStreak;
	
	public static bool frenzy;
	
	public static float lastTime;

	public static void reset() {
		distance = 0;
		bonks = 0;
		combos = 0;
		comboFishCounter = 0;
		// fishCount starts at 1, so the density divisor is never zero.
		fishCount = 1;
		misses = 0;
		streak = 0;
		bestStreak = 0;
		frenzy = false;
	}

	public static void addFrenzy() {
		frenzy = true;
	}
	
	public static void addBonk() {
		bonks ++;
		streak ++;
		// During a frenzy the streak drops back to zero after each bonk and bestStreak is not
		// raised, so frenzy hits build no streak.
		if ( !frenzy ) {
			bestStreak = Mathf.Max( bestStreak, streak );
		} else {
			streak = 0;
		}
		
		hatScore newStats = saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ];
		newStats.totalKills++;
		// Accuracy as a percentage rounded to two places, so 3 kills and 1 miss give 75. After the
		// increment the divisor is at least 1.
		newStats.accuracy = (float) System.Math.Round( 100f * ( (float) newStats.totalKills / ( (float) newStats.totalKills + (float) newStats.totalMisses ) ), 2  );
		newStats.mostKills = Mathf.Max( newStats.mostKills, bonks );
		newStats.bestStreak = Mathf.Max( bestStreak, newStats.bestStreak );
		saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ] = newStats;

		achievements.registerHit();
	}
	
	public static void newPlay() {
		JManalytics.levelInit();
		
		hatScore newStats = saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ];
		newStats.plays++;
		saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ] = newStats;
		saveData.save();
	}
	
	public static void addCombo() {
		combos ++;
		comboFishCounter += 2;
		
		hatScore newStats = saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ];
		newStats.mostCombos = Mathf.Max( newStats.mostCombos, combos );
		saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ] = newStats;
		
		achievements.registerCombo();
	}
	
	public static void addMiss() {
		// Misses while the moose is dead or eaten are not counted.
		if ( _setup.state != setupState.mooseDead && _setup.state != setupState.mooseDeadEaten ) {
			misses ++;		
			streak = 0;

			hatScore newStats = saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ];
			newStats.totalMisses++;
			newStats.accuracy = (float) System.Math.Round( 100f * ( (float) newStats.totalKills / ( (float) newStats.totalKills + (float) newStats.totalMisses ) ), 2  );
			saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ] = newStats;

			achievements.registerMiss();
		}
	}
	
	public static void addWin() {
		hatScore newStats = saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ];
		newStats.wins ++;
		saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ] = newStats;
		
		achievements.registerFinish();
	}
	
	public static void addLoss() {
		hatScore newStats = saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ];
		newStats.losses ++;
		newStats.mostKills = Mathf.Max( newStats.mostKills, bonks );
		newStats.mostCombos = Mathf.Max( newStats.mostCombos, combos );
		saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ] = newStats;
		
		achievements.registerLoss();
	}

	public static void addTime() {
		// Adds a fixed 2.5 s once at least 2.5 s of real time has passed since the last step. A
		// longer gap still adds only 2.5, since lastTime jumps to now.
		if ( Time.realtimeSinceStartup - lastTime >= 2.5 ) {
			lastTime = Time.realtimeSinceStartup;
			hatScore newStats = saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ];
			newStats.time += 2.5f;
			saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ] = newStats;
		}
	}
	
	public static string formattedDistance( float dist ) {
		// Rounds dist*100, caps it at 1000 and uses it to index precomputed strings; 3.456 gives
		// index 346.
		return _setup.distances[ Mathf.Min( 1000, Mathf.RoundToInt( dist * 100f ) ) ];
	}
	
	public static int calcScore() {
		return calcScore( distance, bonks, misses, combos, bestStreak, (float) fishCount );
	}

	/// <summary>
	/// Score = round(dist/10*1000*(bs²+b+c²)) * (b/fCount), times 1.5 when dist is exactly 10,
	/// times 2 with no misses, times the hat multiplier, then capped. Example: dist 5, b 4, c 1, bs
	/// 3, fCount 8, m 0 gives 500*14=7000, then 3500, then 7000 before the hat multiplier.
	/// </summary>
	public static int calcScore( float dist, int b, int m, int c, int bs, float fCount ) {
		fCount = Mathf.Max( 1, fCount );
				
		float density = b / fCount;
		
		float r = Mathf.RoundToInt( dist / 10f * 1000f * ( Mathf.Pow( bs, 2) + b + Mathf.Pow( c, 2 ) ) );
		r *= density;
		 
		 if ( dist == 10 ) 
			r *= 1.5f;
		 
		if ( m == 0 ) 
			r *= 2f;
		 
		r *= moose.currentHat.difficultyMult;
		 
		// The cap is applied in float before the cast, so a huge r is clamped before it becomes an
		// int.
		return (int) Mathf.Min( MAXSCORE, r );
	}
	
	public static void setNewBestScore() {
		hatScore newStats = saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ];
		newStats.bestScore = Mathf.Max( newStats.bestScore, calcScore() );
		saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ] = newStats;
	}
	
	public static void setNewBestDistance() {
		hatScore newStats = saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ];
		newStats.bestDistance = Mathf.Max( newStats.bestDistance, distance );
		saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ] = newStats;
	}
	
	public static float bestDistance() {
		return saveData.data.hatScores[ saveData.getArrInx( difficulty.getDifficultyInx() ) ].bestDistance;
	}

	public static void setBestScoreStats() {
		setNewBestScore();
		setNewBestDistance();
	}
}
