// Stands in for the analytics service (JManalytics, the game's calls; Analytics, its setup in _setup.FixedUpdate):
// it records the events it is given in Analytics.events and sends nothing.
using System.Collections.Generic;

public class Analytics {
	public static bool doUpdate = false;
	public static List<string> events = new List<string>();

	public static void runSetup(){
		doUpdate = false;
	}
}

public class JManalytics {
	static void record(string e){
		Analytics.events.Add(e);
	}
	public static void unlockAchievement(achievementType t){ record("unlockAchievement " + t); }
	public static void setAnalytics(int v){ record("setAnalytics " + v); }
	public static void setMusic(int v){ record("setMusic " + v); }
	public static void setSound(int v){ record("setSound " + v); }
	public static void readTutorial(){ record("readTutorial"); }
	public static void levelInit(){ record("levelInit"); }
	public static void disableAds(){ record("disableAds"); }
	public static void buyHat(int hatInx){ record("buyHat " + hatInx); }
	public static void IAPError(string sku, string err){ record("IAPError " + sku + " " + err); }
	public static void showScore(bool win){ record("showScore " + win); }
	public static void nameChange(){ record("nameChange"); }
	public static void processQueue(){
	}
}
