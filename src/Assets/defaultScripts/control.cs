/*
 * Turns touches and the left mouse button into per-finger touch records each frame, plus static
 * helpers that read the first touch or fall back to the mouse. Update feeds each finger that is
 * down and notes its ID in downFingers; getTouch finds or recycles a record for it, and afterwards
 * any record whose finger was not fed is reset and freed with fingerID -1. The mouse is fed as
 * finger 0 only when there are no touches. Static members reach the records through thisScript, so
 * they work only after Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class control : MonoBehaviour {
	public static control thisScript;
	
	public Material lineMat;
	public List<touch> activeTouches = new List<touch>();
	
	public static bool canSwipe;
	public static bool showVectorLines = true;
	public static float touchDist = 0.1f;
	public static float mineTouchDist = 0.075f;
	public static float deltaTime;
	public static int[] comboCheck = new int[250];
	public static int comboInx;
	
	static int buttonFinger = -1;
	static float lastTime;
	static List<int> downFingers = new List<int>();

	//------------------------------------------------------------------
	void Awake() {
		thisScript = this;
	}
	//------------------------------------------------------------------
	public static bool isTouching() {
		return Input.touchCount > 0 || Input.GetMouseButton(0);
	}
	//------------------------------------------------------------------
	public static Vector2 touchPosition() {
		if (Input.touchCount > 0)
			return Input.GetTouch(0).position;
		return Input.mousePosition;
	}
	//------------------------------------------------------------------
	public static TouchPhase touchPhase() {
		if (Input.touchCount > 0)
			return Input.GetTouch(0).phase;
		if (Input.GetMouseButtonDown(0))
			return TouchPhase.Began;
		// Without a touch, any frame where the button is neither just pressed nor held reports
		// Ended, not only the release frame.
		return Input.GetMouseButton(0) ? TouchPhase.Moved : TouchPhase.Ended;
	}
	//------------------------------------------------------------------
	public static bool escaped() {
		return Input.GetKeyDown(KeyCode.Escape);
	}
	//------------------------------------------------------------------
	public static void touchedButton() {
		// With no touches this picks 0, the ID Update feeds for the mouse; feed keeps that
		// finger's record inactive until it lifts and Update clears buttonFinger.
		buttonFinger = Input.touchCount > 0 ? Input.GetTouch(0).fingerId : 0;
		for (int i = 0; i < thisScript.activeTouches.Count; i++) {
			if (thisScript.activeTouches[i].fingerID == buttonFinger)
				thisScript.activeTouches[i].active = false;
		}
	}
	//------------------------------------------------------------------
	public static void resetAllTouches() {
		for (int i = 0; i < thisScript.activeTouches.Count; i++) {
			thisScript.activeTouches[i].Reset();
			thisScript.activeTouches[i].active = false;
		}
	}
	//------------------------------------------------------------------
	touch getTouch(int fingerID) {
		// Free records have a negative fingerID; e.g. with records for fingers 3 and -1, a request
		// for finger 5 gets the second. A record is added only when none is free, so the list only
		// grows here.
		touch free = null;
		for (int i = 0; i < activeTouches.Count; i++) {
			if (activeTouches[i].fingerID == fingerID)
				return activeTouches[i];
			if (free == null && activeTouches[i].fingerID < 0)
				free = activeTouches[i];
		}
		if (free == null) {
			free = new touch();
			activeTouches.Add(free);
		}
		free.fingerID = fingerID;
		return free;
	}
	//------------------------------------------------------------------
	void feed(int fingerID, Vector2 pos) {
		downFingers.Add(fingerID);
		
		touch t = getTouch(fingerID);
		t.active = canSwipe && fingerID != buttonFinger;
		t.AddPosition(pos);
		t.Age();
		t.Draw();
	}
	//------------------------------------------------------------------
	void Update() {
		// Real time is used, so deltaTime ignores Time.timeScale.
		deltaTime = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
		
		// Cleared first because the pass below treats every ID not fed this frame as lifted.
		downFingers.Clear();
		for (int i = 0; i < Input.touchCount; i++) {
			Touch tc = Input.GetTouch(i);
			feed(tc.fingerId, tc.position);
		}
		if (Input.touchCount == 0 && Input.GetMouseButton(0))
			feed(0, Input.mousePosition);
		
		if (!downFingers.Contains(buttonFinger))
			buttonFinger = -1;
		
		for (int i = 0; i < activeTouches.Count; i++) {
			touch t = activeTouches[i];
			if (t.fingerID >= 0 && !downFingers.Contains(t.fingerID)) {
				t.Reset();
				t.active = false;
				t.fingerID = -1;
			}
		}
	}
}
