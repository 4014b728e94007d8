/*
 * Models one selectable hat and every hat-specific rule the game asks about: fish timing, hit
 * effects, sounds and a per-frame update that branches on hatType. Each instance is built once.
 * The constructor hides its geometry, places its difficulty image just after the previously built
 * hat's image, queues an unlock popup and appends itself to hats.hatList, so hats must be
 * constructed in menu order. Lifecycle calls (init, setHat, finish, reset, removeHat) reset the
 * state that update then drives each frame. All hats share playAudio.audioHATLoop, Time.timeScale,
 * _setup.camWobble and the static lastHitTime, so each of these calls restores or stops them for
 * the next hat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class hat {
	/// <summary>
	/// Static, so it is shared by every hat. The time hat stamps it with real time on each hit, and
	/// update waits 1.25 s after it before letting tScale recover.
	/// </summary>
	public static float lastHitTime = 0;
	
	public GameObject geo;
	public GameObject animRoot;
	/// <summary>
	/// Filled by the constructor with children whose name contains "coll". The heli uses index 0,
	/// magnet uses 0 and 1, and clock uses 0 and 2, so those hats need that many colliders.
	/// </summary>
	public List<Transform> colliders = new List<Transform>();
	
	public hatType type;
	public string anim = "";
	/// <summary>
	/// Set to the moose x in init; update only ever lowers it, so it holds the smallest moose x
	/// since init. Landmines arm against it.
	/// </summary>
	public float mooseX;
	public float collDist = 0.045f;
	
	/// <summary>
	/// Clock state: the target normalized time of the clock_hands animation. Reaching 0.99 triggers
	/// the alarm.
	/// </summary>
	public float normTime;
	/// <summary>
	/// Time.time when the clock alarm started; 0 or -1 means it is not ringing (mooseCanMove and
	/// fishHit test &gt; 0 / &lt;= 0).
	/// </summary>
	public float alarmTime;
	/// <summary>
	/// Winding impulse from a clock hit; update adds it into normTime while decaying it by 2.5 per
	/// second.
	/// </summary>
	public float addClockTime;
	
	// turret
	public Transform swivel;
	public Transform pivot;
	public Quaternion startSwivelQuat;
	public Quaternion startPivotQuat;
	
	public int impaledFishCount;
	public int sacrificeCount;
	
	public Mesh fruitMesh;
	public string fruitName;
	
	/// <summary>
	/// Target time scale for the time hat; hits lower it to a floor of 0.525 or 0.65, and update
	/// raises it back toward 1.
	/// </summary>
	public float tScale = 1.0f;
	public float realtimeSinceStartup;
	public float lastTime;
	
	public int hitCount = -100000;
	
	public float imgWid;
	public float difficultyMult;
	
	public string sku = "";
	
	/// <summary>
	/// Time.time of the last tentacle texture scroll step; smallTentacleRate is the seconds per
	/// step.
	/// </summary>
	public float smallTentacleTime;
	public float smallTentacleRate = 0.033f;
	/// <summary>
	/// Current texture offset of the small-tentacle sheet, stepped in update.
	/// </summary>
	public float smallTentaclesX;
	public float smallTentaclesY;
	
	private Vector3 swivelDir;
	private Vector3 pivotDir;
	public fish targetFish;
	public float targetTime;
	/// <summary>
	/// Time.time of the turret's last kill, or -1; turret rotation freezes for 0.5 s after a kill.
	/// </summary>
	public float killTime = -1;
	private float lastFishAddTime;
	private float lastFireTime;
	private float lastSoundTime;
	/// <summary>
	/// Index of the landmine whose turn it is to beep; it cycles over _setup.landmines.
	/// </summary>
	private int landMineInx;
	
	//--------------------------------------------------------------
	// constructor
	//--------------------------------------------------------------
	public hat(GameObject hatBase, hatType ty, string meshName, string imgName, float imgwid, string _sku, float diffMult) {
		// Steps run in a fixed order: hide and register geometry, resolve the fruit mesh, place
		// the menu image, add the popup, and only then append this hat to the shared lists.
		difficultyMult = diffMult;
		imgWid = imgwid;
		
		geo = hatBase;
		// Snaps the hat to the moose's hat mount at unit scale and gives every rendered child the
		// shared hats material.
		hatBase.transform.position = _setup.mooseHatRoot.position;
		hatBase.transform.localScale = Vector3.one;
		foreach (Transform child in hatBase.transform) {
			if (child.renderer != null) {
				child.renderer.sharedMaterial = hats.thisScript.hatsMat;
			}
			
			if (child.gameObject.name.Contains("coll")) {
				colliders.Add(child);
			}
		}
		// Kept hidden until the hat is selected.
		hatBase.SetActive(false);
		
		sku = _sku;
		type = ty;
		// Looks up the fruit child named meshName; if none exists, Find returns null and this line
		// throws.
		fruitMesh = _setup.thisScript.fruit.transform.Find(meshName).gameObject.GetComponent<MeshFilter>().sharedMesh;
		fruitName = meshName;
		
		// move image
		GameObject img = GameObject.Find(imgName);
		Vector3 lp = img.transform.localPosition;
		// The first image goes at x 0. Each later one sits after the previous image by a quarter
		// of the mean of the two widths. Example: previous x 1.0, previous width 2, this width 4
		// gives 1.0 + 0.25 * 3 = 1.75. This reads the last entries of difficultyImgs and hatList,
		// which both grow only at the end of this constructor.
		if (difficulty.difficultyImgs.Count == 0) {
			lp.x = 0f;
		} else {
			GUIItem prevItem = difficulty.difficultyImgs[difficulty.difficultyImgs.Count-1]; // prev img
			hat prevHat = hats.hatList[hats.hatList.Count-1];
			lp.x = prevItem.go.transform.localPosition.x + (0.25f * Mathf.Lerp(prevHat.imgWid, imgwid, 0.5f));
		}
		img.transform.localPosition = lp;
		
		// find popup img
		Texture2D popImg = null;
		// Matches a popup texture by name against meshName and stops at the first match.
		for (int i=0; i<achievements.thisScript.difficultyPopupImgs.Length; i++) {
			if (achievements.thisScript.difficultyPopupImgs[i].name == meshName) {
				popImg = achievements.thisScript.difficultyPopupImgs[i];
				break;
			}
		}
		// Only logs; the popup is still added below with a null image.
		if (popImg == null) {
			Debug.Log("ERROR: CANNOT FIND POPUP IMG FOR: "+meshName);
		}
		
		// add popup
		achievements.popupList.Add(new popup("<color=#14c8d7ff>Get the</color> " + meshName + "\n<color=#14c8d7ff>to unlock the next hat!</color>", popImg, achievements.difficultyPopups, hats.hatList.Count));
		difficulty.difficultyImgs.Add(new GUIItem(img));
		
		hats.hatList.Add(this);
	}
	
	//--------------------------------------------------------------
	// hold time (hat hold start time)
	//--------------------------------------------------------------
	public float holdTime() {
		// The base hold is a random 0.75 to 1.25. During the sacrifice state it stays unscaled.
		// Panic and every later state (by enum order) cut it to 35%, and turret or heli hats cut
		// it to 75%.
		float h = UnityEngine.Random.Range(0.75f, 1.25f);
		if (_setup.state == setupState.mooseSacrifice) {
			h = UnityEngine.Random.Range(0.75f, 1.25f);
		}
		else if (_setup.state >= setupState.mooseSwimming_panic) {
			h *= 0.35f;
		}
		else if (type == hatType.turret || type == hatType.heli) {
			h *= 0.75f;
		}
		// Scaled by the current Time.timeScale, so when the time hat slows the game the hold value
		// shrinks proportionally.
		h *= Time.timeScale;
		
		// pacing
		int attackCount = 0;
		// Pacing: counts fish currently attacking. Example: totalFish 10 with 3 attackers gives
		// fPerc 0.2 and multiplier lerp(1, 0.8, 0.5) = 0.9. With no attackers, fPerc is -0.1 and
		// the multiplier is 1.05.
		for (int i=0; i<fish.fishList.Count; i++) {
			if (fish.fishList[i].currentAction != null && fish.fishList[i].currentAction is fishAction_attack) {
				attackCount++;
			}
		}
		float fPerc = (float)(attackCount-1) / (float)fish.totalFish;
		h *= Mathf.Lerp(1f, 1f-fPerc, 0.5f);
		
		
		
		return h;
	}
	
	//--------------------------------------------------------------
	// attack wait
	//--------------------------------------------------------------
	public float attackWait(int seed) {
		// Reseeds Unity's global random generator, so the same seed always yields the same wait,
		// and later Random calls anywhere continue from this seed.
		UnityEngine.Random.seed = seed;
		
		float w = 1f * UnityEngine.Random.Range(0.85f, 1.15f);
		
		// Rivergod during sacrifice uses its own longer range of 1.0625 to 1.875. Otherwise turret
		// and heli take 75%, and panic, dead or dying states take 22.5%.
		if (type == hatType.rivergod && _setup.state == setupState.mooseSacrifice) {
			w = 1.25f * UnityEngine.Random.Range(0.85f, 1.5f);
		}
		else if (type == hatType.turret || type == hatType.heli) {
			w *= 0.75f;
		}
		else if (_setup.state == setupState.mooseSwimming_panic ||
				 _setup.state == setupState.mooseDead ||
				 _setup.state == setupState.mooseSwimming_dying) {
			w *= 0.225f;
		}

		// Practice overrides everything above: a huge wait during the practice start state, so no
		// attack comes, and a fixed 2.5 otherwise.
		if (type == hatType.practice) {
			if (_setup.state == setupState.mooseSwimmingPracticeStart) {
				return 1000000;
			}
			return 2.5f;
		}
		
		return w;
	}

	//--------------------------------------------------------------
	// fish bites (for turret and heli)
	//--------------------------------------------------------------
	public void fishBite() {
	}
	
	//--------------------------------------------------------------
	// miss
	//--------------------------------------------------------------
	public void missed() {
	}

	//--------------------------------------------------------------
	// add sound word
	//--------------------------------------------------------------
	public void addSoundWord(Vector3 pos, fishType t, bool soundOnly) {
		// Picks the particle word and hit sound by hat type. The turret plays no clip here because
		// its firing sounds come from update.
		pSys sys = null;
		
		if (type == hatType.rivergod) {
			bool bounce = false;
			if (t == fishType.eyeball) {
				sys = moose.sound_slice;
			}
			else {
				// Reads the current hat's impaled count, not this instance's. After five impaled
				// fish, further fish bonk off instead of being crunched.
				if (moose.currentHat.impaledFishCount < 5) {
					sys = moose.sound_crunch;
				} else {
					sys = moose.sound_bonk;
					bounce = true;
				}
			}
			
			if (bounce) {
				playAudio.thisScript.fish_bonks.playClip(1f,
						UnityEngine.Random.Range(0.9f, 1.1f));
			} else {
				playAudio.thisScript.fish_stabs.playClip(0.75f,
						UnityEngine.Random.Range(1f, 1.15f));
				playAudio.thisScript.fish_explode.playClip(0.35f,
						UnityEngine.Random.Range(1.1f, 1.25f));
			}
		}
		else if (type == hatType.heli) {
			sys = moose.sound_thunk;
			playAudio.thisScript.fish_thunks.playClip(1f,
						UnityEngine.Random.Range(0.9f, 1.1f));
		}
		else if (type == hatType.turret) {
			sys = moose.sound_splat;
		}
		else {
			sys = moose.sound_bonk;
			playAudio.thisScript.fish_bonks.playClip(1f,
						UnityEngine.Random.Range(0.9f, 1.1f));
		}
		
		// With soundOnly, the clips above still play but no particle is emitted.
		if (!soundOnly) {
			sys.transform.position = pos;
			sys.Emit();
		}
	}
	
	//--------------------------------------------------------------
	// time scale
	//--------------------------------------------------------------
	public float timeScale() {
		if (type == hatType.time) {
			return tScale;
		}
		return 1f;
	}

	//--------------------------------------------------------------
	// fish hit
	//--------------------------------------------------------------
	public void fishHit(int collInx) {
		// Time hat: a hit only counts while swimming or worried. Each hit lowers tScale by 0.15.
		// Example from 1: 0.85, 0.7, 0.55, then the 0.525 floor (0.65 when worried).
		if (type == hatType.time) {
			if (_setup.state == setupState.mooseSwimming || _setup.state == setupState.mooseSwimming_worried) {
				playAudio.audioGUI.Play(playAudio.thisScript.hat_time_hit, 0.5f,
						UnityEngine.Random.Range(0.9f, 1.5f), -1, 1);
				
				if (_setup.state == setupState.mooseSwimming_worried) {
					tScale = Mathf.Max(0.65f, tScale - 0.15f);
				} else {
					tScale = Mathf.Max(0.525f, tScale - 0.15f);
				}
				lastHitTime = Time.realtimeSinceStartup;
			}
		}
		
		if (type == hatType.clock) {
			// Clock: a hit while the alarm is silent restarts the tick loop and gives a winding
			// impulse of 1. Update spends that over about 0.4 s, adding roughly 0.07 to normTime,
			// so around 14 quick hits ring the alarm.
			if (alarmTime <= 0) {
				playAudio.playENV(playAudio.thisScript.hat_clock_wind);
				
				playAudio.audioHATLoop.clip = playAudio.thisScript.hat_clock_tick;
				playAudio.audioHATLoop.pitch = 1.0f;
				if (playAudio.soundEnabled) {
					playAudio.audioHATLoop.Play();
				}
				
				addClockTime = 1.00f;
			}
		}
	}
	
	/// <summary>
	/// The heli reports a kill at the midpoint between the hit and its first collider; other hats
	/// keep the original position.
	/// </summary>
	public Vector3 killPos(Vector3 origPos) {
		if (type == hatType.heli) {
			return (origPos + colliders[0].position) / 2f;
		}
		return origPos;
	}

	//--------------------------------------------------------------
	// destroy fish
	//--------------------------------------------------------------
	public void destroyFish(fish f, Vector3 vel) {
		// Default effect counts (each emitter's own Emit) and the fish is removed.
		destroyFish(f, vel, -1, -1, -1, true);
	}
	public void destroyFish(fish f, Vector3 vel, int sliceCount, int debrisCount1, int debrisCount2, bool doKill) {
		// All three emitters are placed at moose.stars_01's current position, not at the fish's.
		moose.slice_01.transform.position = moose.stars_01.transform.position;
		// The velocity's y is clamped to zero or more so debris never sprays downward, z is
		// dropped, and the result is scaled by 15 here and by 10 for debris.
		moose.slice_01.pe.worldVelocity = new Vector3(vel.x, Mathf.Max(0f, vel.y), 0f) * 15f;
		if (sliceCount > 0) {
			// Emits between count and 1.5 × count particles, truncated to an int. Example: 2 gives
			// 2 except at the exact top of the range.
			moose.slice_01.Emit((int)UnityEngine.Random.Range(sliceCount, sliceCount*1.5f));
		} else {
			moose.slice_01.Emit();
		}
		
		moose.slice_debris_01.transform.position = moose.stars_01.transform.position;
		moose.slice_debris_01.pe.worldVelocity = new Vector3(vel.x, Mathf.Max(0f, vel.y), 0f) * 10f;
		moose.slice_debris_01.force = true;
		if (debrisCount1 > 0) {
			moose.slice_debris_01.Emit((int)UnityEngine.Random.Range(debrisCount1, debrisCount1*1.5f));
		} else {
			moose.slice_debris_01.Emit();
		}
		
		moose.slice_debris_02.transform.position = moose.stars_01.transform.position;
		moose.slice_debris_02.pe.worldVelocity = new Vector3(vel.x, Mathf.Max(0f, vel.y), 0f) * 10f;
		if (debrisCount2 > 0) {
			moose.slice_debris_02.Emit((int)UnityEngine.Random.Range(debrisCount2, debrisCount2*1.5f));
		} else {
			moose.slice_debris_02.Emit();
		}
		
		// Killing takes the fish out of activeFish, recycles its action and parks it at y -100,
		// off screen.
		if (doKill) {
			fish.activeFish.Remove(f);
			fishAction.recycle(f);
			f.trans.position = new Vector3(0, -100, 0);
		}
	}
	
	//--------------------------------------------------------------
	// hat destroys fish
	//--------------------------------------------------------------
	public bool hatDestroysFish(fish f) {
		// The heli never destroys on first contact. It marks the fish so later contacts are
		// ignored, swaps to the dead material, flings it up and to a random side, and returns
		// false.
		if (type == hatType.heli && !f.ignoreHeli) { // destroy fish
			if (f.heliHitCount <= 0) {
				f.heliHitCount++;
				f.ignoreHeli = true;
				f.fishBody.sharedMaterial = f.deadMat;
				
				// reroute fish
				float velX = 0.65f;
				if (UnityEngine.Random.Range(0, 2) == 0) {
					velX = -0.65f;
				}
				// Horizontal speed is ±0.65 and upward 0.75 to 1, scaled by 0.035 for the throw.
				Vector3 vel = new Vector3(velX, UnityEngine.Random.Range(0.75f,1f), 0f);
				f.currentAction = fishAction_throw.getNew(f, vel * 0.035f, -999);
				
				// slice
				if (_setup.bloodEnabled) {
					moose.splat_05.transform.position = f.trans.position;
					// Blood sprays opposite to the fish's horizontal direction.
					vel.x *= -1;
					moose.splat_05.pe.worldVelocity = vel * 0.25f;
					moose.splat_05.Emit();
				}
				
				return false;
			}
			// Reached only when the fish has been hit before but is not ignoring the heli. Its
			// current action must be a fishAction_throw. Effects play but doKill is false, and
			// true is returned.
			destroyFish(f, (f.currentAction as fishAction_throw).velocity, 2, 1, 1, false);
		}
		
		return true;
	}

	//--------------------------------------------------------------
	// maintain velocity (override grav/drag)
	//--------------------------------------------------------------
	public bool maintainVel() {
		// Only the heli keeps fish velocity free of gravity and drag.
		if (type == hatType.heli) {
			return true;
		}
		return false;
	}
	
	//--------------------------------------------------------------
	// can hit fish from below water
	//--------------------------------------------------------------
	public bool canHitFromBelow() {
		// Only the heli can hit fish that are below the water.
		if (type == hatType.heli) {
			return true;
		}
		return false;
	}

	//--------------------------------------------------------------
	// init (before anim)
	//--------------------------------------------------------------
	public void init() {
		// Clears the shared camera wobble, counters, kill timer, time scale and spin so nothing
		// carries over from the previous hat.
		_setup.camWobble = 0f;
		sacrificeCount = 0;
		impaledFishCount = 0;
		lastFishAddTime = Time.time;
		killTime = -1;
		tScale = 1.0f;
		hats.hGeo.animation["time_spin"].speed = 0f;
		
		if (type == hatType.practice) {
			achievements.achievementPopup(achievementType2.finger_tutorial);
			achievements.achievementPopup(achievementType2.practice_mode_alert);
		}
		else if (type == hatType.turret) {
			// The turret loop starts silent; update fades it in only while a target is tracked.
			playAudio.audioHATLoop.volume = 0f;
		}
		else if (type == hatType.rivergod) {
		}
		else if (type == hatType.magnet) {
			// Rearms every landmine.
			for (int i=0; i<_setup.landmines.Count; i++) {
				_setup.landmines[i].reset();
			}
		}
		else if (type == hatType.clock) {
			// Rewinds both clock animations. Hands speed is 0 because update drives their
			// normalizedTime by hand.
			animRoot.animation.Rewind("clock_alarm");
			animRoot.animation.Rewind("clock_hands");
			
			animRoot.animation["clock_hands"].speed = 0;
			animRoot.animation["clock_hands"].normalizedTime = 0f;
			normTime = 0f;
			
			animRoot.animation.Play("clock_hands");
		}
		
		// Baseline for the leftmost-moose tracking in update.
		mooseX = _setup.mooseBody.position.x;
	}

	//--------------------------------------------------------------
	// set hat
	//--------------------------------------------------------------
	public void soundDisabled() {
		// Stops the shared loop; soundEnabled restarts it only for the heli, and the other hats'
		// update branches restart their loops when not playing.
		playAudio.audioHATLoop.Stop();
	}
	public void soundEnabled() {
		if (type == hatType.heli) {
			if (playAudio.soundEnabled) {
				playAudio.audioHATLoop.Play();
			}
		} else {
			playAudio.audioHATLoop.Stop();
		}
	}
	public void resetGame() {
		soundEnabled();
	}
	public void setHat() {
		if (type == hatType.heli) {
			// The heli loads its rotor clip into the shared loop.
			playAudio.audioHATLoop.clip = playAudio.thisScript.hat_heli_spin;
			if (playAudio.soundEnabled) {
				playAudio.audioHATLoop.Play();
			}
		}
		else if (type == hatType.practice) {
			// Practice: if the front achievement popup is the practice greeting, its elapsed time
			// is set to 10000.
			if (achievements.achievementPopups.Count > 0 && achievements.achievementPopups[0].ach.type2 == achievementType2.practice_greeting) {
				achievements.achievementPopups[0].ach.timeElapsed = 10000f;
			}
		}
	}

	//--------------------------------------------------------------
	// remove hat
	//--------------------------------------------------------------
	public void removeHat() {
		// Leaves the shared camera and audio state neutral for the next hat.
		_setup.camWobble = 0f;
		playAudio.audioHATLoop.Stop();
	}

	//--------------------------------------------------------------
	// finish
	//--------------------------------------------------------------
	public void finish() {
		// Restores normal time scale and stops the spin, then resets or silences the type-specific
		// state.
		tScale = 1.0f;
		hats.hGeo.animation["time_spin"].speed = 0f;
		
		if (type == hatType.clock) {
			normTime = 0;
			animRoot.animation["clock_hands"].normalizedTime = 0;
			playAudio.audioHATLoop.Stop();
		}
		else if (type == hatType.time) {
			playAudio.audioHATLoop.Stop();
		}
		else if (type == hatType.turret) {
			playAudio.audioHATLoop.Stop();
		}
	}

	//--------------------------------------------------------------
	// reset (for reviving)
	//--------------------------------------------------------------
	public void reset() {
		// Revive reset: the magnet also hides every mine, the clock silences its alarm and
		// restarts the hands, and the rivergod rewinds its blood animation.
		tScale = 1.0f;
		hats.hGeo.animation["time_spin"].speed = 0f;
		
		if (type == hatType.magnet) {
			for (int i=0; i<_setup.landmines.Count; i++) {
				_setup.landmines[i].reset();
				_setup.landmines[i].renderer.enabled = false;
			}
		}
		else if (type == hatType.clock) {
			addClockTime = 0;
			alarmTime = -1;
			normTime = 0f;
			animRoot.animation.Rewind("clock_alarm");
			animRoot.animation.Stop("clock_alarm");
			animRoot.animation.Rewind("clock_hands");
			animRoot.animation.Play("clock_hands");
		}
		else if (type == hatType.rivergod) {
			hats.hGeo.animation.Stop("rivergod_blood");
			hats.hGeo.animation["rivergod_blood"].time = 0;
		}
	}
	
	//--------------------------------------------------------------
	// moose x movement
	//--------------------------------------------------------------
	public bool mooseCanMove() {
		// The moose is held in place while the clock alarm rings.
		if (type == hatType.clock && alarmTime > 0) {
			return false;
		}
		
		return true;
	}

	//--------------------------------------------------------------
	// update
	//--------------------------------------------------------------
	public void update() {
		// Only ever decreases, so mines ahead of the moose's furthest-left point stay armable.
		mooseX = Mathf.Min(mooseX, _setup.mooseBody.position.x);
		
		 if (type == hatType.heli) {
			// Loop volume follows the square of the moose's vertical volume value; for example,
			// 0.5 gives 0.25.
			playAudio.audioHATVol = Mathf.Pow(_setup.mooseYVol, 2f);
			if (!playAudio.audioHATLoop.isPlaying && playAudio.soundEnabled) {
				playAudio.audioHATLoop.Play();
			}
		}
		else if (type == hatType.turret) { // -----------------------------------------------------------------------------------
			if (!playAudio.audioHATLoop.isPlaying) {
				playAudio.audioHATLoop.clip = playAudio.thisScript.hat_turret_servo_03;
				if (playAudio.soundEnabled) {
					playAudio.audioHATLoop.Play();
				}
			}
			
			// add fish
			if (Time.time - lastFishAddTime > 5f) {
				if (scoreCounter.comboFishCounter > 0) {
					scoreCounter.comboFishCounter--;
				} else {
					fish.addNewFish();
				}
				lastFishAddTime = Time.time;
			}
			
			// turret
			swivelDir = -geo.transform.up;
			pivotDir = swivel.forward;
			
			float lerpBackPower = 5f;
			if (targetFish != null) {
				// A target stays valid only while it is being thrown and is at or above y 0;
				// otherwise it is dropped.
				if (targetFish.currentAction is fishAction_throw && targetFish.trans.position.y >= 0f) {
					
					playAudio.audioHATLoop.volume = Mathf.Lerp(playAudio.audioHATLoop.volume, 0.75f, Time.deltaTime * 6.5f);
					
					// A positive half-sine adds up to 0.225 to the servo pitch while tracking.
					float waver = Mathf.Max(0, Mathf.Sin(Time.realtimeSinceStartup*5f)) * 0.225f;
					playAudio.audioHATLoop.pitch = Mathf.Lerp(playAudio.audioHATLoop.pitch, 1f+waver, Time.deltaTime * 10f);
					
					lerpBackPower = 12.5f;
					killTime = -1;
					
					// point to target
					swivelDir = targetFish.trans.position - swivel.position;
					// The swivel turns only horizontally, so the y of its aim is zeroed; the pivot
					// takes the full direction.
					swivelDir[1] = 0f;
					pivotDir = targetFish.trans.position - swivel.position;
					
					// Fires only after the target has been held 0.15 s, and only while it is below
					// the top 5% of the viewport.
					if (Time.time - targetTime > 0.15) {
						// point
						Vector3 vp = _setup.cam.WorldToViewportPoint(targetFish.trans.position);
						if (vp.y < 0.95) { // on screen
							
							// shoot
							float angle = Vector3.Angle(-pivot.up, targetFish.trans.position - swivel.position);
							// The angle is measured from the barrel (the pivot's -up) to the
							// target. Under 50° it fires, with a 0.125 s cooldown, so at most 8
							// shots per second.
							if (angle < 50f && Time.time - lastFireTime > 0.125) { // shoot
								lastFireTime = Time.time;
								
								// dust
								moose.muzzledust.transform.position = pivot.position + (-pivot.up * 0.065f);
								moose.muzzledust.Emit();
								
								// flash
								moose.muzzleflash.transform.position = pivot.position + (-pivot.up * 0.015f);
								// The flash drifts back toward the barrel at speed 0.15, kept in
								// the screen plane.
								Vector3 vel = -(targetFish.trans.position - pivot.position);
								vel[2] = 0;
								vel = vel.normalized * 0.15f;
								moose.muzzleflash.pe.localVelocity = vel;
								moose.muzzleflash.Emit();
								
								// streak
								moose.muzzlestreak.transform.position = pivot.position;
								vel = targetFish.trans.position - pivot.position;
								vel[2] = 0;
								vel = vel.normalized * UnityEngine.Random.Range(1.5f, 15f);
								moose.muzzlestreak.pe.localVelocity = vel;
								moose.muzzlestreak.Emit();
								
								// bullet
								moose.muzzlebullet.transform.position = pivot.position;
								// The bullet keeps its existing y and z velocity; only the x sign
								// changes, depending on which side of the pivot the target is.
								vel = moose.muzzlebullet.pe.localVelocity;
								if (targetFish.trans.position.x < pivot.position.x) {
									vel[0] = 1f;
								} else {
									vel[0] = -1f;
								}
								
								moose.muzzlebullet.pe.localVelocity = vel;
								moose.muzzlebullet.Emit();
								
								// reset anim
								hats.hGeo.animation.Rewind("turret_fire");
								hats.hGeo.animation.Play("turret_fire");
								
								// sound
								playAudio.playENV(playAudio.thisScript.hat_turret_fire,
										UnityEngine.Random.Range(0.6f, 0.8f),
										UnityEngine.Random.Range(0.9f, 1.35f));
								
								if (UnityEngine.Random.Range(0, 3) == 0) {
									playAudio.thisScript.turret_ricochets.playClip();
								}
								playAudio.thisScript.fish_splats.playClip(0.925f);
								
								
								// Each shot mutes the servo and drops its pitch; the lerps above
								// bring them back.
								playAudio.audioHATLoop.volume = 0f;
								playAudio.audioHATLoop.pitch = 0.65f;
								
								
								// kill target
								if (angle < 7.5 || (angle < 15f && UnityEngine.Random.Range(0, 3) != 0)) {
									// Kills with a combo index inside comboCheck increment that
									// slot and trigger fish.combo.
									if (((targetFish.currentAction as fishAction_throw).comboInx >= 0) && 
										(targetFish.currentAction as fishAction_throw).comboInx < control.comboCheck.Length) {
										control.comboCheck[(targetFish.currentAction as fishAction_throw).comboInx]++;
										if (control.comboCheck[(targetFish.currentAction as fishAction_throw).comboInx] >= 1) {
											fish.combo();
										}
									}
									moose.currentHat.addSoundWord(targetFish.trans.position, targetFish.type, false);
									targetFish.bonk();
									scoreCounter.addBonk();
									destroyFish(targetFish, (targetFish.trans.position - pivot.position).normalized * 0.035f);
									
									// Starts the 0.5 s rotation freeze and frees the turret to
									// pick a new target.
									killTime = Time.time;
									targetFish = null;
								}
							}
						}
					}
				}
				else {
					targetFish = null;
				}
			}
			else {
				playAudio.audioHATLoop.volume = Mathf.Lerp(playAudio.audioHATLoop.volume, 0f, Time.deltaTime * 2f);
				playAudio.audioHATLoop.pitch = Mathf.Lerp(playAudio.audioHATLoop.pitch, 0.65f, Time.deltaTime * 5f);
				
				// Scans only when the pivot is above y -0.1. The loop does not break, so the last
				// qualifying fish in activeFish becomes the target.
				if (pivot.position.y > -0.1) {
					for (int i=0; i<fish.activeFish.Count; i++) {
						if (fish.activeFish[i].currentAction is fishAction_throw && fish.activeFish[i].trans.position.y >= 0f) {
							targetFish = fish.activeFish[i];	
							targetTime = Time.time;
							killTime = -1;
						}
					}
				}
			}
			
			// rotate
			Vector3 cross = Vector3.Cross(swivel.forward, swivelDir);
			swivelDir = -(Vector3.Cross(cross, swivel.forward).normalized);
			swivelDir = Vector3.Cross(swivel.forward, swivelDir);
			
			// kill sin wave
			if (killTime < 0f || Time.time - killTime > 0.5) {
				pivot.rotation = pivot.transform.rotation =
						Quaternion.Slerp(pivot.rotation,
						Quaternion.LookRotation(Vector3.Cross(swivel.right, swivel.forward), -pivotDir),
								Time.deltaTime * lerpBackPower);
				swivel.rotation = Quaternion.Slerp(swivel.rotation,
						Quaternion.LookRotation(swivel.forward, swivelDir),
								Time.deltaTime * lerpBackPower);
			}
		} // -----------------------------------------------------------------------------------
		else if (type == hatType.rivergod) {
			// Scrolls the tentacle sheet in fixed steps, and count catches up missed steps.
			// Example: 0.1 s elapsed at rate 0.033 gives 3 steps. X advances 0.125 per step (8 per
			// row), and Y drops 0.0625 per row, wrapping after 16 rows. The leftover fraction of a
			// step is dropped.
			float t = Time.time - smallTentacleTime;
			if (t >= smallTentacleRate) {
				smallTentacleTime = Time.time;
				
				int count = (int)Mathf.Floor(t / smallTentacleRate);
				for (int i=0; i<count; i++) {
					smallTentaclesX += 0.125f;
					if (smallTentaclesX >= 1f) {
						smallTentaclesX = 0f;
						smallTentaclesY -= 0.0625f;
						if (smallTentaclesY <= -1f) {
							smallTentaclesY = 0f;
						}
					}
				
					_setup.thisScript.rivergod_smallTentacles.SetTextureOffset("_MainTex", new Vector2(smallTentaclesX, smallTentaclesY));
				}
			}
			
			if (!playAudio.audioHATLoop.isPlaying) {
				playAudio.audioHATLoop.clip = playAudio.thisScript.rivergod_slither_01;
				if (playAudio.soundEnabled) {
					playAudio.audioHATLoop.Play();
				}
			}
			
			// The slither pitch depends on which grab animation is playing. Volume rises only
			// while its normalized time is between 0 and 0.975, and fades fast otherwise.
			float time = -1;
			float pitch = 1f;
			if (_setup.mooseTrans.animation.IsPlaying("moose_tentacle_grab_slow")) {
				time = _setup.mooseTrans.animation["moose_tentacle_grab_slow"].normalizedTime;
				pitch = 1.0f;
			}
			else if (_setup.mooseTrans.animation.IsPlaying("moose_tentacle_grab")) {
				time = _setup.mooseTrans.animation["moose_tentacle_grab"].normalizedTime;
				pitch = 1.15f;
			}
			else if (_setup.mooseTrans.animation.IsPlaying("moose_tentacle_release")) {
				time = _setup.mooseTrans.animation["moose_tentacle_release"].normalizedTime;
				pitch = 1.25f;
			}
			if (time > 0 && time < 0.975) {
				playAudio.audioHATLoop.pitch = Mathf.Lerp(playAudio.audioHATLoop.pitch, pitch, Time.deltaTime * 5f);
				playAudio.audioHATLoop.volume = Mathf.Lerp(playAudio.audioHATLoop.volume, 1.0f, Time.deltaTime * 3f);
			} else {
				playAudio.audioHATLoop.volume = Mathf.Lerp(playAudio.audioHATLoop.volume, 0f, Time.deltaTime * 10f);
			}
		} // -----------------------------------------------------------------------------------
		else if (type == hatType.time) {
			
			// Measures real elapsed time itself, since Time.deltaTime is scaled by the very time
			// scale this hat changes.
			float rtsu = Time.realtimeSinceStartup;
			
			float deltaTime = (rtsu - lastTime);
			lastTime = rtsu;
			
			realtimeSinceStartup += deltaTime;
			
			if (!playAudio.audioHATLoop.isPlaying) {
				playAudio.audioHATLoop.clip = playAudio.thisScript.hat_time_spin;
				if (playAudio.soundEnabled) {
					playAudio.audioHATLoop.Play();
				}
			}
			// Pitch is 1 - timeScale^5 with a 0.65 floor; for example, a scale of 0.6 gives 0.92.
			// Volume rises as the game slows.
			float ts2 = Mathf.Pow(Time.timeScale, 5f);
			playAudio.audioHATLoop.volume = 1f-Time.timeScale;
			
			_setup.camWobble = Mathf.Lerp(_setup.camWobble, 1f-Time.timeScale, deltaTime * 2f);
			playAudio.audioHATLoop.pitch = Mathf.Max(0.65f, 1-ts2);
			// Each frame, timeScale closes 33% of the gap to tScale, so the easing rate depends on
			// frame rate.
			Time.timeScale = Mathf.Lerp(Time.timeScale, tScale, 1f - 0.67f);
			playAudio.setENVPitchToTime();
			// Divided by timeScale to offset the animation's own slowdown. Example: at scale 0.5
			// the speed is 15; at scale 1 it is 0.
			hats.hGeo.animation["time_spin"].speed = (1f-Time.timeScale)*15f / Time.timeScale;
			
			// Recovery of 0.00495 per frame starts 1.25 s of real time after the last hit, or at
			// once outside the swimming states; from 0.525 it takes about 96 frames to reach 1.
			if (Time.realtimeSinceStartup - lastHitTime > 1.25 || 
				(_setup.state != setupState.mooseSwimming && _setup.state != setupState.mooseSwimming_worried)) {
				tScale = Mathf.Min(1f, tScale + 0.00495f);
			}
		} // -----------------------------------------------------------------------------------
		else if (type == hatType.clock) {
			playAudio.audioHATVol = Mathf.Pow(_setup.mooseYVol, 2f);
			if (addClockTime > 0) {
				// The winding impulse advances the hands while it lasts, and the hands slowly
				// unwind by 0.025 per second, never below 0.
				normTime += addClockTime * Time.deltaTime * 0.35f;
				addClockTime -= Time.deltaTime * 2.5f;
			}
			normTime = Mathf.Max(0, normTime - Time.deltaTime*0.025f);
			// At 0.99 the alarm rings: the hands are rewound, states before sacrifice switch to
			// worried, and fish attack.
			if (normTime >= 0.99) {
				playAudio.playENV(playAudio.thisScript.hat_clock_alarm);
				alarmTime = Time.time;
				animRoot.animation.Rewind("clock_hands");
				normTime = 0;
				
				if (_setup.state < setupState.mooseSacrifice) {
					playAudio.thisScript.hippoWorried.playClip(0.75f);
					_setup.mooseTrans.animation.CrossFade("swim_worried", 0.25f);
					_setup.state = setupState.mooseSwimming_worried;
					_setup.time = Time.time;
				}
				
				fish.attack();
			}
			
			if (alarmTime > 0) {
				normTime = 0;
				playAudio.audioHATLoop.Stop();
				animRoot.animation.CrossFade("clock_alarm", 0.01f);
				
				// While ringing, each of colliders 0 and 2 emits 0 or 1 star per frame, at z 0.11.
				Vector3 collPos = colliders[0].position;
				collPos.z = 0.11f;
				moose.stars_03.transform.position = collPos;
				moose.stars_03.Emit(UnityEngine.Random.Range(0, 2));
				
				collPos = colliders[2].position;
				collPos.z = 0.11f;
				moose.stars_03.transform.position = collPos;
				moose.stars_03.Emit(UnityEngine.Random.Range(0, 2));
				
				// After 3.5 s the hands resume and alarmTime is cleared.
				if (Time.time - alarmTime > 3.5) {
					animRoot.animation.Play("clock_hands");
					alarmTime = -1;
				}
				
				for (int i=0; i<fish.activeFish.Count; i++) {
					fish.addNewFish();
				}
			}
			
			// The hands ease toward normTime, and the tick loop stops once they are back at zero.
			animRoot.animation["clock_hands"].normalizedTime = Mathf.Lerp(animRoot.animation["clock_hands"].normalizedTime, normTime, Time.deltaTime * 7.5f);
			if (animRoot.animation["clock_hands"].normalizedTime <= 0.0001) {
				playAudio.audioHATLoop.Stop();
			}
		} // -----------------------------------------------------------------------------------
		else if (type == hatType.magnet) {
			for (int i=0; i<_setup.landmines.Count; i++) {
				if (_setup.landmines[i].active) {
					// mine
					if (landMineInx == i && Time.time - lastSoundTime > 3.0f) {
						landMineInx++;
						if (landMineInx >= _setup.landmines.Count) {
							landMineInx = 0;
						}
						
						lastSoundTime = Time.time;
						
						playAudio.playENV(playAudio.thisScript.hat_magnet_beep);
						playAudio.playENV(playAudio.thisScript.hat_magnet_voltage);
						_setup.landmines[i].electricity.Emit();
						
						// The electricity emitters are parented to the hat colliders so they
						// follow the hat.
						moose.electricity_01.transform.parent = colliders[0];
						moose.electricity_02.transform.parent = colliders[1];
						moose.electricity_01.transform.position = colliders[0].position;
						moose.electricity_01.Emit();
						moose.electricity_02.transform.position = colliders[1].position;
						moose.electricity_02.Emit();
					}
					
					// control collide
					for (int j=0; j<control.thisScript.activeTouches.Count; j++) {
						
						// check collide
						Vector3 normal;
						// A touch within mineTouchDist explodes the mine, but only if a point
						// slightly above it is above the bottom of the viewport.
						if (control.thisScript.activeTouches[j].checkTouchingObj(_setup.landmines[i].geo.position, true, control.mineTouchDist, out normal)) {
							Vector3 minePos = _setup.landmines[i].geo.position;
							minePos += new Vector3(0f, 0.025f, 0f);
							
							Vector3 vp = _setup.cam.WorldToViewportPoint(minePos);
							if (vp.y > 0f) {
								_setup.landmines[i].explode();
							}
						}
					}
					
					// move with floating geo
					Vector3 mpos = _setup.landmines[i].geo.position;
					
					// The mine drifts toward y 0 at 0.025 per second. Once it rises above the
					// buoyancy line, floating latches and the mine rides that line from then on.
					mpos.y = Mathf.MoveTowards(mpos.y, 0f, Time.deltaTime * 0.025f);
					
					float mbouj = (_setup.getMooseBouyancy(mpos.x)-1f);
					float mboujy = -0.075f+mbouj;
					if (mpos.y > mboujy || _setup.landmines[i].floating) {
						_setup.landmines[i].floating = true;
						mpos.y = -0.075f+mbouj;
					}
					
					_setup.landmines[i].geo.position = mpos;
				}
				else {
					// An inactive mine loses its beep turn at once.
					if (landMineInx == i) {
						landMineInx++;
						if (landMineInx >= _setup.landmines.Count) {
							landMineInx = 0;
						}
					}
					
					// Before the dying states, a mine arms when the leftmost moose x comes within
					// 0.25 to the right of it.
					if (_setup.state < setupState.mooseSwimming_dying) {
						if (mooseX < _setup.landmines[i].geo.position.x + 0.25f) {
							_setup.landmines[i].lastSoundTime = Time.time;
							_setup.landmines[i].active = true;
						}
					}
				}
			}
		} // -----------------------------------------------------------------------------------
	}
}
