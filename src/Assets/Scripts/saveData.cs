/*
 * Holds the persistent player profile and stores it in PlayerPrefs. The static data instance is
 * the one shared profile, and most setters change a field and call save at once. save serializes
 * data with BinaryFormatter, Base64-encodes it and stores it alongside an MD5 hex digest of that
 * text plus a salt. load recomputes the digest and deserializes only on a match, through a binder
 * limited to the profile's types. Per-hat statistics live in hatScores as hatScore structs, at the
 * hat*Inx positions that getArrInx maps from a difficulty slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System;

[System.Serializable]
public struct hatScore {
	public int plays;

	public int wins;
	public int losses;
	public int bestScore;
	public float bestDistance;

	public int mostKills;
	public int mostCombos;
	public int bestStreak;
	public int totalKills;
	public int totalMisses;
	public float accuracy;

	public float time;
	
	/// <summary>
	/// Maps a display row from 0 to 9 to text. Row 9 converts seconds to minutes rounded to two
	/// places, so 150 s gives 2.5. plays and accuracy have no row, and any other index returns
	/// "error".
	/// </summary>
	public string getStat( int i ) {
		if ( i == 0 ) return wins.ToString();
		else if ( i == 1 ) return losses.ToString();
		else if ( i == 2 ) return bestScore.ToString();
		else if ( i == 3 ) return bestDistance.ToString() + " m";
		else if ( i == 4 ) return mostKills.ToString();
		else if ( i == 5 ) return mostCombos.ToString();
		else if ( i == 6 ) return totalKills.ToString();
		else if ( i == 7 ) return totalMisses.ToString();
		else if ( i == 8 ) return bestStreak.ToString();
		else if ( i == 9 ) return ( (float) System.Math.Round( time / 60f, 2 ) ).ToString();
		
		return "error";
	}	
}

[System.Serializable]
public class saveData {
	/// <summary>
	/// Created in setup; every static helper dereferences it, so setup must run first.
	/// </summary>
	public static saveData data;
		
	public bool enable_analytics = true;
	public bool enable_music = true;
	public bool enable_sound = true;
	public bool unreadMessages = true;
	public bool adsDisabled = true;
	public bool adsDisabledUnlocked = false;
	public hatType hatsUnlocked = hatType.big;
	public List<hatScore> hatScores = new List<hatScore>();
	public int loads = 0;
	public int plays = 0;
	public float totalGameLiveTime = 0f; // secs
	
	public string clientID = string.Empty;
	public string saveName = "Anonymoose";
	public string userHash = "-1";
	public string userID = "-1";
	
	public achievementType achievementsUnlocked = achievementType.none;
	public bool initAnalytics = false;
	
	
	/// <summary>
	/// Salt appended before hashing. Changing it makes load see a mismatch on existing saves and
	/// delete them.
	/// </summary>
	static string pk = "<SAVE_DATA_SALT>";
	/// <summary>
	/// Hashing objects and scratch buffers shared by save and load.
	/// </summary>
	static MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
	static UTF8Encoding ue = new UTF8Encoding();
	static StringBuilder sb = new StringBuilder();
	static byte[] bytes;
	static byte[] hashBytes;
	

	
	/// <summary>
	/// Positions within hatScores; setup creates ten entries, covering 0 through 9.
	/// </summary>
	public static int hatBigInx = 0;
	public static int hatMedInx = 1;
	public static int hatSmallInx = 2;
	public static int hatMagnetInx = 3;
	public static int hatClockInx = 4;
	public static int hatHeliInx = 5;
	public static int hatTimeInx = 6;
	public static int hatTurretInx = 7;
	public static int hatRivergodInx = 8;
	public static int hatPracticeInx = 9;

	/// <summary>
	/// Resolves only the listed types, matched by FullName with the assembly name ignored. Any
	/// other type throws SerializationException, which load catches.
	/// </summary>
	sealed class saveDataBinder : SerializationBinder {
		static readonly Type[] allowed = { typeof(saveData), typeof(hatScore), typeof(hatScore[]), typeof(List<hatScore>), typeof(hatType), typeof(achievementType) };

		public override Type BindToType( string assemblyName, string typeName ) {
			for ( int i = 0; i < allowed.Length; ++i )
				if ( allowed[i].FullName == typeName )
					return allowed[i];

			throw new SerializationException( "Unexpected type in save data: " + typeName );
		}
	}
	
	public static void update() {
		data.totalGameLiveTime += _setup.deltaTime;
	}
	
	public static void initJMAnalytics() {
		data.initAnalytics = true;
		save ();
	}
	
	public static bool adsAreDisabled() {
		if ( data.adsDisabledUnlocked && data.adsDisabled )
			return true;
		
		return false;
	}

	public static void disableAds() {
		data.adsDisabled = true;
		data.adsDisabledUnlocked = true;
		save();
	}
	
	public static void setAds( bool val ) {
		data.adsDisabled = val;
		save();
	}
	
	public static int newLoad() {
		data.loads ++;
		save();
		return data.loads;
	}

	public static int newPlay() {
		data.plays ++;
		save();
		return data.plays;
	}
		
	public static bool unlockAchievement( achievementType t ) {
		// Bit-flag test: a zero AND means not yet unlocked. Only the first unlock of a flag
		// reports it, saves, shows a popup and returns true.
		if ( ( data.achievementsUnlocked & t ) <= 0 ) {
			JManalytics.unlockAchievement( t );
			
			data.achievementsUnlocked = data.achievementsUnlocked | t;
			save();

			achievements.achievementPopup( t );

			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Returns how many hats were newly unlocked. When this unlock leaves every hat except rivergod
	/// unlocked, it also unlocks rivergod and adds one. The nested call stops because its own inner
	/// call finds the rivergod bit already set and returns 0.
	/// </summary>
	public static int unlockHat( hatType t, ref hatType unlockedHats ) {
		int hatsUnlocked = 0;
		if ( ( data.hatsUnlocked & t ) <= 0 ) {
			data.hatsUnlocked = data.hatsUnlocked | t;
			unlockedHats = unlockedHats | t;
			
			save();
			
			hatsUnlocked ++;
		}
		
		if ( hatsUnlocked > 0 ) {
			bool anyLocked = false;
			for ( int i = 0; i < hats.hatList.Count; i ++ ) {
				if ( hats.hatList[i].type != hatType.rivergod && ( ( data.hatsUnlocked & hats.hatList[i].type ) <= 0 ) ) {
					anyLocked = true;
					break;
				}
			}

			if ( !anyLocked ) {
				unlockHat( hatType.rivergod, ref unlockedHats );
				hatsUnlocked ++;
			}
		}
		

		return hatsUnlocked;
	}

	/// <summary>
	/// Leaderboard id from the enum name: hatType.big gives "Scores_big".
	/// </summary>
	public static string scoreboard( hatType t ) {
		return "Scores_" + t.ToString();
	}

	/// <summary>
	/// Returns -1 for any type not listed; a List indexer given -1 throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public static int getArrInx( int difficultyInx ) {
		if ( hats.hatList[difficultyInx].type == hatType.big ) return hatBigInx;
		else if ( hats.hatList[difficultyInx].type == hatType.med ) return hatMedInx;
		else if ( hats.hatList[difficultyInx].type == hatType.small ) return hatSmallInx;
		else if ( hats.hatList[difficultyInx].type == hatType.magnet ) return hatMagnetInx;
		else if ( hats.hatList[difficultyInx].type == hatType.clock ) return hatClockInx;
		else if ( hats.hatList[difficultyInx].type == hatType.heli ) return hatHeliInx;
		else if ( hats.hatList[difficultyInx].type == hatType.time ) return hatTimeInx;
		else if ( hats.hatList[difficultyInx].type == hatType.turret ) return hatTurretInx;
		else if ( hats.hatList[difficultyInx].type == hatType.rivergod ) return hatRivergodInx;
		else if ( hats.hatList[difficultyInx].type == hatType.practice ) return hatPracticeInx;
		
		return -1;
	}
	
	public static string getStatValue( int difficultyInx, int statInx ) {
		int inx = getArrInx( difficultyInx );
		return data.hatScores[ inx ].getStat( statInx );
	}

	public static int getBestScoreValue( int difficultyInx ) {
		int inx = getArrInx( difficultyInx );
		return data.hatScores[ inx ].bestScore;
	}

	public static float getBestDistanceValue( int difficultyInx ) {
		int inx = getArrInx( difficultyInx );
		return data.hatScores[ inx ].bestDistance;
	}
	
	public static void setAnalytics( bool on ) {
		data.enable_analytics = true;

		// Sends -1 when turning a setting on and 1 when turning it off; setMusic and setSound use
		// the same convention.
		if ( on )
			JManalytics.setAnalytics( -1 );
		else
			JManalytics.setAnalytics( 1 );

		data.enable_analytics = on;
		saveData.save();
	}
	
	public static void setMusic( bool on ) {
		if ( on )
			JManalytics.setMusic( -1 );
		else
			JManalytics.setMusic( 1 );

		data.enable_music = on;
		saveData.save();
		
		if ( on )
			playAudio.enableMusic();
		else
			playAudio.disableMusic();
	}
	
	public static void setSound( bool on ) {
		if ( on )
			JManalytics.setSound( -1 );
		else
			JManalytics.setSound( 1 );

		data.enable_sound = on;
		saveData.save();
		
		if ( on )
			playAudio.enableSound();
		else
			playAudio.disableSound();
	}
	
	public static void messagesRead() {
		if ( data.unreadMessages )
			JManalytics.readTutorial();
		
		data.unreadMessages = false;
		save();
		
	}
	
	public static void setup() {
		
		// Must match the number of hat*Inx constants.
		int hatCount = 10;
		
		data = new saveData();
		
		for ( int i = 0; i < hatCount; ++i )
			data.hatScores.Add( new hatScore() );
		
		// load replaces data only when a valid save exists. DeleteAll then clears every
		// PlayerPrefs key, and save rewrites just key and data. The padding afterwards covers a
		// loaded list shorter than ten.
		load();
		PlayerPrefs.DeleteAll();
		save();
		
		while ( data.hatScores.Count < hatCount )
			data.hatScores.Add( new hatScore() );
		
		if ( !data.enable_sound ) {
			playAudio.disableSound();
		}
		
		if ( !data.enable_music ) {
			playAudio.disableMusic();
		}
	}
	
	public static void save() {
		JMProfiler.Begin("save");

		var ms = new MemoryStream();
		var bf = new BinaryFormatter();
		// Serializes the whole shared profile, so every setter's change is saved along with all
		// other fields.
		bf.Serialize( ms, data );
		string s = Convert.ToBase64String( ms.GetBuffer() );
				
		bytes = ue.GetBytes( s + pk );
		hashBytes = md5.ComputeHash( bytes );
		sb.Length = 0;
		// Hex digest: each byte becomes two lowercase hex digits, giving 32 characters for MD5's
		// 16 bytes.
		for ( int i = 0; i < hashBytes.Length; ++i )
			sb.Append( Convert.ToString( hashBytes[i], 16 ).PadLeft( 2, '0' ) );
		
		PlayerPrefs.SetString( "key", sb.ToString() );
		PlayerPrefs.SetString( "data", s );
		
		JMProfiler.End();
	}
	
	public static void load() {
		// With no stored save, data keeps whatever it already holds, such as the defaults from
		// setup.
		if ( !PlayerPrefs.HasKey("key") || !PlayerPrefs.HasKey("data") ) {
			return;
		}
		string dataKey = PlayerPrefs.GetString( "key" );
		string dataData = PlayerPrefs.GetString( "data" );
		
		bytes = ue.GetBytes( dataData + pk );
		hashBytes = md5.ComputeHash( bytes );
		sb.Length = 0;
		for ( int i = 0; i < hashBytes.Length; ++i )
			sb.Append( Convert.ToString( hashBytes[i], 16 ).PadLeft( 2, '0' ) );
		
		// On a digest match the data is decoded, and if deserializing fails data keeps its prior
		// value. On a mismatch both keys are deleted.
		if ( dataKey == sb.ToString()) {
			var ms = new MemoryStream( Convert.FromBase64String( dataData ) );
			var bf = new BinaryFormatter();
			bf.Binder = new saveDataBinder();
			try {
				data = (saveData) bf.Deserialize( ms );
			} catch ( SerializationException ) {
				Debug.Log("Save data corrupted!");
			}
		} else {
			Debug.Log("Save data corrupted!");
			
			PlayerPrefs.DeleteKey("key");
			PlayerPrefs.DeleteKey("data");
		}
	}
}
