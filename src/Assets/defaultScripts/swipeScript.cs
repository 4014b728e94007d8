/*
 * Tracks one finger's swipe as up to five world-space points, newest first, each paired with an
 * intensity from 0 to 1 that is set by speed and decayed by Age. checkTouchingObj tests the newest
 * segment against an object in viewport space, and checkTouchingFish uses that test to turn a
 * struck fish into a throw. Draw trims the trail when no point arrived, assigns a combo slot to
 * upward swipes, draws the optional VectorLine and clears the flags AddPosition sets, so
 * AddPosition for a frame must come before Draw.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class touch {
	public int fingerID = -1;
	public List<Vector3> positions = new List<Vector3>();
	public List<float> ages = new List<float>();
	
	public bool addedPositionThisFrame;
	public bool active;
	
	public int comboInx;
	
	public bool swipingUpwards;
	
	VectorLine vectorLine;
	public Vector3[] linePoints = new Vector3[maxPositions];
	/// <summary>
	/// One width per segment between the five points.
	/// </summary>
	public float[] lineWidths = new float[maxPositions-1];
	
	public static int maxPositions = 5;
	/// <summary>
	/// Base trail width from the mean screen side: 1024 by 768 gives 896 * 0.035, about 31.
	/// </summary>
	public static float w = ((Screen.width + Screen.height) / 2f) * 0.035f;

	//------------------------------------------------------------------
	public touch() {
		if (control.showVectorLines) {
			vectorLine = new VectorLine("_swipeTrail",linePoints, null, w, LineType.Continuous, Joins.Weld);
			vectorLine.Draw3DAuto();
			vectorLine.material = control.thisScript.lineMat;
			vectorLine.continuousTexture = true;
			vectorLine.SetWidths(lineWidths);
			vectorLine.smoothWidth = true;
			vectorLine.maxWeldDistance = 20;
			vectorLine.layer = 9; // input
		}
	}
	//-------------------------------------------------------------------
	public static float pointLineDist(Vector3 v1, Vector3 v2, Vector3 p) {
		// d becomes the projection parameter of p on the segment, dot(line1, line2) / |line1|²,
		// reached through normalized vectors; below 0 or above 1, the nearest point is an
		// endpoint.
		Vector3 line1 = v2 - v1;
		Vector3 line2 = p - v1;
		float invAC = line1.magnitude / line2.magnitude;
		float d = Vector3.Dot(line1.normalized, line2.normalized) / invAC;
		
		if (d < 0f)
			return((v1 - p).magnitude);
		if (d > 1f)
			return((v2 - p).magnitude);
		
		Vector3 lPos = v1 + d * (v2-v1);
		return ((lPos - p).magnitude);
	}
	//------------------------------------------------------------------
	public bool checkTouchingObj(Vector3 pos, bool anyDir, float maxDist, out Vector3 dir) {
		if (positions.Count <= 1) {
			dir = Vector3.zero;
			return false;
		}
		
		// Swipe points go through the swipe camera and the object through the main camera, then
		// all are flattened to viewport x and y so they can be compared.
		Vector3 drawPos = _setup.swipeCam.WorldToViewportPoint(positions[0]);
		Vector3 prevDrawPos = _setup.swipeCam.WorldToViewportPoint(positions[1]);
		Vector3 objPos = _setup.cam.WorldToViewportPoint(pos);

		drawPos.z = 0;
		prevDrawPos.z = 0;
		objPos.z = 0;
		
		dir = drawPos - prevDrawPos;
		float swipeLength = dir.magnitude;
		Vector3 dirN = dir.normalized;
		
		// Requires a mainly upward stroke unless anyDir is set, and a segment longer than 0.035
		// viewport units.
		if (dirN.y > 0.5f || anyDir) {
			if (swipeLength > 0.035) {
				inputDebug.box2.color = Color.green;
				
				float dist = pointLineDist(drawPos, prevDrawPos, objPos);
				if (dist < maxDist) {
					inputDebug.box3.color = Color.green;
					return true;
				}
			}
		}
		return false;
	}
	//------------------------------------------------------------------
	public bool checkTouchingFish(fish f) {
		
		if (active) {
			Vector3 dir;
			
			// A hit returns true even when the fish's action does not qualify, so the touch still
			// counts as striking it.
			if (checkTouchingObj(f.trans.position, false, control.touchDist, out dir)) {
				// Qualifying states: an attack not in ripChunk, a thrown fish falling and alive
				// below y -0.125, or an eyeball when detaching is allowed and the current hat has
				// no hits yet.
				if ((f.currentAction is fishAction_attack && ((fishAction_attack)f.currentAction).state != fishAttack.ripChunk)
					|| (f.currentAction is fishAction_throw && !((fishAction_throw)f.currentAction).goingUp && !((fishAction_throw)f.currentAction).dead && f.trans.position.y < -0.125)
					|| (f.currentAction is fishAction_eyeball && fish.canDetach && moose.currentHat.hitCount <= 0)) {
					
					if (f.currentAction is fishAction_eyeball) {
						hats.rivergod.animation.Play(hats.rivergod_eyeOpenAnims[f.eyeballInx]);
						moose.currentHat.hitCount++;
						_setup.eyeJabCount++;
						_setup.subState = 50;
						
						
						moose.splat_02.pe.minEnergy = 1.5f;
						moose.splat_02.pe.maxEnergy = 3.5f;
						
						Vector3 p = hats.rivergod_eyeRoots[f.eyeballInx].position + new Vector3(0,0,0.05f);
						moose.splat_02.transform.position = p;
						moose.splat_02.pe.minSize = 0.15f;
						moose.splat_02.pe.maxSize = 0.225f;
						
						moose.splat_02.Emit (Random.Range(10,15));
						
						
						
						playAudio.thisScript.fish_bites.playClip();
						playAudio.thisScript.fish_tears.playClip();
						
						playAudio.playENV(playAudio.thisScript.rivergod_pluck_01, 0.75f, 1);
					}
					
					// Striking a fish that is already thrown records a miss on both the fish and
					// the score.
					if (f.currentAction is fishAction_throw) {
						f.addMiss();
						scoreCounter.addMiss();
					}
					
					f.disable();
					f.trans.animation.Rewind("bite_open2");
					f.trans.animation.Play("bite_open2");
					
					// The swipe direction and this touch's combo slot are passed into the new
					// throw.
					f.currentAction = fishAction_throw.getNew(f,dir,comboInx);
				}
				return true;
			}
		}
		return false;
	}
	//------------------------------------------------------------------
	public void Reset() {

		positions.Clear();
		ages.Clear();
		
		if (control.showVectorLines) {
		
			for (int i = 0; i< linePoints.Length; i++) {
				// Parking points at y -100 with zero width keeps the trail out of view.
				linePoints[i] = new Vector3(0f,-100f,0f);
				if (i < lineWidths.Length)
					lineWidths[i] = 0f;
			}
		}
	}
	//------------------------------------------------------------------
	public void AddPosition(Vector2 pos) {
		
		Vector3 p = _setup.swipeCam.ScreenToWorldPoint(new Vector3(pos.x,pos.y,1.0f));
		positions.Insert(0, p);
		
		float speed = 0;
		if (positions.Count > 1) {
			// Speed assumes 0.01 per sample and is capped at 1: a move of 0.004 units gives
			// intensity 0.4, and 0.01 or more gives 1.
			speed = Vector3.Distance(positions[0],positions[1]) / 0.01f;
			if (positions[0][1] > positions[1][1])
				swipingUpwards = true;
		}
		ages.Insert(0, Mathf.Min(1.0f,speed));
		
		// Removing at maxPositions drops the oldest entries beyond five.
		while (positions.Count > maxPositions) {
			positions.RemoveAt(maxPositions);
			ages.RemoveAt(maxPositions);
		}
		
		addedPositionThisFrame = true;
	}
	//------------------------------------------------------------------
	public void Age() {
		for (int i = 0; i < ages.Count; i++) {
			// Each call scales intensities by 1 - 10 * deltaTime, floored at 0, so a 0.016 step
			// keeps 84 percent.
			ages[i] *= Mathf.Max(0,1f-(control.deltaTime * 10f));
		}
	}
	//------------------------------------------------------------------
	public void Draw() {
		
		// Without new input, the oldest point drops each frame, so a resting finger's trail
		// shrinks away.
		if (!addedPositionThisFrame  && positions.Count > 0) {
			positions.RemoveAt(positions.Count-1);
			ages.RemoveAt(ages.Count-1);
		}
		
		// The first upward frame claims the next slot of control.comboCheck, wrapping to 0 and
		// resetting the slot to -1; a frame without upward motion releases it.
		if (!swipingUpwards) {
			comboInx = -1;
		}
		else if (comboInx < 0) {
			control.comboInx++;
			if (control.comboInx >= control.comboCheck.Length)
				control.comboInx = 0;
			control.comboCheck[control.comboInx] = -1;
			comboInx = control.comboInx;
		}
		
		if (control.showVectorLines) {
		
			for (int i = 0; i < lineWidths.Length; i++) {
				if (ages.Count > i) {
					lineWidths[i] = ages[i] * w * 0.65f;
				}
				else {
					lineWidths[i] = 0;
				}
			}
		
			for (int i = 0; i < linePoints.Length; i++) {
				// Missing points repeat the oldest one, so unused segments collapse to zero
				// length.
				if (positions.Count > i)
					linePoints[i] = positions[i];
				else if (positions.Count > 0)
					linePoints[i] = positions[positions.Count-1];
			}
			
			vectorLine.SetWidths(lineWidths);
		}
		
		swipingUpwards = false;
		addedPositionThisFrame = false;
	}
}
