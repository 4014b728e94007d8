/*
 * Holds a fixed pool of fish made once by setup, of which the activeFish subset is in play, each
 * fish steered by a pooled fishAction object. updateFish walks the whole pool on each call: it can
 * add fish one by one, runs each active fish's action, pushes crowded flocking fish apart, and
 * parks inactive fish out of view. A fish's misses slow its waits and raise its speed. The static
 * helpers remove, scare or kill fish and set off the particles, text, sound and score that go with
 * those events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class fish {
	public Vector3 velocity = Vector3.zero;
	
	public Transform trans;
	public SphereCollider coll;
	
	public SkinnedMeshRenderer fishBody;
	public MeshRenderer eyeball;
	
	public SkinnedMeshRenderer fishGore1;
	public SkinnedMeshRenderer fishGore2;
	public SkinnedMeshRenderer fishGore3;
	public SkinnedMeshRenderer fishGore4;
	
	public GameObject fishGeo;
	
	public fishAction currentAction;
	
	public float debugX, debugY, debugZ;
	
	public Transform goreBone;
	
	public bool canBeKilled = true;
    
	public bool flock;
	
	/// <summary>
	/// Number of fish setup creates, which is also the number of objects it adds to each action
	/// pool.
	/// </summary>
	public static int totalFish = 20;
	
	public static ParticleEmitter goreDebris;
	public static List<fish> fishList = new List<fish>();
    public static List<fish> activeFish = new List<fish>();
	/// <summary>
	/// -1 turns staged adding off; any value of 0 or more is a counter that updateFish steps once
	/// per call.
	/// </summary>
	public static int addAllFish = -1;
	public static bool frenzied = false;
	public static bool canDetach = false;
	
	public static bool doProcessInput = false;
	public static bool inputLocked = false;
	
	public static float attackFishCount = 0f;
	
	public fishType type;
	
	public int eyeballInx = -1;
	
	public Transform eyeballParent;
	
	public Material defaultMat, bloodyMat, deadMat;
	
	public int misses;
	
	/// <summary>
	/// Set before newFish appends the fish, so it equals the fish's position in fishList.
	/// </summary>
	public int arrInx;

	public bool ignoreHeli;
	public int heliHitCount;
	
	public fish() {
		arrInx = fishList.Count;
		
		currentAction = fishAction_idle.getNew(this);
	}
	
	public void setType(fishType t) {
		setType(t, 0.075f);
	}
	
	/// <summary>
	/// A fish gets its body shown and a random scale of 0.85 to 1.15 times the given value, so
	/// 0.075 gives 0.06375 to 0.08625. An eyeball swaps renderers and keeps its scale.
	/// </summary>
	public void setType(fishType t, float scale) {
        type = t;
        
        if (type == fishType.fish) {
            eyeball.enabled = false;
            fishBody.enabled = true;
            fishGeo.transform.localScale = new Vector3(scale, scale, scale) * UnityEngine.Random.Range(0.85f, 1.15f);
        }
        else if (type == fishType.eyeball) {
            eyeball.enabled = true;
            fishBody.enabled = false;
        }
    }
	
	/// <summary>
	/// The three materials are per-fish copies made in newFish, so retinting them to white affects
	/// only this fish.
	/// </summary>
	public void reset() {
		misses = 0;
		
		ignoreHeli = false;
		heliHitCount = 0;
		
		defaultMat.color = Color.white;
		bloodyMat.color = Color.white;
		deadMat.color = Color.white;
	}
	
	/// <summary>
	/// Maps misses to 1 down to 0 in steps of 0.2: 0 misses give 1, 2 give 0.6, and 5 or more give
	/// 0.
	/// </summary>
	public float missInterp() {
		return 1f - Mathf.Min(1f, misses * 0.2f);
	}
	
	public void addMiss() {
		if (_setup.state != setupState.mooseExitWater) {
			misses++;
		}
	}
	
	/// <summary>
	/// The practice hat ignores misses. Otherwise 2 misses give 0.25 + 0.75 * 0.6 = 0.7.
	/// </summary>
	public float waitMult() {
		if (moose.currentHat.type == hatType.practice) {
			return 1f;
		}
		
		return Mathf.Lerp(0.25f, 1f, missInterp());
	}
	
	/// <summary>
	/// Ranges from 1 with no misses to 1.25 at five misses, so 2 misses give 1 + 0.25 * 0.4 = 1.1.
	/// </summary>
	public float speedMult() {
		return 1f + Mathf.Lerp(0.25f, 0f, missInterp());
	}
	
	/// <summary>
	/// Negative indices mean the attack holds no gore object or bitten vertex, so there is nothing
	/// to release.
	/// </summary>
	public void disable() {
		if (currentAction is fishAction_attack) {
			if ((currentAction as fishAction_attack).mooseGoreInx >= 0) {
				moose.mooseGoreGOs[(currentAction as fishAction_attack).mooseGoreInx].transform.position = new Vector3(0f, -100f, 0f);
			}
			
			if ((currentAction as fishAction_attack).biteVert >= 0) {
				moose.mooseVerts[(currentAction as fishAction_attack).biteVert].bitten = false;
			}
		}
	}
	
	/// <summary>
	/// The fish is unparented from the hat before its action is recycled and before it leaves
	/// activeFish.
	/// </summary>
	public static void sacrificeFish(fish f, bool camShake) {
		_setup.mooseTrans.animation.Rewind("hat_bounce");
        _setup.mooseTrans.animation.Play("hat_bounce");
		
		moose.sacrifice_blood_01.transform.position = f.trans.position;
        moose.sacrifice_debris_01.transform.position = f.trans.position;
        moose.sacrifice_debris_02.transform.position = f.trans.position;
        
		moose.sacrifice_blood_01.Emit();
        moose.sacrifice_debris_01.Emit();
        moose.sacrifice_debris_02.Emit();
		
		if (camShake) {
			_setup.camShake = 0.125f;
		}
		
		f.trans.parent = null;
		fishAction.recycle(f);
		
		activeFish.Remove(f);
		
		playAudio.thisScript.fish_explode.playClip(0.65f, UnityEngine.Random.Range(0.85f, 0.95f));
	}
	
	/// <summary>
	/// The index stays put after a removal, because Remove shifts the next fish into the same slot.
	/// Without allFish, the loop stops after the first fish it finds on the hat.
	/// </summary>
	public static void sacrificeFish(bool allFish) {
		int i = 0;
		while (i < activeFish.Count) {
			if (activeFish[i].trans.parent == moose.currentHat.colliders[0]) {
				sacrificeFish(activeFish[i], true);
				if (!allFish) {
					break;
				}
			}
			else {
				i++;
			}
		}
	}
	
	/// <summary>
	/// Thrown fish above y = -0.075 are skipped. Other loose fish are switched to attack, and every
	/// attacker that is not yet scared releases its bite and gets a start point at y = -1 with x
	/// between -0.5 and 0.5.
	/// </summary>
	public static void scareAllFish() {
		JMProfiler.Begin("scareAllFish");
		
		for (int i = 0; i < activeFish.Count; i++) {
			if (activeFish[i].type == fishType.fish) {
				if ((activeFish[i].currentAction is fishAction_throw) && activeFish[i].trans.position.y > -0.075) {
					continue;
				}
				
				if ( (!(activeFish[i].currentAction is fishAction_attack)) && (activeFish[i].trans.parent != moose.currentHat.colliders[0]) ) {
					activeFish[i].currentAction = fishAction_attack.getNew(activeFish[i]);
				}
				
				if ((activeFish[i].currentAction is fishAction_attack) && (activeFish[i].currentAction as fishAction_attack).state != fishAttack.scared) {
					activeFish[i].disable();
					(activeFish[i].currentAction as fishAction_attack).state = fishAttack.scared;
					(activeFish[i].currentAction as fishAction_attack).startPos = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), -1f, 0f);
				}
			}
		}
		
		JMProfiler.End();
	}
	
    /// <summary>
    /// Returns the first pooled fish that is not active, after activating and resetting it, or null
    /// once all are active.
    /// </summary>
    public static fish addNewFish() {
        for (int i = 0; i < fishList.Count; i++) {
            if (!activeFish.Contains(fishList[i])) {
                activeFish.Add(fishList[i]);
                fishList[i].setType(fishType.fish);
				
				fishList[i].reset();
				
                scoreCounter.fishCount++;
                
                return fishList[i];
            }
        }
        
        return null;
    }
	
	public static void attack() {
		// The prompt is only shown outside a frenzy.
		if (!scoreCounter.frenzy) {
			_setup.frenzyText.transform.localScale = _setup.frenzyText.origScale * 0.35f;
			_setup.frenzyText.guiText.text = "DINNER TIME!";
			_setup.frenzyText.set(true);
			_setup.frenzyTextTime = Time.time;
		}
	}
	
	public static void frenzy() {
		scoreCounter.addFrenzy();
		
		achievements.registerFrenzy();
		
		_setup.frenzyText.transform.localScale = _setup.frenzyText.origScale * 0.35f;
		_setup.frenzyText.guiText.text = "FRENZY!";
		_setup.frenzyText.set(true);
		_setup.frenzyTextTime = Time.time;
	}
	
	public static void combo() {
		// Shake is only added while below 0.175, so it can peak just under 0.275, for example 0.17
		// + 0.1 = 0.27.
		if (_setup.camShake < 0.175) {
			_setup.camShake += 0.1f;
		}
		
		playAudio.playENV(playAudio.thisScript.combo, 0.55f, UnityEngine.Random.Range(0.95f, 1.25f));
		
		// Old combo particles are cleared before the emitter is moved and fires again.
		moose.combo_01.pe.ClearParticles();
		
		Vector3 pos = _setup.mooseHatRoot.position;
		pos += new Vector3(0f, 0.2f, 0f);
		// Forces depth to 0.15, and the emitter is placed 0.05 further back, at z = 0.2.
		pos.z = 0.15f;
		
		scoreCounter.addCombo();
		
		moose.combo_01.transform.position = pos + new Vector3(0f, 0f, 0.05f);
		
		moose.combo_01.Emit();
	}
	
	/// <summary>
	/// Returns false, leaving the fish alone, when the current hat does not destroy it. Otherwise
	/// the current action must be a fishAction_throw, because it is cast without a check.
	/// </summary>
	public bool bonk() {
		if (!moose.currentHat.hatDestroysFish(this)) {
			return false;
		}
		
		trans.animation.Play("dead");
        
		// A fresh upward kick is used unless the hat keeps velocity and the fish is still rising.
		// In that case the old velocity is blended halfway toward the kick, and its y is kept at
		// 0.03 or more: (0.02, 0.01) blends to y = 0.02, which is raised to 0.03.
		if (!moose.currentHat.maintainVel() || !(currentAction as fishAction_throw).goingUp) {
			(currentAction as fishAction_throw).velocity = new Vector3(UnityEngine.Random.Range(-0.0075f, 0.0075f), 0.03f, 0f);
		}
		else {
			Vector3 vel = (currentAction as fishAction_throw).velocity;
			
			vel = Vector3.Lerp(vel, new Vector3(UnityEngine.Random.Range(-0.0075f, 0.0075f), 0.03f, 0f), 0.5f);
			if (vel.y < .03) {
				vel.y = .03f;
			}
				
			(currentAction as fishAction_throw).velocity = vel;
		}
        
		Vector3 euler = Vector3.zero;
		
		// Faces the dead fish randomly along +x or -x.
		if (UnityEngine.Random.Range(0, 2) == 0) {
			euler.x = 1f;
		}
		else {
			euler.x = -1f;
		}
		
		trans.rotation = Quaternion.LookRotation(euler, Vector3.up);
        
		Vector3 pos = moose.currentHat.killPos(trans.position);
		
		// Shifts the stars 0.25 in screen depth and keeps their z at 0.11 or more. The number of
		// stars emitted equals the current streak.
		Vector3 screen = _setup.cam.WorldToScreenPoint(pos);
		screen.z -= 0.25f;
		screen = _setup.cam.ScreenToWorldPoint(screen);
		screen.z = Mathf.Max(screen.z, 0.11f);
		
		moose.stars_01.transform.position = screen;
		moose.stars_01.EmitInCircle(scoreCounter.streak, 0.3f);
		
		pos = trans.position;
		pos.z = -0.5f;
		trans.position = pos;
		
		(currentAction as fishAction_throw).dead = true;
		(currentAction as fishAction_throw).bounce = false;
		
		return true;
	}
	
	/// <summary>
	/// Leaves a bloody copy of the fish on the antler and sends the live fish back out as a new
	/// attacker from its reset position.
	/// </summary>
	public void kill(Transform antler) {
        fishGore1.enabled = false;
		fishGore2.enabled = false;
		fishGore3.enabled = false;
		fishGore4.enabled = false;
        
		GameObject clone = UnityEngine.Object.Instantiate(fishScript.thisScript.deadFishGeo) as GameObject;
        
		clone.transform.localEulerAngles = trans.localEulerAngles;
		
		clone.transform.localScale = trans.localScale;
		
		clone.transform.rotation = Quaternion.LookRotation(-antler.forward, Vector3.up);
        
		Vector3 localE = clone.transform.localEulerAngles;
		// The integer overload of Range gives -45 to 44 degrees of random yaw.
		localE.y += UnityEngine.Random.Range(-45, 45);
		clone.transform.localEulerAngles = localE;
        
		Vector3 wanted = trans.position;
		wanted.z = antler.position.z;
		
		wanted.y = antler.position.y;
		wanted = antler.position;
        
		// The clone ends up exactly at the antler's position.
		clone.transform.position = wanted;
        
		clone.renderer.sharedMaterial = fishScript.thisScript.fishBloodyMat;
		
		// Moves the antler along its up axis, so the next clone placed there sits 0.015 higher.
		antler.position = antler.position + antler.up * 0.015f;
		
        clone.transform.parent = moose.helmet;
        
		if (_setup.bloodEnabled) {
			Vector3 screen = _setup.cam.WorldToScreenPoint(trans.position - antler.up * 0.1f);
			screen.z -= 0.25f;
			moose.splat_03.transform.position = _setup.cam.ScreenToWorldPoint(screen);
			
			// The integer range emits 20 to 24 particles.
			moose.splat_03.Emit(UnityEngine.Random.Range(20, 25));
		}
		
		currentAction = fishAction_attack.getNew(this);
		(currentAction as fishAction_attack).resetPosition();
	}
	
	/// <summary>
	/// One instantiated object carries both the skinned body and an added eyeball mesh, so setType
	/// can switch between them. Each fish gets its own material copies and starts at a random spot
	/// below the water.
	/// </summary>
	public static void newFish() {
        GameObject obj = UnityEngine.Object.Instantiate(fishScript.thisScript.fishGeo) as GameObject;
		fish f = new fish();
		
		f.eyeball = obj.AddComponent<MeshRenderer>();
        fishList.Add(f);
        
		MeshFilter mf = obj.AddComponent<MeshFilter>();
		mf.sharedMesh = fishScript.thisScript.eyeballMesh;
        
		fishList[fishList.Count - 1].eyeball.sharedMaterial = fishScript.thisScript.eyeballMat;
        
		fishList[fishList.Count - 1].coll = obj.collider as SphereCollider;
        fishList[fishList.Count - 1].fishBody = obj.transform.Find("fishGeo").gameObject.GetComponent<SkinnedMeshRenderer>();
		
		fishList[fishList.Count - 1].defaultMat = UnityEngine.Object.Instantiate(fishScript.thisScript.fishMat) as Material;
		fishList[fishList.Count - 1].bloodyMat = UnityEngine.Object.Instantiate(fishScript.thisScript.fishBloodyMat) as Material;
		fishList[fishList.Count - 1].deadMat = UnityEngine.Object.Instantiate(fishScript.thisScript.fishDeadMat) as Material;
		
		fishList[fishList.Count - 1].fishBody.sharedMaterial = fishList[fishList.Count - 1].defaultMat;
		
		// Scale is 0.075 times a value from 0.65 to 1.05.
		obj.transform.localScale = new Vector3(0.075f, 0.075f, 0.075f) * UnityEngine.Random.Range(0.65f, 1.05f);
		obj.transform.parent = fishScript.thisScript.transform;
		fishList[fishList.Count - 1].fishGeo = obj;
		
		fishList[fishList.Count - 1].trans = obj.transform;
		
		obj.animation.Play("swim_01");
		
		fishList[fishList.Count - 1].fishGore1 = obj.transform.Find("fishGore1").gameObject.GetComponent<SkinnedMeshRenderer>();
		fishList[fishList.Count - 1].fishGore2 = obj.transform.Find("fishGore2").gameObject.GetComponent<SkinnedMeshRenderer>();
		fishList[fishList.Count - 1].fishGore3 = obj.transform.Find("fishGore3").gameObject.GetComponent<SkinnedMeshRenderer>();
		fishList[fishList.Count - 1].fishGore4 = obj.transform.Find("fishGore4").gameObject.GetComponent<SkinnedMeshRenderer>();
        
		fishList[fishList.Count - 1].fishGore1.enabled = false;
		fishList[fishList.Count - 1].fishGore2.enabled = false;
		fishList[fishList.Count - 1].fishGore3.enabled = false;
		fishList[fishList.Count - 1].fishGore4.enabled = false;
        
		fishList[fishList.Count - 1].fishGore1.sharedMaterial = fishScript.thisScript.fishGoreMat;
		fishList[fishList.Count - 1].fishGore2.sharedMaterial = fishScript.thisScript.fishGoreMat;
		fishList[fishList.Count - 1].fishGore3.sharedMaterial = fishScript.thisScript.fishGoreMat;
		fishList[fishList.Count - 1].fishGore4.sharedMaterial = fishScript.thisScript.fishGoreMat;
		
		// The gore bone is found by a fixed child path. A missing link throws at the next
		// .transform.
		fishList[fishList.Count - 1].goreBone = obj.transform.Find("Point001").transform.Find("Bone009").transform.Find("goreBone1");
		
		obj.transform.position = new Vector3(UnityEngine.Random.Range(-1f, 0.7f), UnityEngine.Random.Range(-0.85f, -0.5f), UnityEngine.Random.Range(-0.165f, -0.325f));
	}
	
    /// <summary>
    /// A fixed seed makes fish scales and positions the same on every run. The first five fish are
    /// made active, so totalFish must be at least 5.
    /// </summary>
    public static void setup() {
        fishScript.thisScript = GameObject.Find("_fish").GetComponent<fishScript>();
        
		// startAttack later reseeds from the clock, so randomness during play is not repeated.
		UnityEngine.Random.seed = 12345;
		
        for (int i = 0; i < totalFish; i++) {
			fishAction_attack.pool.Add(new fishAction_attack());
			fishAction_eyeball.pool.Add(new fishAction_eyeball());
			fishAction_idle.pool.Add(new fishAction_idle());
			fishAction_impale.pool.Add(new fishAction_impale());
			fishAction_throw.pool.Add(new fishAction_throw());
			
            fish.newFish();
        }
		
		for (int i = 0; i < 5; i++) {
			activeFish.Add(fishList[i]);
		}
    }
    
	public void update() {
		// From the gameUI2 state on, a fish without an action gets a new attacker.
		if (_setup.state >= setupState.gameUI2 && currentAction == null) {
			currentAction = fishAction_attack.getNew(this);
			(currentAction as fishAction_attack).resetPosition();
		}
		
		if (currentAction != null) {
			currentAction.update();
		}
    }
	
	/// <summary>
	/// Colors the debug boxes: box1 shows whether any touch is down, box3 whether any touch hit a
	/// fish. box2 is only ever set to red here.
	/// </summary>
	public static void processInput() {
		int cut = 0;
		
		if (!control.isTouching()) {
			inputDebug.box1.color = Color.red;
			inputDebug.box2.color = Color.red;
			inputDebug.box3.color = Color.red;
		}
		else {
			inputDebug.box1.color = Color.green;
		}
		
		for (int i = 0; i < control.thisScript.activeTouches.Count; i++) {
			int count = 0;
			
			for (int j = 0; j < activeFish.Count; j++) {
				// Each touch counts at most two fish. Once two are counted, checkTouchingFish is
				// no longer called for that touch.
				if (count < 2 && control.thisScript.activeTouches[i].checkTouchingFish(activeFish[j])) {
					count++;
					
					cut++;
				}
			}
		}
		
		if (cut > 0) {
			inputDebug.box3.color = Color.green;
		}
	}
	
    /// <summary>
    /// Only fishList[0] stays active. Staged adding starts at index 1.
    /// </summary>
    public static void startAttack() {
		UnityEngine.Random.seed = (int)(Time.realtimeSinceStartup * 10000f);
		
		attackFishCount = 1;
		
		activeFish.Clear();
		activeFish.Add(fishList[0]);
		fishList[0].setType(fishType.fish);
    }
    
    public static void updateFish() {
		if (addAllFish >= 0) {
			addAllFish++;
			
			// Starting from 0, the counter reaches 5 on the fifth call and adds fishList[1], then
			// fishList[2] at 10. At 100 with 20 fish, the index 20 is out of range and adding
			// stops.
			if (addAllFish % 5 == 0) {
				int fishInx = addAllFish / 5;
				
				if (fishInx < fishList.Count) {
					JMProfiler.Begin("addFish");
					
					if (!activeFish.Contains(fishList[fishInx])) {
						activeFish.Add(fishList[fishInx]);
						fishList[fishInx].setType(fishType.fish);
						
						scoreCounter.fishCount++;
					}
					
					JMProfiler.End();
				}
				else {
					addAllFish = -1;
				}
			}
		}
		
		for (int i = 0; i < fishList.Count; i++) {
			if (activeFish.Contains(fishList[i])) {
				JMProfiler.Begin("individual updateFish");
				
					fishList[i].update();
					
				JMProfiler.End();
				
				JMProfiler.Begin("flockFish");
				
				// Each pair is visited once. When two flocking fish are closer than 0.075, both
				// move apart by half the overlap: at 0.05 each moves 0.0125, ending 0.075 apart.
				// At exactly zero distance, Normalize yields zero and neither fish moves.
				for (int j = i + 1; j < fishList.Count; j++) {
					if (fishList[j].flock && fishList[i].flock) {
						Vector3 diff = fishList[i].trans.position - fishList[j].trans.position;
						float mag = diff.magnitude;
						
						if (mag < 0.075f) {
							diff.Normalize();
							
							fishList[j].trans.position += diff * (mag - 0.075f) * 0.5f;
							fishList[i].trans.position -= diff * (mag - 0.075f) * 0.5f;
						}
					}
				}
				
				JMProfiler.End();
			}
			else {
				// Inactive fish are parked far below the scene and their actions recycled on every
				// call.
				fishList[i].trans.position = new Vector3(0f, -100f, 0f);
				
				fishAction.recycle(fishList[i]);
			}
		}
	}
}
