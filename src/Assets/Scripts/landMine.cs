/*
 * A mine that sits at a fixed origin and, when exploded, sets off the panic sequence: attack
 * music, a blast sound, an explosion at the mine, camera shake, thrown fish, bites on the moose's
 * lowest vertices and five splashes. It then returns to its origin. The constructor clones the
 * mine prefab and moose's electricity emitter, and parents the emitter to the mine at zero offset.
 * It needs _setup.thisScript and moose.electricity to exist first.
 */
using UnityEngine;  
using System;

public class landMine {
	public Transform geo;
	public Renderer renderer;
	
	public float origX, origY;
	public bool active;
	public bool floating;
	
	public float lastSoundTime;
	
	public ParticleEmitter electricity;
	
	public landMine(GameObject lmine, float x, float y){
		geo = (GameObject.Instantiate(lmine) as GameObject).transform;
		renderer = geo.transform.Find("landmine_geo").renderer;
		renderer.sharedMaterial = _setup.thisScript.envMat;
		origX = x;
		origY = y;
		electricity = (GameObject.Instantiate(moose.electricity.transform.gameObject) as GameObject).particleEmitter;
		electricity.transform.parent = geo;
		electricity.transform.localPosition = Vector3.zero;
		reset();
		// reset turns the renderer on, so it is turned off afterwards to leave a new mine hidden.
		renderer.enabled = false;
	}
	
	public void explode(){
		playAudio.thisScript.attackTheme.playRandomStart();
		// Volume is forced to the maximum only when music is enabled, so a muted game stays
		// silent.
		if(playAudio.musicEnabled){
			playAudio.thisScript.attackTheme.myMaxVol = playAudio.thisScript.attackTheme.maxVol;
			playAudio.thisScript.attackTheme.src.volume = playAudio.thisScript.attackTheme.maxVol;
		}
		playAudio.playENV(playAudio.thisScript.hat_magnet_explode);
		moose.electricity.pe.ClearParticles();
		Vector3 pos = geo.position;
		pos.z = 0.1f;
		moose.explosion.transform.position = pos;
		moose.explosion.Emit();
		// Escalates to panic only from states declared before mooseSwimming_happy in setupState.
		if(_setup.state < setupState.mooseSwimming_happy){
			_setup.state = setupState.mooseSwimming_panic;
			playAudio.thisScript.hippoPain.playClip();
		}
		_setup.camShake = 1.5f;
		for(int i = 0; i < fish.activeFish.Count; i++){
			// Only fish below the waterline (y < 0) are disabled, bonked and thrown downward.
			if(fish.activeFish[i].trans.position.y < 0){
				fish.activeFish[i].disable();
				fish.activeFish[i].currentAction = fishAction_throw.getNew(fish.activeFish[i], Vector3.zero, -2);
				fish.activeFish[i].bonk();
				((fishAction_throw)fish.activeFish[i].currentAction).goingUp = false;
				((fishAction_throw)fish.activeFish[i].currentAction).velocity = new Vector3(UnityEngine.Random.Range(-0.015f, 0.015f), -0.05f, 0f) * 0.05f;
			}
		}
		for(int i = 0; i < moose.mooseVerts.Length; i++){
			// Vertices below -0.075 are bitten; Range(0, 2) returns 0 or 1, so each has a 1 in 2
			// chance of a splat as well.
			if(moose.mooseVerts[i].vert.y < -0.075){
				if(UnityEngine.Random.Range(0, 2) == 0){
					moose.splat_04.transform.position = moose.mooseVerts[i].vert + UnityEngine.Random.onUnitSphere * 0.065f;
					moose.splat_04.Emit();
				}
				moose.addBiteSimple(i);
			}
		}
		for(int i = 0; i < 5; i++){
			_setup.mooseSplash(_setup.mooseBody.position.x + UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-2.5f, 2.5f), true);
		}
		// The mine goes back to its origin, visible and inactive, so it can be used again.
		reset();
	}
	public void reset(){
		geo.position = new Vector3(origX, origY, -0.1f);
		renderer.enabled = true;
		active = false;
		floating = false;
	}
}
