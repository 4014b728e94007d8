// Stands in for the SmartIAP billing plug-in (the app store, iaps.cs and _setup.Start). It reports billing supported,
// every purchase answers unpaid and a restore finds nothing; answers come through SmartIAPListener on a later frame.
// Only a test's own call, SmartIAP.testPaySku(sku), makes the next purchase of that sku complete.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum SmartIAPStoreSelection { Apple }

public class SmartIAPReceipt {
	public string orderId;
	public string sku;
}

public class SmartIAP {
	static SmartIAP instance;
	static List<string> paidSkus = new List<string>();
	static int orders = 0;

	public static SmartIAP Instance(){
		if(instance == null) instance = new SmartIAP();
		return instance;
	}
	public static void testPaySku(string sku){
		paidSkus.Add(sku.ToLower());
	}

	public void Initialize(SmartIAPStoreSelection store, string publicKey, string text, bool a, bool b, string[] c, string[] skus, string[] d, string[] e, bool f, bool g, string verifyUrl){
		SmartIAPListener.answer(iaps.billingSupported);
	}
	public void Purchase(string sku){
		if(paidSkus.Remove(sku.ToLower())){
			SmartIAPReceipt receipt = new SmartIAPReceipt();
			receipt.orderId = "TEST." + (++orders).ToString("00000");
			receipt.sku = sku;
			SmartIAPListener.answer(() => iaps.purchaseComplete(receipt));
		}
		else SmartIAPListener.answer(() => iaps.purchaseFailed(sku, "The payment was not made."));
	}
	public void RestoreCompletedTransactions(){
		SmartIAPListener.answer(iaps.restoreSucceed);
	}
}

public class SmartIAPListener : MonoBehaviour {
	public static bool debug = false;
	static SmartIAPListener current;
	List<KeyValuePair<int, Action>> answers = new List<KeyValuePair<int, Action>>();

	public void setup(){
		current = this;
	}
	public static void answer(Action a){
		if(current != null) current.answers.Add(new KeyValuePair<int, Action>(Time.frameCount, a));
	}
	void Update(){
		List<KeyValuePair<int, Action>> due = answers.FindAll(a => a.Key < Time.frameCount);
		answers.RemoveAll(a => a.Key < Time.frameCount);
		foreach(KeyValuePair<int, Action> a in due) a.Value();
	}
}
