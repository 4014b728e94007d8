// Stands in for the ad service (banners and interstitials, score.cs, scoreNew.cs and _setup.Start): there is never
// an ad to show.
public class ads {
	public static void setup(){
	}
	public static void updateBanner(){
	}
	public static void removeBanner(){
	}
	public static void loadInterstitial(){
	}
	public static bool showInterstitial(){
		return false;
	}
	public static void forceNextInterstitial(){
	}
}
