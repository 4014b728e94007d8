/*
 * Drives in-app purchases of hats and ad removal through the SmartIAP plugin as one static state
 * machine. setup registers the hat SKUs plus disable_all_ads with the store. updateDisableAds and
 * updateHatBuy are polled step by step: they ping Alive.php through HighScore.www_worker and
 * request the purchase only after a good reply. The result handlers (purchaseComplete,
 * purchaseFailed, purchaseCancelled and the restore handlers) write the shared state field, which
 * the update loops read to show popups and finish. Granting goes through makePurchase, which adds
 * sound and analytics and then applies the unlock via purchaseRestore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class iaps{
	/// <summary>
	/// Shared by both update loops and every result handler; init puts it back to start so a new
	/// flow can begin.
	/// </summary>
	public static purchaseState state = purchaseState.start;
	/// <summary>
	/// Becomes true once billingSupported runs.
	/// </summary>
	public static bool canPurchase = false;
	/// <summary>
	/// Lowercase SKUs of hats whose sku is longer than one character; used to tell hat products
	/// apart from disable_all_ads.
	/// </summary>
	public static List<string> hatSkus = new List<string>();
	/// <summary>
	/// lastSku and lastReceipt are set by purchaseComplete and checked by onReceiptPosted before it
	/// does anything.
	/// </summary>
	public static string lastSku = string.Empty;
	public static SmartIAPReceipt lastReceipt;
	/// <summary>
	/// Time.time at which the current flow sent its Alive.php ping.
	/// </summary>
	public static float time = 0f;
	/// <summary>
	/// Holds the Alive.php request; waitForHello polls its done and text fields.
	/// </summary>
	public static wwwData wwwdata;
	
	public static void setup(){
		SmartIAPListener sl = GameObject.Find("SmartIAPListener").GetComponent<SmartIAPListener>();
		sl.setup();
		
		// Hats with an sku of length 0 or 1 are skipped, so they are never registered as products.
		List<string> skus = new List<string>();
		for(int i = 0; i < hats.hatList.Count; i++){
			if(hats.hatList[i].sku.Length > 1){
				skus.Add(hats.hatList[i].sku.ToLower());
				hatSkus.Add(hats.hatList[i].sku.ToLower());
			}
		}
		skus.Add("disable_all_ads");
		// On iOS each product ID is passed through fixSku, e.g. "disable_all_ads" becomes
		// "Disable_all_ads"; hatSkus keeps the lowercase forms.
		if(_setup.device == deviceType.ios) for(int i = 0; i < skus.Count; i++) skus[i] = fixSku(skus[i]);
		
		SmartIAP.Instance().Initialize(SmartIAPStoreSelection.Apple, "YOUR_STORE_PUBLIC_KEY", string.Empty, false, true, null, skus.ToArray(), null, null, false, true, "http://www.gamestudio.example/php/verify-receipt.php");
	}
	
	/// <summary>
	/// Returns the hats.hatList index whose sku matches case-insensitively, or -1 if none does;
	/// every caller here checks hatSkus first, so a match exists.
	/// </summary>
	public static int getDifficultyInx(string sku){
		for(int i = 0; i < hats.hatList.Count; i++){
			if(hats.hatList[i].sku.ToLower() == sku.ToLower()){
				return i;
			}
		}
		Debug.Log("NO MATCHING SKU");
		return -1;
	}
	
	/// <summary>
	/// On iOS, uppercases the first character and lowercases the rest ("red_hat" → "Red_hat");
	/// elsewhere, it only lowercases. An empty string throws at sku[0].
	/// </summary>
	public static string fixSku(string sku){
		if(_setup.device == deviceType.ios) return (sku[0]+"").ToUpper() + sku.ToLower().Substring(1);
		else return sku.ToLower();
	}
	
	public static void itemDataReady(){
	}
	
	public static void purchaseItem(string sku){
		sku = fixSku(sku);
		SmartIAP.Instance().Purchase(sku);
		_debug.Log("Purchasing Item: "+sku);
	}
	/// <summary>
	/// Grants an owned product without sound or analytics. sku must already be lowercase, because
	/// hatSkus holds lowercase values and the ad comparison is exact.
	/// </summary>
	public static void purchaseRestore(string sku){
		if(sku == "disable_all_ads"){
			saveData.disableAds();
			state = purchaseState.complete;
		}
		else if(hatSkus.Contains(sku)){
			int dInx = getDifficultyInx(sku);
			// temp only fills the ref parameter of unlockHat; this method ignores whatever is
			// written to it.
			hatType temp = hatType.big;
			saveData.unlockHat(hats.hatList[dInx].type, ref temp);
			// The difficulty display is refreshed only while its bar is shown.
			if(difficulty.difficultyBar.enabled) difficulty.setDifficulty();
			state = purchaseState.complete;
		}
		else{
			Debug.Log("NO MATCHING SKU");
		}
	}
	
	/// <summary>
	/// Fresh-purchase path: it plays the buy sound and sends analytics, then reuses purchaseRestore
	/// to grant. For hats it also always calls setDifficulty.
	/// </summary>
	public static void makePurchase(string sku){
		if(sku == "disable_all_ads"){
			playAudio.playGUI(playAudio.thisScript.hat_buy);
			JManalytics.disableAds();
			purchaseRestore(sku);
			state = purchaseState.complete;
		}
		else if(hatSkus.Contains(sku)){
			int dInx = getDifficultyInx(sku);
			playAudio.playGUI(playAudio.thisScript.hat_buy);
			JManalytics.buyHat(dInx);
			purchaseRestore(sku);
			difficulty.setDifficulty();
			state = purchaseState.complete;
		}
		else{
			Debug.Log("NO MATCHING SKU");
		}
	}
	
	public static void onReceiptPosted(string response){
		// Does nothing until purchaseComplete has recorded a receipt and an sku.
		if(lastReceipt == null || lastSku == string.Empty) return;
		
		string dev_pay = "";
		
		if(response.Contains("validresult")){
			// Throws if orderId has fewer than five characters or its last five are not digits.
			int timeStamp = Convert.ToInt32( lastReceipt.orderId.Substring(lastReceipt.orderId.Length-5, 5) );
			string decPay = ((int)(timeStamp/ 3.274f)).ToString();
			if(response.Contains(dev_pay) || response.Contains("JMIAP")){
				makePurchase(lastSku);
				return;
			}
		}
		
		// Any response that doesn't end in makePurchase is reported to analytics and shown in red,
		// and the flow moves to showMessage.
		JManalytics.IAPError(lastSku, "Failed validation");
		string errStr = "Failed to validate purchase:\n\n"+dev_pay+": "+response;
		popups.init(errStr, colors.red);
		Debug.Log(errStr);
		state = purchaseState.showMessage;
	}
	public static void onFailedToPostReceipt(string response){
		JManalytics.IAPError(lastSku, "Failed to connect");
		popups.init("Cannot connect to purchase validation server.\nPlease try again.", colors.red);
		Debug.Log(response);
		state = purchaseState.showMessage;
	}
	
	/// <summary>
	/// Stores the lowercased sku and the receipt, then grants at once through makePurchase.
	/// </summary>
	public static void purchaseComplete(SmartIAPReceipt receipt){
		lastSku = receipt.sku.ToLower();
		lastReceipt = receipt;
		makePurchase(lastSku);
	}
	/// <summary>
	/// For hat SKUs, it brings the buy button back. Every failure shows a popup and moves to
	/// showMessage, so the update loop waits on the popup before completing.
	/// </summary>
	public static void purchaseFailed(string _sku, string err){
		string sku = _sku.ToLower();
		if(sku == "disable_all_ads"){
		}
		else if(hatSkus.Contains(sku)){
			difficulty.difficultyBuy.set(true);
		}
		else{
			Debug.Log("NO MATCHING SKU");
		}
		popups.init("Purchase failed:\n\n"+err, colors.red);
		Debug.Log(err);
		state = purchaseState.showMessage;
	}
	/// <summary>
	/// Goes straight to complete with no popup; for hats, the buy button comes back.
	/// </summary>
	public static void purchaseCancelled(string _sku){
		string sku = _sku.ToLower();
		if(hatSkus.Contains(sku)){
			difficulty.difficultyBuy.set(true);
		}
		state = purchaseState.complete;
	}
	
	public static void restorePurchases(){
		SmartIAP.Instance().RestoreCompletedTransactions();
	}
	public static void billingSupported(){
		canPurchase = true;
	}
	public static void restoreFailed(string err){
		popups.init("Purchase restoration failed:\n\n"+err, colors.red);
		Debug.Log(err);
		state = purchaseState.showMessage;
	}
	public static void restoreSucceed(){
		popups.init("Purchases restored!", colors.lightGreen);
		state = purchaseState.showMessage;
	}
	
	/// <summary>
	/// Resets only the state, so the next update call starts a fresh flow.
	/// </summary>
	public static void init(string sku){
		state = purchaseState.start;
	}
	/// <summary>
	/// Advances the ad-removal flow one step per call and returns true only on reaching complete,
	/// after settings.setAds. From start, it hides the check and buy button, shows the wait
	/// indicator and pings Alive.php. Only an exact "Alive!" reply starts the purchase; any other
	/// reply leads to noHello, which posts an error popup. waitForResponse only animates the
	/// spinner until a result handler changes state.
	/// </summary>
	public static bool updateDisableAds(){
		if(state == purchaseState.start){
			settings.settings_ads.check.set(false);
			settings.settings_ads_buyButton.set(false);
			settings.settings_ads_buyWait.set(true);
			wwwdata = new wwwData();
			HighScore.thisScript.StartCoroutine( HighScore.www_worker("Alive.php", wwwdata) );
			state = purchaseState.waitForHello;
			time = Time.time;
		}
		else if(state == purchaseState.waitForHello){
			if(wwwdata.done){
				if(wwwdata.text == "Alive!"){
					state = purchaseState.waitForResponse;
					purchaseItem("disable_all_ads");
				}
				else{
					state = purchaseState.noHello;
				}
			}
		}
		else if(state == purchaseState.noHello){
			popups.init("In-App purchases unavailable:\n\n"+"Cannot connect to validation server.\nPlease try again soon.", colors.red);
			state = purchaseState.showMessage;
		}
		else if(state == purchaseState.waitForResponse){
			// The spinner frame is spinningWheelInx truncated to an int, so it must stay below the
			// length of spinningWheel.
			settings.settings_ads_buyWait.guiTexture.texture = _setup.thisScript.spinningWheel[(int)_setup.spinningWheelInx];
		}
		else if(state == purchaseState.showMessage){
			if(popups.update()) state = purchaseState.complete;
		}
		else if(state == purchaseState.complete){
			settings.setAds();
			return true;
		}
		return false;
	}
	/// <summary>
	/// Follows the same state sequence as updateDisableAds, for the hat at
	/// difficulty.difficultyInx. If state is left at complete from an earlier flow without init,
	/// the first call returns true at once.
	/// </summary>
	public static bool updateHatBuy(){
		if(state == purchaseState.start){
			difficulty.difficultyBuy.set(false);
			difficulty.difficultyBuyWait.set(true);
			wwwdata = new wwwData();
			HighScore.thisScript.StartCoroutine( HighScore.www_worker("Alive.php", wwwdata) );
			state = purchaseState.waitForHello;
			time = Time.time;
		}
		else if(state == purchaseState.waitForHello){
			if(wwwdata.done){
				if(wwwdata.text == "Alive!"){
					state = purchaseState.waitForResponse;
					purchaseItem(hats.hatList[difficulty.difficultyInx].sku);
				}
				else{
					state = purchaseState.noHello;
				}
			}
		}
		else if(state == purchaseState.noHello){
			popups.init("In-App purchases unavailable:\n\n"+"Cannot connect to validation server.\nPlease try again soon.", colors.red);
			state = purchaseState.showMessage;
		}
		else if(state == purchaseState.waitForResponse){
			difficulty.difficultyBuyWait.guiTexture.texture = _setup.thisScript.spinningWheel[(int)_setup.spinningWheelInx];
		}
		else if(state == purchaseState.showMessage){
			if(popups.update()) state = purchaseState.complete;
		}
		else if(state == purchaseState.complete){
			// On finishing, refreshes the difficulty display and hides the wait indicator before
			// reporting done.
			difficulty.setDifficulty();
			difficulty.difficultyBuyWait.set(false);
			return true;
		}
		return false;
	}
}
