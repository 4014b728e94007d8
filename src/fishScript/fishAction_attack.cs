/*
 * Drives one fish through a full attack on the moose, as a per-frame state machine in update().
 * The fish picks a point below the water surface near the moose, steers there, and waits a
 * hat-dependent time. It then closes on a free bite vertex, holds the bite, and rips a chunk that
 * trails a gore strand. Finally it swims off and starts over. Instances are pooled: getNew takes
 * the last pooled instance and binds it to a fish, and recycle restores every field to its
 * declared default before returning it to the pool.
 */
using UnityEngine;

public class fishAction_attack : fishAction {
	
	/// <summary>
	/// Current phase of the attack; update() reads it each frame, and setting it picks the branch
	/// taken from the next frame on.
	/// </summary>
	public fishAttack	state = fishAttack.pickStartPos;
	/// <summary>
	/// startPos is an offset from the moose body while picking and approaching, but holds a world
	/// position from the rip onward. startingPos is the clamped waypoint used only while leaving
	/// the mouth.
	/// </summary>
	public Vector3		startPos, startingPos;
	private Vector3		rotTarget;
	private float 		attackSpeed = 0.15f;
	private float		biteSpeed;
	/// <summary>
	/// Index into moose.mooseVerts of the vertex being bitten, or -1 for none.
	/// </summary>
	public int 			biteVert = -1;
	public int			mooseGoreInx = -1;
	/// <summary>
	/// Timestamp for waits: while approaching it is refreshed every frame the fish is out of range,
	/// so Time.time - time counts time spent in range; during the hold it marks when the bite
	/// landed.
	/// </summary>
	private float		time;
	private bool		biteQueued;
	/// <summary>
	/// Latches true once the fish first comes within 0.0125 of its target, so later drift does not
	/// restart the bite wait.
	/// </summary>
	private bool		withinRange;
	/// <summary>
	/// Position advanced by the same velocity as the transform; the range and arrival checks use it
	/// instead of the transform position.
	/// </summary>
	private Vector3 	nonFlockedPos;
	private float		goreStringScale;
	
	public int			subState;
	public float		dieMatVal = 1;
	public Vector3		randVec;
	
	public static System.Collections.Generic.List<fishAction> pool = new System.Collections.Generic.List<fishAction>();
	
	/// <summary>
	/// Takes the last entry of the pool after calling recycle(f); an empty pool at that point would
	/// make pool[inx] throw.
	/// </summary>
	public static fishAction getNew(fish f) {
		recycle(f);
		int inx = pool.Count - 1;
		fishAction temp = pool[inx];
		pool.RemoveAt(inx);
		(temp as fishAction_attack).init(f);
		return temp;
	}
	
	/// <summary>
	/// Every assignment here must match the field's initializer, so a pooled instance behaves like
	/// a new one when reused.
	/// </summary>
	public override void recycle() {
		thisFish = null;
		initialized = false;
		state = fishAttack.pickStartPos;
		startPos = Vector3.zero;
		startingPos = Vector3.zero;
		rotTarget = Vector3.zero;
		attackSpeed = 0.15f;
		biteSpeed = 0f;
		time = 0f;
		biteVert = -1;
		biteQueued = false;
		withinRange = false;
		nonFlockedPos = Vector3.zero;
		mooseGoreInx = -1;
		goreStringScale = 0f;
		dieMatVal = 1f;
		subState = 0;
		randVec = Vector3.zero;
		
		pool.Add(this);
	}
	
	/// <summary>
	/// Detaches the fish from any parent so the world-space position writes in update() are not
	/// offset by a parent transform.
	/// </summary>
	public void init(fish f) {
		thisFish = f;
		thisFish.trans.parent = null;
	}
	
	//moves fish out of water level
	public void resetPosition() {
		thisFish.fishBody.sharedMaterial = thisFish.defaultMat;
        // Base scale 0.075 times a random factor of 0.85 to 1.05, so uniform scale runs from about
        // 0.064 to 0.079.
        thisFish.trans.localScale = new Vector3(0.075f, 0.075f, 0.075f) * Random.Range(0.85f, 1.05f);
		Vector3 tempV = Vector3.zero;
		for (int i=0; i<1; i++) {
			float minY = -0.615f;
			if (_setup.state == setupState.mooseSacrifice) {
				minY = -0.8f;
			}
			if (moose.currentHat.type == hatType.time) {
				minY = -0.8f;
			}
			// Random x within 0.75 of the moose, at a fixed depth and z of -0.15.
			tempV = new Vector3(_setup.mooseBody.transform.position.x + Random.Range(-0.75f, 0.75f),
				minY,
				-0.15f);
			
			float tempF = 0f;
			// Probes just left and right of the point; when atWaterEdge reports a hit, x is moved
			// to the returned tempF, shifted up to 0.5 away from that side.
			if (atWaterEdge(tempV.x-0.05f, tempV.y, -1000f, ref tempF)) {
				tempV.x = tempF + Random.Range(0f, 0.5f);
			}
			if (atWaterEdge(tempV.x+0.05f, tempV.y, 1000f, ref tempF)) {
				tempV.x = tempF - Random.Range(0f, 0.5f);
			}
		}
		thisFish.trans.position = tempV;
		
		state = fishAttack.pickStartPos;
	}

	/// <summary>
	/// Produces one candidate start offset; resetStartPos calls it repeatedly until one passes. A
	/// rejected candidate is marked by pushing y to 100, which the later clamp turns into -0.115,
	/// still above the -0.15 cutoff, so the caller retries.
	/// </summary>
	public void getStartPos() {
		JMProfiler.Begin("getStartPos_function");

		JMProfiler.Begin("setMat");

		thisFish.fishBody.sharedMaterial.color = Color.white;
		
		JMProfiler.End();

		JMProfiler.Begin("getPos");

		Vector3 mooseViewPos = _setup.cam.WorldToViewportPoint( _setup.mooseBody.position );
        // Random point in the middle 70% of screen width and lower-middle part of the height,
        // projected at the moose's depth so it lands in the moose's plane.
        Vector3 temp = new Vector3(Random.Range(0.15f, 0.85f),
			Random.Range(0.15f, 0.65f),
			mooseViewPos.z);
        startPos = _setup.cam.ViewportToWorldPoint(temp);
		
		JMProfiler.End();

		JMProfiler.Begin("pos_modifiers");
		
		float tempF = Vector3.Distance(_setup.mooseBody.position, startPos);
		// Rejects points within 0.25 of the moose, and points farther than 0.8 that are also below
		// the moose.
		if (tempF < 0.25) {
			startPos.y = 100f;
		}
		else if (tempF > 0.8) {
			if (_setup.mooseBody.position.y > startPos.y) {
				startPos.y = 100f;
			}
		}
		float f = 0f;
		if (atWaterEdge(startPos.x-0.05f, startPos.y, -1000f, ref f)) {
			startPos.y = 100f;
		}
		if (atWaterEdge(startPos.x+0.05f, startPos.y, 1000f, ref f)) {
			startPos.y = 100f;
		}
		// Keeps the point at or below y = -0.115; a rejection marker of 100 becomes -0.115 here.
		startPos.y = Mathf.Min(startPos.y, -0.115f);
		
		JMProfiler.End();

		// Depth is reset after the viewport projection; when the moose is dead, fish spread over z
		// from -0.4 to -0.1.
		startPos.z = -0.15f;	//NEED THIS!
		if (_setup.state == setupState.mooseDead) {
			startPos.z = Random.Range(-0.4f, -0.1f);
		}
		
		//for practice mode
		if (_setup.state == setupState.mooseSwimmingPracticeStart) {
			// Practice mode uses a fixed world point, which the next line turns into an offset
			// like the others.
			startPos = new Vector3(0.4f, -0.3f, -0.15f);
		}

		// Stored relative to the moose body, so the target follows the moose as it moves.
		startPos = startPos - _setup.mooseBody.position;

		JMProfiler.End();
	}
	
	/// <summary>
	/// Hides all four gore pieces, then calls getStartPos until the point lies below world y =
	/// -0.15. Example: a candidate rejected with y = 100 is clamped to -0.115, and -0.115 &gt;
	/// -0.15, so the loop tries again.
	/// </summary>
	public void resetStartPos() {
		JMProfiler.Begin("resetStartPos");

		thisFish.fishGore1.enabled = false;
		thisFish.fishGore2.enabled = false;
		thisFish.fishGore3.enabled = false;
		thisFish.fishGore4.enabled = false;
		
		//start offscreen so this loop doesn't end prematurely
		startPos = new Vector3(-100f, 100f, 0f);
		
		int count = 0;
		
		JMProfiler.Begin("while_loop");
		while ((_setup.mooseBody.transform.position+startPos).y > -0.15f) {
			getStartPos();
			count++;
			// After 26 tries it returns and keeps the last candidate. The two End calls balance
			// the two open Begin calls, which the normal exit also closes.
			if (count > 25) {
				JMProfiler.End();
				JMProfiler.End();
				return; //prevent infinite loops
			}
		}
		JMProfiler.End();

		JMProfiler.End();
	}
	
	public override void update() {
		JMProfiler.Begin("updatefish_attack");

		thisFish.canBeKilled = true;
		thisFish.flock = false;

		Vector3 rotV = Vector3.zero;
		
		//this state happens when a new chunk is created under a fish
		if (state == fishAttack.getOutOfMouth) {
			thisFish.flock = true;
			
			if (subState == 0) {
				resetStartPos();
				biteVert = -1;		// -1 = no vert
				biteQueued = false;
				withinRange = false;
				float angle = Random.Range(0f, 0.9999f)*Mathf.PI*2f;
				randVec = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f);
				randVec *= 0.1f;
				subState = 10;
				nonFlockedPos = thisFish.trans.position;
				time = Time.time + Random.Range(0.15f, 0.35f);
				attackSpeed = 0.12f * Random.Range(0.9f, 1.25f);
				
				Vector3 targetV = new Vector3(0f, -0.4f, -0.45f);
				startingPos = startPos;
				float range = 0.1f;
				// Clamps x and y to within 0.1 of targetV. Example: startPos.x = 0.35 becomes 0.1,
				// and y = -0.7 becomes -0.5.
				if (startingPos.x > targetV.x+range) {
					startingPos.x = targetV.x+range;
				}
				if (startingPos.y > targetV.y+range) {
					startingPos.y = targetV.y+range;
				}
				if (startingPos.x < targetV.x-range) {
					startingPos.x = targetV.x-range;
				}
				if (startingPos.y < targetV.y-range) {
					startingPos.y = targetV.y-range;
				}
				startingPos.z = targetV.z;
			}
			else if (subState == 10) {
				thisFish.trans.position = Vector3.MoveTowards(thisFish.trans.position, startingPos, Time.deltaTime * 0.65f);
				float dist = Vector3.Distance(thisFish.trans.position, startingPos);
				if (dist < 0.025f) {
					state = fishAttack.gotoStartPos;
					attackSpeed = 0.115f * Random.Range(0.9f, 1.25f);
					nonFlockedPos = thisFish.trans.position;
				}
				
				// Faces the fish toward the start offset, with depth and height damped so the turn
				// stays mostly horizontal.
				rotTarget = startPos - thisFish.trans.position;
				rotTarget.z *= 0.25f;
        		rotTarget.y *= 0.75f;
				rotV = rotTarget.normalized;
				thisFish.velocity = Vector3.zero;
			}
		}
		
		if (state == fishAttack.pickStartPos) {

			JMProfiler.Begin("pickstartpos");

			// resetStartPos runs here, but the next branches are in the same else-if chain, so the
			// approach only begins on the next frame.
			resetStartPos();
			
			state = fishAttack.gotoStartPos;
			
			// Only the x part of rotTarget is used later, to face left or right while the fish is
			// still far away.
			rotTarget = _setup.mooseBody.transform.position - thisFish.trans.position;
			attackSpeed = 0.115f * Random.Range(0.9f, 1.25f) * thisFish.speedMult();
			biteVert = -1;		// -1 = no vert
			thisFish.trans.animation.CrossFade("swim_fast", 0.35f);
			biteQueued = false;
			withinRange = false;
			nonFlockedPos = thisFish.trans.position;

			JMProfiler.End();
		}
		//*********** main state 1
		else if (state == fishAttack.gotoStartPos) {
			JMProfiler.Begin("gotoStartPos");

			JMProfiler.Begin("init");

			//NEW: bubbles
			if (Random.Range(0, 4) == 0 && _setup.bubblesEnabled) {
				moose.bubbles.transform.position = thisFish.goreBone.position;
				moose.bubbles.Emit(Random.Range(0, 2));
			}
		
			thisFish.flock = true;
			// Checks both sides at the target; on a hit the state is set back to pickStartPos, but
			// the rest of this branch still runs this frame.
			if (atWaterEdge(_setup.mooseBody.position.x+startPos.x, _setup.mooseBody.position.y+startPos.y, -10f) ||
					atWaterEdge(_setup.mooseBody.position.x+startPos.x, _setup.mooseBody.position.y+startPos.y, 10f)) {
				state = fishAttack.pickStartPos;
			}
			
			Vector3 dir = (_setup.mooseBody.position + startPos) - nonFlockedPos;
			// Velocity eases 12.5% per frame toward the full target offset and is capped at
			// attackSpeed; the position then moves by attackSpeed times that velocity.
			thisFish.velocity = Vector3.Lerp(thisFish.velocity, dir, 0.125f);
			thisFish.velocity = Vector3.ClampMagnitude(thisFish.velocity, attackSpeed);
			// While the moose leaves the water the transform stays put, although nonFlockedPos
			// below still advances.
			if (_setup.state != setupState.mooseExitWater) {
				thisFish.trans.position = 
					Vector3.Lerp(thisFish.trans.position,
						thisFish.trans.position + thisFish.velocity,
						attackSpeed);
			}

			JMProfiler.End();

			nonFlockedPos = Vector3.Lerp(nonFlockedPos, nonFlockedPos + thisFish.velocity, attackSpeed);
			
			JMProfiler.Begin("dobite");
			
			float dist = Vector3.Distance(nonFlockedPos, _setup.mooseBody.position + startPos);
			if (dist < 0.0125f || withinRange) {
				withinRange = true;
				
				//bite anim, wait a bit for bite anim
				if (moose.currentHat.type != hatType.practice &&
						Time.time - time > moose.currentHat.attackWait(thisFish.arrInx) * thisFish.waitMult() - (thisFish.trans.animation["anticipate_bite"].length + 0.075f) &&
						!biteQueued) {
					//growl
					if ((fish.activeFish.Count < 3 && moose.biteCount <= 0) || Random.Range(0, 3) == 1) {
						playAudio.thisScript.fish_growls.playClip(Random.Range(0.35f, 0.6f) * _setup.mooseYVol);
					}
					
					//surprise
					if (moose.biteCount <= 0) {
						playAudio.thisScript.fish_surprises.playClip(Random.Range(0.75f, 1f) * _setup.mooseYVol);
					}
					else if (Random.Range(0, 3) == 1) {
						playAudio.thisScript.fish_surprises.playClip(Random.Range(0.5f, 0.75f) * _setup.mooseYVol);
					}

					thisFish.trans.animation.Rewind("bite_open2");
					thisFish.trans.animation.Rewind("anticipate_bite");
					thisFish.trans.animation.CrossFade("anticipate_bite", 0.15f);
					
					JMProfiler.Begin("crossfadequeue");
					thisFish.trans.animation.CrossFadeQueued("bite_open2", 0.025f);
					JMProfiler.End();

					biteQueued = true;
				}
				// Once the full wait has passed, a practice hat releases any claimed vertex and
				// restarts the approach instead of biting.
				if (Time.time - time > moose.currentHat.attackWait(thisFish.arrInx) * thisFish.waitMult()) {
					//NEW fix for bug with multiple fish biting verts, one of them stays "bitten"
					if (moose.currentHat.type == hatType.practice) {
						if (biteVert >= 0) {
							moose.mooseVerts[biteVert].bitten = false;
							biteVert = -1;
						}
						time = Time.time;
						state = fishAttack.pickStartPos;
					}
					else {
						state = fishAttack.biteMoose;
					}
				}
			}
			else {
				time = Time.time;
				thisFish.trans.animation.Rewind("anticipate_bite");
				thisFish.trans.animation.Play("swim_fast");
			}

			JMProfiler.End();
			
			JMProfiler.Begin("getbitepos");
			//set rotation
			
			//NEW: check if fish should turn to bite forehead
			if (dist < 0.125f) {
				if (biteVert == -1) {	// -1 is no vert
					biteVert = moose.getNearestBitePos(thisFish.trans.position);
					//no free space; move on (unless practice)
					if (biteVert < 0 && moose.currentHat.type != hatType.practice) {
						state = fishAttack.pickStartPos;
						JMProfiler.End();
						JMProfiler.End();
						return;
					}
				}
				if (biteVert >= 0) {
					rotV =
						(moose.mooseVerts[biteVert].vert
						- thisFish.trans.position).normalized;
				}
				else {
					rotV = ((_setup.mooseBody.transform.position)
							- thisFish.trans.position).normalized;
				}
			}
			else {
				rotV = new Vector3(rotTarget.x, 0f, 0f).normalized;
			}
			
			JMProfiler.End();

			// Seed value for biteMoose, where it grows 1.5 times per frame up to attackSpeed.
			// Example: after 10 frames it is about 0.0058, and the step moved is a quarter of
			// that.
			biteSpeed = 0.0001f;

			JMProfiler.End();
		}
		else if (state == fishAttack.biteMoose) {


			JMProfiler.Begin("bitemoose");
			//NEW: when moose can bite (after map boo and fish appears)
			if (_setup.state == setupState.mooseExitWater) {
				state = fishAttack.pickStartPos;
				JMProfiler.End();
				return;
			}

			
			thisFish.canBeKilled = false;
			biteSpeed *= 1.5f;
			biteSpeed = Mathf.Min(biteSpeed, attackSpeed);
			// The bite point sits 0.025 beyond the vertex, measured along the line from a point
			// offset (0, 0.15, -0.15) from the body, so the fish closes slightly past the vertex.
			Vector3 bodyV = _setup.mooseBody.transform.position + new Vector3(0f, 0.15f, -0.15f);
			Vector3 bodyBiteDir = (moose.mooseVerts[biteVert].vert - bodyV).normalized * 0.025f;
			Vector3 biteV = moose.mooseVerts[biteVert].vert + bodyBiteDir;
			
			thisFish.trans.position =
				Vector3.MoveTowards(thisFish.trans.position,
					biteV,
					biteSpeed * 0.25f);
			
			//NEW:bubbles
			if (Random.Range(0, 4) == 0 && _setup.bubblesEnabled) {
				moose.bubbles.transform.position = thisFish.goreBone.position;
				moose.bubbles.Emit(Random.Range(0, 5));
			}
			
			//at target area
			if (Vector3.Distance(thisFish.trans.position,
					biteV) < 0.025f) {
				state = fishAttack.biteHold;
				
				//NEW:
				moose.currentHat.fishBite();
				
				time = Time.time;
				
				achievements.registerBite();
			
				//audio
				if (moose.biteCount <= 0) {
					playAudio.thisScript.fish_chomps.playClip(Random.Range(1f, 1.15f) * _setup.mooseYVol);
					playAudio.thisScript.fish_bites.playClip(Random.Range(0.6f, 0.7f) * _setup.mooseYVol);
					playAudio.thisScript.fish_slaps.playClip(Random.Range(0.9f, 1.1f) * _setup.mooseYVol);
					
					//NEW:
					moose.stars_04.transform.position = thisFish.trans.position;
					moose.stars_04.Emit();
				}
				else {
					playAudio.thisScript.fish_chomps.playClip(Random.Range(0.35f, 0.5f) * _setup.mooseYVol);
					playAudio.thisScript.fish_bites.playClip(Random.Range(0.35f, 0.5f) * _setup.mooseYVol);
					playAudio.thisScript.fish_slaps.playClip(Random.Range(0.6f, 0.75f) * _setup.mooseYVol);
				}
				
				thisFish.trans.animation.Rewind("bite_close");
				thisFish.trans.animation.Play("bite_close");
				thisFish.trans.animation.CrossFadeQueued("bite_shake", 0.1f);
			}
			
			rotV = (bodyV - thisFish.trans.position).normalized;
			
			JMProfiler.End();
		}
		else if (state == fishAttack.biteHold) {


			JMProfiler.Begin("bitehold");
			// The body offset here has no 0.15 lift, unlike in biteMoose; the 100-unit step snaps
			// the fish to the bite point every frame.
			Vector3 bodyV = _setup.mooseBody.transform.position + new Vector3(0f, 0f, -0.15f);
			Vector3 bodyBiteDir = (moose.mooseVerts[biteVert].vert - bodyV).normalized * 0.025f;
			Vector3 biteV = moose.mooseVerts[biteVert].vert + bodyBiteDir;

			thisFish.trans.position =
				Vector3.MoveTowards(thisFish.trans.position,
					biteV,
					100f);

			
			// From 15% of the hold time until the rip, this block runs every frame. The first
			// pass, with the game state below loser, makes the moose jerk and sets
			// mooseSwimming_worried; later passes then take the else-if and refresh _setup.time.
			if (Time.time - time > moose.currentHat.holdTime() * 0.15 * thisFish.waitMult()) {
				if (_setup.state != setupState.mooseSacrifice) {
					playAudio.thisScript.attackTheme.playRandomStart();
					if (_setup.state == setupState.mooseSwimming || _setup.state == setupState.mooseSwimming_worried) {
						if (playAudio.musicEnabled) {
							playAudio.thisScript.attackTheme.src.volume = playAudio.thisScript.attackTheme.maxVol;
						}
					}
				}
				//state until actual fish attack music happens (for narrator and such)
				if (_setup.state < setupState.loser) {
					_setup.mooseTrans.animation.Rewind("bite_jerk");
					_setup.mooseTrans.animation.CrossFade("bite_jerk", 0.15f);
					_setup.mooseTrans.animation.CrossFadeQueued("swim_worried", 0.25f);
					_setup.state = setupState.mooseSwimming_worried;
	
					playAudio.thisScript.hippoWorried.playClip(0.75f);
				}
				else if (_setup.state == setupState.mooseSwimming_worried) {
					_setup.time = Time.time;
				}
			}
			
			// At the full hold time the chunk is torn off; the state changes to ripChunk, so this
			// block runs once per bite.
			if (Time.time - time > moose.currentHat.holdTime() * thisFish.waitMult()) {
				moose.splat_04.transform.position = thisFish.trans.position + new Vector3(0f, 0f, 0.0125f);
				moose.splat_04.Emit();
				
				//prevent fish schooling up when theres a bunch
				fish.addAllFish = 0;
				if (!fish.frenzied) {
					fish.frenzied = true;
					fish.frenzy();
				}
				
				state = fishAttack.ripChunk;
		
				//audio
				if (moose.biteCount <= 0) {
					playAudio.thisScript.fish_bites.playClip(0.9f * _setup.mooseYVol);
					playAudio.thisScript.fish_tears.playClip(0.75f * _setup.mooseYVol);
					if (_setup.state != setupState.mooseSacrifice) {
						playAudio.thisScript.hippoPain.playClip();
					}
				}
				else {
					playAudio.thisScript.fish_tears.playClip(0.4f * _setup.mooseYVol);
				}

				// The returned size picks the gore piece shown on the fish: 0 shows one of four at
				// random, 1 shows piece 3 or 4, and any other value shows none.
				int addedSize = moose.addBiteSimple(biteVert);
				
				//calc start pos
				Vector3 temp = thisFish.trans.position - (_setup.mooseBody.transform.position + new Vector3(0f, 0.05f, 0f));
				temp[2] = 0f;
				temp.Normalize();
				//****************
				temp = moose.mooseVerts[biteVert].normal;
				temp.z *= 0.2f;
				temp.Normalize();
				temp *= 0.175f;
				startPos = moose.mooseVerts[biteVert].vert + temp;
				// Keeps the retreat point at or below y = -0.1.
				startPos.y = Mathf.Min(-0.1f, startPos.y);
				
				thisFish.trans.animation.Rewind("bite_rip");
				thisFish.trans.animation.Play("bite_rip");
				// Claims one of the shared gore strand objects for ripChunk to stretch.
				mooseGoreInx = Random.Range(0, moose.mooseGoreGOs.Count);
				goreStringScale = Random.Range(0.9f, 1.35f);
				

				if (_setup.goreDebrisEnabled) {
					Vector3 tempV = thisFish.trans.position;
					tempV[2] = Random.Range(-0.125f, 0f);
					moose.goreDebris.transform.position = tempV;
					moose.goreDebris.Emit(Random.Range(3, 12));
				}
				if (_setup.bloodEnabled) {
					moose.splat_01.transform.position = thisFish.trans.position;
					moose.splat_01.pe.minEnergy = 1f;
					moose.splat_01.pe.maxEnergy = 4f;
					moose.splat_01.pe.minSize = 0.025f;
					moose.splat_01.pe.maxSize = 0.1f;
					moose.splat_01.Emit(Random.Range(20, 40));
				}
				
				thisFish.fishBody.sharedMaterial = thisFish.bloodyMat;
				
				if (addedSize == 0) {
					int inx = Random.Range(0, 4);
					if (inx == 0) {
						thisFish.fishGore1.enabled = true;
					}
					else if (inx == 1) {
						thisFish.fishGore2.enabled = true;
					}
					else if (inx == 2) {
						thisFish.fishGore3.enabled = true;
					}
					else if (inx == 3) {
						thisFish.fishGore4.enabled = true;
					}
				}
				else if (addedSize == 1) {
					if (Random.Range(0, 2) == 0) {
						thisFish.fishGore3.enabled = true;
					}
					else {
						thisFish.fishGore4.enabled = true;
					}
				}
			}
			
			rotV = -moose.mooseVerts[biteVert].normal;
				
			JMProfiler.End();
		}
		else if (state == fishAttack.ripChunk) {

			JMProfiler.Begin("ripchunk");
			thisFish.flock = true;
			
			//NEW:bubbles
			if (Random.Range(0, 4) == 0 && _setup.bubblesEnabled) {
				moose.bubbles.transform.position = thisFish.goreBone.position;
				moose.bubbles.Emit(Random.Range(0, 3));
			}
		
			thisFish.trans.position = 
				Vector3.Lerp(thisFish.trans.position,
					startPos,
					attackSpeed);
			nonFlockedPos = 
				Vector3.Lerp(nonFlockedPos,
					startPos,
					attackSpeed);
			
			// The strand is aimed from the fish's gore bone at the vertex. Its length scales with
			// distance over mooseGoreHeight, and its thickness falls from full at distance 0 to
			// half at mooseGoreHeight. Example: at half the height, thickness is 0.75 of the base.
			Vector3 dir = (moose.mooseVerts[biteVert].vert - thisFish.goreBone.position);
			float height = dir.magnitude;
			//scale threadver1
			moose.mooseGoreGOs[mooseGoreInx].transform.rotation = Quaternion.LookRotation(dir);
			moose.mooseGoreGOs[mooseGoreInx].transform.position = thisFish.goreBone.position;
			////big and fat at start, thin and long at end
			Vector3 tempV = moose.mooseGoreGOs[mooseGoreInx].transform.localScale;
			tempV.z = moose.mooseGoreScale * (height / moose.mooseGoreHeight) * 1.35f;
			tempV.x =
				moose.mooseGoreScale * (0.5f + (1f-(height/moose.mooseGoreHeight))*0.5f) * 1.35f * goreStringScale;
			tempV.y =
				moose.mooseGoreScale * (0.5f + (1f-(height/moose.mooseGoreHeight))*0.5f) * 1.35f * goreStringScale;
			moose.mooseGoreGOs[mooseGoreInx].transform.localScale = tempV;
			
			// Once the tracked position is within 0.035 of the retreat point, the fish swims off
			// toward a random point at y = -1. The strand is parked at y = -100 and released.
			if (Vector3.Distance(nonFlockedPos, startPos) < 0.035f) {
				if (_setup.goreDebrisEnabled) {
					Vector3 tempV2 = thisFish.trans.position;
					tempV2[2] = Random.Range(-0.125f, 0f);
					moose.goreDebris.transform.position = tempV2;
					moose.goreDebris.Emit(Random.Range(0, 3));
				}
				if (_setup.bloodEnabled) {
					moose.splat_01.transform.position = thisFish.trans.position;
					moose.splat_01.pe.minEnergy = 1f;
					moose.splat_01.pe.maxEnergy = 3f;
					moose.splat_01.pe.minSize = 0.02f;
					moose.splat_01.pe.maxSize = 0.05f;
					moose.splat_01.Emit(Random.Range(10, 20));
				}
				
				state = fishAttack.swimAway;
				// Starts the swim-away velocity as a small push away from the retreat point.
				thisFish.velocity = (thisFish.trans.position - startPos) * 0.01f;
				startPos = new Vector3(Random.Range(-0.5f, 0.5f), -1f, 0f);
				thisFish.trans.animation.CrossFade("swim_fast", 0.35f);
				
				//end strand
				moose.mooseGoreGOs[mooseGoreInx].transform.position = new Vector3(0f, -100f, 0f);
				mooseGoreInx = -1;
			}

			JMProfiler.End();
		}
		else if (state == fishAttack.swimAway) {
			JMProfiler.Begin("swimaway");

			if (_setup.goreDebrisEnabled) {
				Vector3 tempV = thisFish.trans.position;
				tempV[2] = Random.Range(-0.125f, 0f);
				moose.goreDebris.transform.position = tempV;
				moose.goreDebris.Emit(Random.Range(0, 2));
			}
			if (_setup.bloodEnabled) {
				moose.splat_01.pe.minEnergy = 0.35f;
				moose.splat_01.pe.maxEnergy = 1f;
				moose.splat_01.transform.position = thisFish.trans.position;
				moose.splat_01.pe.minSize = 0.01f;
				moose.splat_01.pe.maxSize = 0.02f;
				moose.splat_01.Emit(Random.Range(0, 5));
			}
			
			
			//NEW:
			thisFish.flock = true;
			
			//NEW:bubbles
			if (Random.Range(0, 4) == 0 && _setup.bubblesEnabled) {
				moose.bubbles.transform.position = thisFish.goreBone.position;
				moose.bubbles.Emit(Random.Range(0, 2));
			}
		
				// Heading turns very slowly, by a 0.0005 lerp per frame, toward the exit point,
				// and speed is capped at half of attackSpeed.
				thisFish.velocity =
					Vector3.Lerp(thisFish.velocity,
						(startPos - thisFish.trans.position).normalized,
						0.0005f);
				thisFish.velocity = Vector3.ClampMagnitude(thisFish.velocity,
					attackSpeed * 0.5f);
			
			float speed = attackSpeed * 0.1f;
			// Relies on enum order: states from dumping onward move at 0.35 of attackSpeed instead
			// of 0.1.
			if (_setup.state >= setupState.dumping) {
				speed = attackSpeed * 0.35f;
			}
			thisFish.trans.position = 
				Vector3.MoveTowards(thisFish.trans.position,
					thisFish.trans.position + thisFish.velocity,
					speed);
			// Within 0.1 of the exit point, the fish is reset and a new attack begins.
			if (Vector3.Distance(thisFish.trans.position, startPos) < 0.1f) {
				thisFish.reset();
				state = fishAttack.pickStartPos;
			}
			
			// The small fixed z keeps rotV non-zero even when horizontal velocity is zero.
			rotV = new Vector3(thisFish.velocity.x, 0f, 0.0035f).normalized;
			
			JMProfiler.End();
		}
		
		else if (state == fishAttack.scared) {

			JMProfiler.Begin("scared");
			thisFish.trans.animation.CrossFade("swim_fast", 0.35f);
			// Flees toward startPos at a fixed 0.0175 per frame, and is not recycled while the
			// moose is being sacrificed or eaten.
			thisFish.velocity =
					(startPos - thisFish.trans.position).normalized * 0.0175f;
			thisFish.trans.position = 
				Vector3.MoveTowards(thisFish.trans.position,
					thisFish.trans.position + thisFish.velocity,
					attackSpeed);
			if (Vector3.Distance(thisFish.trans.position, startPos) < 0.1f &&
					_setup.state != setupState.mooseSacrifice &&
					_setup.state != setupState.mooseDeadEaten) {
				thisFish.reset();
				state = fishAttack.pickStartPos;
			}
			
			rotV = new Vector3(thisFish.velocity.x, 0f, 0.0035f).normalized;
			
			JMProfiler.End();
		}
		
		JMProfiler.Begin("setrot");

		// A zero rotV leaves the rotation unchanged; otherwise the fish turns 15% of the way
		// toward the target direction each frame.
		if (rotV != Vector3.zero) {
			Quaternion targetRot = Quaternion.LookRotation(rotV, Vector3.up);
			thisFish.trans.rotation = Quaternion.Lerp(thisFish.trans.rotation, targetRot, 0.15f);
		}
		JMProfiler.End();

		JMProfiler.End();		//end updatefish_attack
	}
}
