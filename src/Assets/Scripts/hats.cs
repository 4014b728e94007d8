using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

/// <summary>
/// Holds the hat set, the rivergod scene objects and the rune GUI items in static fields, so other
/// code reaches them through the class rather than an instance; setup must run before any of these
/// fields are used.
/// </summary>
public class hats : MonoBehaviour {
	
	public GameObject hatsGeo;
	public Material hatsMat;
	
	public static hat practiceHat;
	
	public static hat largeHat;
	public static hat medHat;
	public static hat smallHat;
	
	public static hat heliHat;
	
	public static hat clockHat;
	public static hat magnetHat;
	public static hat timeHat;
	
	public static hat turretHat;
	
	public static hat rivergodHat;
	
	public static List<hat> hatList = new List<hat>();
	
	public static hats thisScript;
	
	public static GameObject hGeo;
	
	public static List<GUIItem> runes = new List<GUIItem>();
	
	public static Transform rivergod_root;
	public static GameObject rivergodTentacles;
	public static Transform rivergodMouth;
	public static Transform rivergodThroat;
	public static Transform rivergod;
	public static List<Transform> rivergod_eyes = new List<Transform>();
	public static List<Transform> rivergod_eyeRoots = new List<Transform>();
	public static List<string> rivergod_eyeOpenAnims = new List<string>();
	public static List<bool> rivergod_eyeStates = new List<bool>();
	public static int rivergod_activeEye = 0;
	/// <summary>
	/// Starts as indices 0 to 4, one for each of the five eyes that setup adds to the parallel
	/// rivergod lists.
	/// </summary>
	public static List<int> rivergod_activeEyes = new List<int>() { 0, 1, 2, 3, 4}; // list version just makes things a bit easier
	
	public static float bigWid = 1.0f;
	public static float medWid = 0.85f;
	public static float smWid = 0.7f;
	
	/// <summary>
	/// Scans hatList in order and returns the first hat whose type matches, or null when no entry
	/// has that type.
	/// </summary>
	public static hat getHat( hatType t ) {
		for( int ii = 0; ii < hatList.Count; ii++ ){
			if( hatList[ii].type == t ) return hatList[ii];
		}
		return null;
	}
	
	public void setup(){
		hats.thisScript = this;
		// GameObject.Find only finds active objects and returns null otherwise, so each of these
		// names must be present and active in the scene when setup runs, or the .transform access
		// throws.
		rivergod_root = GameObject.Find("_rivergod").transform;
		rivergod = GameObject.Find("rivergod_01").transform;
		rivergodTentacles = GameObject.Find("tentacles_root_global");
		rivergodMouth = GameObject.Find( "rivergod_mouth" ).transform;
		rivergodThroat = GameObject.Find( "rivergod_throat" ).transform;
		_setup.mooseTrans.animation["moose_tentacle_release"].layer = 20;
		_setup.mooseTrans.animation["moose_tentacle_release"].AddMixingTransform( GameObject.Find("tentacles_root_global").transform );
		
		// Runs for ii = 1 to 5, filling the eye lists in step at index ii-1; each eye_open clip is
		// limited to its own eye root and gets its own layer (21 to 25), so the eyes can open
		// independently.
		for( int ii = 1; ii < 6; ii++ ){
			rivergod_eyes.Add(GameObject.Find( "rivergod_eyeball" + ii ).transform);
			rivergod_eyeRoots.Add(GameObject.Find( "rivergod_eye_root_" + ii ).transform);
			rivergod.animation["eye_open" + ii].AddMixingTransform(rivergod_eyeRoots[ii-1]);
			rivergod.animation["eye_open" + ii].layer = 20 + ii;
			rivergod_eyeOpenAnims.Add("eye_open" + ii);
			rivergod_eyeStates.Add(true);
		}
		
		// Hidden only after every Find above has run, because Find cannot locate objects under an
		// inactive root.
		rivergodTentacles.SetActive(false);
		rivergod_root.gameObject.SetActive(false);
		
		// The hat geometry is parented under the moose hat root before the hat objects are looked
		// up by name.
		hGeo = Instantiate( hatsGeo ) as GameObject;
		hGeo.transform.parent = _setup.mooseHatRoot;
		hGeo.transform.position = Vector3.zero;
		practiceHat = new hat( GameObject.Find("hat_practice_root"), hatType.practice, "practice", "_GUI_hat_practice", bigWid, string.Empty, 1.0f );
		
		largeHat = new hat( GameObject.Find("hat_large_root"), hatType.big, "apple", "_GUI_hat_big", bigWid, string.Empty, 1.0f );
		
		magnetHat = new hat( GameObject.Find("hat_magnet_root"), hatType.magnet, "mango", "_GUI_hat_magnet", bigWid, "hat_magnet", 1.25f );
		medHat = new hat( GameObject.Find("hat_med_root"), hatType.med, "orange", "_GUI_hat_med", medWid, "hat_med", 1.5f );
		
		clockHat = new hat( GameObject.Find("hat_clock_root"), hatType.clock, "pear", "_GUI_hat_clock", medWid, "hat_clock", 1.75f );
		clockHat.animRoot = hGeo;
		
		timeHat = new hat( GameObject.Find("hat_time_root"), hatType.time, "melon", "_GUI_hat_time", medWid, "hat_time", 2.0f );
		timeHat.anim = "time_spin";
		// With speed 0, playing this clip through setActiveHat leaves it frozen at its current
		// time.
		hGeo.animation[timeHat.anim].speed = 0.0f;
		
		smallHat = new hat( GameObject.Find("hat_small_root"), hatType.small, "lemon", "_GUI_hat_sm", smWid, "hat_small", 2.5f );
		
		heliHat = new hat( GameObject.Find("hat_heli_root"), hatType.heli, "kiwi", "_GUI_hat_heli", smWid, "hat_heli", 2.25f );
		heliHat.collDist = 0.075f;
		heliHat.anim = "propellor_spin";
		hGeo.animation[heliHat.anim].speed = 1.25f;
		
		turretHat = new hat( GameObject.Find("hat_turret_root"), hatType.turret, "cantaloupe", "_GUI_hat_turret", smWid, "hat_turret", 3f );
		turretHat.anim = "turret_fire";
		// The turret geometry is switched on just long enough for Find to reach the swivel and
		// pivot and record their starting rotations, then hidden again.
		turretHat.geo.SetActive(true);
		turretHat.swivel = GameObject.Find("hat_turret_swivel").transform;
		turretHat.pivot = GameObject.Find("hat_turret_pivot").transform;
		turretHat.startSwivelQuat = turretHat.swivel.rotation;
		turretHat.startPivotQuat = turretHat.pivot.rotation;
		turretHat.geo.SetActive(false);
		
		rivergodHat = new hat( GameObject.Find("hat_rivergod_root"), hatType.rivergod, "durian", "_GUI_hat_rivergod", smWid, string.Empty, 10.0f );
		
		// Needs hGeo, which is created above, because setActiveHat stops and plays animations on
		// it.
		setActiveHat(largeHat);
		
		// runes
		for(int ii = 1; ii <= 13; ii++ ){
			runes.Add( new GUIItem(GameObject.Find("_GUI_runes" + ii)));
		}
		// Text is enabled on each rune and its children while the rune object stays inactive, so
		// activating a rune later is enough to show it.
		for(int ii = 0; ii < runes.Count; ii++ ){
			runes[ii].guiText.enabled = true;
			runes[ii].transform.gameObject.SetActive(false);
			for(int jj = 0; jj < runes[ii].children.Count; jj++ ){
				runes[ii].children[jj].guiText.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Hides the geometry of every hat in hatList, then shows h, so h is visible even if it is not
	/// in the list. It stops all hGeo animations before playing h's clip, and swaps the scene and
	/// moose fruit meshes to h's mesh. A null h throws at h.geo.
	/// </summary>
	public static void setActiveHat( hat h ){
		for( int ii = 0; ii < hatList.Count; ii++ ){
			hatList[ii].geo.SetActive(false);
		}
		moose.currentHat = h;
		h.geo.SetActive(true);
		
		hGeo.animation.Stop();
		if( h.anim != string.Empty ){
			hGeo.animation.Play(h.anim);
		}
		
		_setup.envApple.GetComponent<MeshFilter>().sharedMesh = h.fruitMesh;
		_setup.mooseApple.GetComponent<MeshFilter>().sharedMesh = h.fruitMesh;
	}
	
	/// <summary>
	/// For every active eyeball fish, sinVal swings between 0 and 1 at 25 radians per second. Scale
	/// pulses between 1.0 and 1.05, and the shared glowing material moves from black toward twice
	/// the dark red, reaching at most 75% of the way at sinVal = 1. Because the material is shared,
	/// every eyeball using it pulses together.
	/// </summary>
	public static void rivergod_shakeActiveEye(){
		for(int ii = 0; ii < fish.activeFish.Count; ii++){
			if( fish.activeFish[ii].type == fishType.eyeball ){
				fish.activeFish[ii].eyeball.sharedMaterial = fishScript.thisScript.glowingEyeballMat;
				float sinVal = (Mathf.Sin(Time.time*25.0f)+1.0f)/2.0f;
				fish.activeFish[ii].trans.localScale = Vector3.one * (float)((sinVal)*0.05 + 1.0);
				fishScript.thisScript.glowingEyeballMat.color = Color.Lerp(Color.black, new Color(0.25490198f,0.039215688f,0.039215688f,1.0f)*2.0f, sinVal*0.75f);
			}
		}
	}
}

public struct bloodPixel{
	public int x;
	public int y;
	public float rVal;
	public float gVal;
	public float bVal;
	public float biteAge;
	public bool requiresUpdate;
	
	public bloodPixel( int _x, int _y, float _rVal, float _gVal, float _bVal, bool _requiresUpdate ){
		this.x = _x;
		this.y = _y;
		this.rVal = _rVal;
		this.gVal = _gVal;
		this.bVal = _bVal;
		this.biteAge = rVal;
		this.requiresUpdate = _requiresUpdate;
	}
}

/// <summary>
/// Wraps a legacy ParticleEmitter so that every Emit overload goes through the same canEmit check.
/// </summary>
public class pSys {
	public Transform transform;
	public ParticleRenderer rend;
	public ParticleEmitter pe;
	public particleType type;
	public bool force = false;
	
	public pSys(){
		
	}
	
	/// <summary>
	/// force lets exactly one check pass and is cleared as it is read. Without force, blood and
	/// bubbles obey their _setup toggles, and every other type may always emit.
	/// </summary>
	public bool canEmit(){
		if( force ){
			force = false;
			return true;
		}
		if( this.type == particleType.blood && !_setup.bloodEnabled ){ return false; }
		if( this.type == particleType.bubbles && !_setup.bubblesEnabled ){ return false; }
		return true;
	}
	
	public void Emit(){
		if( canEmit() ){
			this.pe.Emit();
		}
	}
	
	// current energy
	public void Emit(int num){
		if( canEmit() ){
			this.pe.Emit(num);
		}
	}
	/// <summary>
	/// The count is truncated, so 2.9 emits 2.
	/// </summary>
	public void Emit(float num){
		if( canEmit() ){
			this.pe.Emit((int)num);
		}
	}
	
	// with info
	public void Emit( float energyMin, float energyMax, Vector3 pos, float sizeMin, float sizeMax, float emitMin, float emitMax ){
		if( canEmit() ){
			this.pe.minEnergy = energyMin;
			this.pe.maxEnergy = energyMax;
			this.transform.position = pos;
			this.pe.minSize = sizeMin;
			this.pe.maxSize = sizeMax;
			this.pe.Emit((int)UnityEngine.Random.Range(emitMin,emitMax));
		}
	}
	
	/// <summary>
	/// Emits rings of up to 10 particles in the XY plane. speedMult2 is 0.5 + min(count/20,
	/// 1)*0.75: 10 particles give 0.875, and 20 or more give 1.25. Take count = 25: three rings of
	/// 10, 10 and 5 particles, with speedMult 1, 2/3 and 1/3.
	/// </summary>
	public void EmitInCircle( int count, float speed ){
		if( canEmit() ){
			float speedMult2 = 0.5f + Mathf.Min(count/20.0f,1.0f)*0.75f;
			if( count == 1 ) speedMult2 = 1.0f;
			// The integer overload excludes its maximum, so the first ring starts somewhere from
			// -50 to 49 degrees.
			float pAngle = UnityEngine.Random.Range( -50, 50 );
			float speedMult = 1.0f;
			float ringSize = 10.0f;
			float curRingSize = Mathf.Min( (float)count, ringSize );
			for (int ii = 1; ii <= count; ii++) {
				float xComponent = Mathf.Sin(Mathf.Deg2Rad*pAngle);
				float yComponent = Mathf.Cos(Mathf.Deg2Rad*pAngle);
				Vector3 iVelocity = new Vector3( xComponent, yComponent, 0.0f ) *
										UnityEngine.Random.Range(speed*0.85f, speed) * speedMult * speedMult2;
				this.pe.Emit( 
								this.pe.transform.position,
								iVelocity,
								UnityEngine.Random.Range( this.pe.minSize, this.pe.maxSize ),
								UnityEngine.Random.Range( this.pe.minEnergy, this.pe.maxEnergy ),
								Color.white
							);
				pAngle += 360.0f/curRingSize;
				// After every 10th particle, the next ring starts at angle 0, is slower by
				// 1/ceil(count/10), and spaces the remaining particles evenly, up to 10 of them.
				if( (ii%ringSize) == 0 && ii > 0 ) {
					speedMult -= (1.0f/Mathf.Ceil(count/ringSize));
					pAngle = 0;
					curRingSize = Mathf.Min((float)(count-ii), ringSize);
				}
			}
				
		}
	}
}
