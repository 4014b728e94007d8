/*
 * Holds the moose's bite-damage model and shared effect handles as static state. Awake wires up
 * scene objects, runs bakeMeshSetup to build one mooseVert record per vertex of a hidden
 * vertex-map mesh, and creates the blood texture. Each FixedUpdate re-skins those vertices on the
 * CPU, emits blood from damaged ones and fades the texture. Callers pick a target with
 * getNearestBitePos, which marks the vertex bitten, then apply it with addBiteSimple, which clears
 * the mark, cuts HP and lights one texel of the 18x18 blood map.
 */
using System.Collections.Generic;
using UnityEngine;

public class moose : MonoBehaviour
{
	/// <summary>
	/// Single-pixel buffer reused by updateBloodPixels for every SetPixels call, so no array is
	/// allocated per texel.
	/// </summary>
	public static Color[] bloodPix = new Color[] { new Color(0f,0f,0f,0f) };
	public static List<Transform> mVerts = new List<Transform>();
	/// <summary>
	/// Every pSys made by addParticles is appended here, in the order Awake creates them.
	/// </summary>
	public static List<pSys> particles = new List<pSys>();
	public static List<GameObject> mooseGoreGOs = new List<GameObject>();
	
	/// <summary>
	/// Counts every addBiteSimple call; once it passes 5, FixedUpdate starts tinting the water and
	/// bubbles red.
	/// </summary>
	public static int biteCount = 0;
	
	public static List<Transform> mooseLegs = new List<Transform>();

	public static void addParticles(ref pSys ps, string name) {
		addParticles(ref ps,name,particleType.none);
	}
	/// <summary>
	/// Fills the caller's static field through ref with a new pSys bound to the named scene
	/// object's legacy ParticleRenderer and ParticleEmitter; the object must exist, since
	/// GameObject.Find returns null when nothing matches.
	/// </summary>
	public static void addParticles(ref pSys ps, string name, particleType type) {
		ps = new pSys();
		particles.Add(ps);
		ps.transform = GameObject.Find(name).transform;
		ps.rend = ps.transform.gameObject.GetComponent<ParticleRenderer>();
		ps.pe = ps.transform.gameObject.GetComponent<ParticleEmitter>();
		ps.type = type;
	}
	
	public static int getNearestBitePos(Vector3 fishPos) {
		// returns index of nearest vert WITHOUT bite
		
		float closestVLength = 100000f;
		float alt_closestVLength = 100000f;
		
		int closestInx = -1;
		int alt_closestInx = -1;
		
		// Lowest priority among vertices still alive; bakeMeshSetup gives 1 to vertices outside
		// submesh 0 triangles and 2 to those inside, so while any priority-1 vertex lives,
		// priority-2 vertices are never chosen.
		float minPriority = 1000f;
		for (int i = 0; i < mooseVerts.Length; i++)
			if (mooseVerts[i].HP > 0)
				minPriority = Mathf.Min(minPriority,mooseVerts[i].priority);
		
		// Once the moose is dead, a limit of 100 lets every vertex compete.
		if (_setup.state == setupState.mooseDead)
			minPriority = 100f;
		
		for (int i = 0; i < mooseVerts.Length; i++) {
			// A random offset of 0.25 units spreads bites among nearly equidistant vertices.
			Vector3 v = mooseVerts[i].vert + Random.onUnitSphere * 0.25f - fishPos;
			// Squared distance is scaled by damage taken plus one: an untouched vertex (HP 100)
			// keeps factor 1, and one at HP 50 gets 51, so fresh flesh wins unless damaged flesh
			// is much closer.
			float vLength = v.sqrMagnitude * (mooseVerts[i].origHP - mooseVerts[i].HP + 1);
			
			// Only vertices below y = -0.09 that no earlier call has claimed are candidates.
			if (mooseVerts[i].vert.y < -0.09f && !mooseVerts[i].bitten) {
				if (mooseVerts[i].priority <= minPriority) {
					if (mooseVerts[i].HP > 0 && vLength < closestVLength) {
						closestVLength = vLength;
						closestInx = i;
					}
					// The alternate pick ignores HP, so a dead vertex is returned when no living
					// one qualifies.
					if (vLength < alt_closestVLength) {
						alt_closestVLength = vLength;
						alt_closestInx = i;
					}
				}
			}
		}
		
		if (closestInx == -1)
			closestInx = alt_closestInx;
		
		// Marking reserves the vertex until addBiteSimple clears the flag; -1 means nothing
		// qualified and nothing is marked.
		if (closestInx >= 0)
			mooseVerts[closestInx].bitten = true;
		return(closestInx);
	}
	
	public static int addBiteSimple(int biteInx) {
		biteCount++;
		
		Vector2 UV = mooseVerts[biteInx].UV;
		// Each bite takes 50 HP, so a fresh 100 HP vertex dies on its second bite and state
		// becomes 1.
		mooseVerts[biteInx].HP -= 50;
		mooseVerts[biteInx].bitten = false;
		
		// UV maps to a blood-map texel, clamped so UV 1.0 stays inside: UV (0.5, 0.25) on 18x18
		// gives x 9, y 4.
		int x = (int)Mathf.Clamp(bloodMapSimple.width  * UV.x, 0, bloodMapSimple.width - 1);
		int y = (int)Mathf.Clamp(bloodMapSimple.height * UV.y, 0, bloodMapSimple.height - 1);
		
		bloodPixel pix = bloodPixels[y][x];
		int state = 0;
		
		// Repeated bites on one texel alternate colors: empty becomes red, red becomes blue, blue
		// becomes red.
		if (pix.rVal == 0 && pix.bVal == 0) {
			pix.rVal = 1; pix.bVal = 0;
		}
		else if (pix.rVal == 1) {
			pix.rVal = 0; pix.bVal = 1;
		}
		else if (pix.bVal == 1) {
			pix.rVal = 1; pix.bVal = 0;
		}
		
		if (mooseVerts[biteInx].HP <= 0)
			state = 1;
		
		// A positive biteAge and a small green value hand the texel to updateBloodPixels, which
		// raises green while biteAge stays positive.
		pix.biteAge = 0.25f;
		pix.gVal = 0.01f;
		pix.requiresUpdate = true;
		bloodPixels[y][x] = pix;
		
		
		
		return(state);
		
	}
	
	/// <summary>
	/// For each pending texel, green rises by 0.25 per call while biteAge is positive, capped at 1
	/// (0.01, 0.26, 0.51, 0.76, 1.0). After that it is multiplied by 0.9 per call; once below 0.01
	/// it snaps to 0 and the texel stops updating.
	/// </summary>
	public static void updateBloodPixels() {
		
		bool doApply = false;
		for (int y = 0; y < bloodPixels.Count; y++) {
			for (int x = 0; x < bloodPixels[y].Count; x++) {
				if (bloodPixels[y][x].requiresUpdate) {
					bloodPixel pix = bloodPixels[y][x];
					
					if (pix.biteAge <= 0) {
						pix.gVal *= 0.9f;
					}
					else {
						pix.gVal = Mathf.Min(1f, pix.gVal + 0.25f);
					}
					// Called from FixedUpdate, where Time.deltaTime returns the fixed step, so
					// biteAge counts down in physics time.
					pix.biteAge -= Time.deltaTime;
					
					bloodPix[0] = new Color(pix.rVal,pix.gVal,pix.bVal,0);
					bloodMapSimple.SetPixels(pix.x,pix.y,1,1,bloodPix);
					if (pix.gVal < 0.01) pix.gVal = 0f;
					if (pix.gVal <= 0) {
						pix.requiresUpdate = false;
					}
					bloodPixels[y][x] = pix;
					doApply = true;
				}
			}
		}
		
		// A single Apply per call uploads every texel changed in this pass.
		if (doApply) {
			bloodMapSimple.Apply();
			doApply = false;
		}
	}

	/// <summary>
	/// Needs thisScript set, which Awake does before calling it. Rebuilds the 18x18 grid in place,
	/// reusing row lists, and replaces the texture with a transparent black one bound to the moose
	/// material's _SplatTex slot.
	/// </summary>
	public static void resetBloodPixels() {
		
		int bloodMapSize = 18;
		
		if (bloodPixels != null)
			bloodPixels.Clear();
		else
			bloodPixels = new List<List<bloodPixel>>();
		
		for (int y = 0; y < bloodMapSize; y++) {
			
			if (bloodPixels.Count <= y)
				bloodPixels.Add(new List<bloodPixel>());
			else
				bloodPixels[y].Clear();
			
			for (int x = 0; x < bloodMapSize; x++) {
				// Each bloodPixel stores its own x and y, which updateBloodPixels uses as texel
				// coordinates.
				bloodPixels[y].Add(new bloodPixel(x,y,0,0,0,false));
			}
		}
		
		bloodMapSimple = new Texture2D(bloodMapSize,bloodMapSize,TextureFormat.RGBA32,false);
		bloodMapSimple.name = "bloodMapSimple";
		Color[] colors = new Color[bloodMapSize*bloodMapSize];
		for (int i = 0; i < bloodMapSize*bloodMapSize; i++) {
			colors[i] = new Color(0f,0f,0f,0f);
		}
		bloodMapSimple.SetPixels(colors);
		bloodMapSimple.Apply();
		
		thisScript.mooseMat.SetTexture("_SplatTex",bloodMapSimple);
	}

	// Use this for initialization
	void Awake () {
		// Assigned first because bakeMeshSetup and resetBloodPixels reach the renderers and
		// material through thisScript.
		thisScript = this;
		
		mooseSkin = GameObject.Find("moose").GetComponent<SkinnedMeshRenderer>();
		
		mooseVertSkin = GameObject.Find("moose_vertMap").GetComponent<SkinnedMeshRenderer>();
		// The vertex-map mesh is never drawn; it only supplies the vertices that become bite
		// targets.
		mooseVertSkin.enabled = false;
		bakeMeshSetup();
		addParticles(ref goreDebris,"goreDebris",particleType.blood);
		addParticles(ref splat_01,"splat_01",particleType.blood);
		addParticles(ref splat_02,"splat_02",particleType.blood);
		addParticles(ref splat_03,"splat_03",particleType.blood);
		addParticles(ref splat_04,"splat_04",particleType.blood);
		addParticles(ref splat_05,"splat_05",particleType.blood);
		addParticles(ref muzzleflash,"muzzleflash");
		addParticles(ref muzzledust,"muzzledust");
		addParticles(ref muzzlebullet,"muzzlebullet");
		addParticles(ref muzzlestreak,"muzzlestreak");
		addParticles(ref slice_01,"slice_01",particleType.blood);
		addParticles(ref slice_02,"slice_02",particleType.blood);
		addParticles(ref slice_debris_01,"slice_debris_01",particleType.blood);
		addParticles(ref slice_debris_02,"slice_debris_02",particleType.blood);
		addParticles(ref chair_debris_01,"chair_debris_01");
		addParticles(ref sacrifice_debris_01,"sacrifice_debris_01");
		addParticles(ref sacrifice_debris_02,"sacrifice_debris_02");
		addParticles(ref sacrifice_blood_01,"sacrifice_blood_01",particleType.blood);
		addParticles(ref explosion,"explosion");
		addParticles(ref electricity,"electricity");
		// Two copies of the electricity object are renamed so the following addParticles calls
		// find them as separate emitters.
		GameObject cloned = Instantiate(GameObject.Find("electricity")) as GameObject;
		cloned.name = "electricity_01";
		GameObject cloned2 = Instantiate(GameObject.Find("electricity")) as GameObject;
		cloned2.name = "electricity_02";
		addParticles(ref electricity_01,"electricity_01");
		addParticles(ref electricity_02,"electricity_02");
		addParticles(ref stars_01,"stars_01");
		addParticles(ref stars_02,"stars_02");
		addParticles(ref stars_03,"stars_03");
		addParticles(ref stars_04,"stars_04");
		addParticles(ref combo_01,"combo_01");
		addParticles(ref sound_bonk,"sound_bonk");
		addParticles(ref sound_crunch,"sound_crunch");
		addParticles(ref sound_slice,"sound_slice");
		addParticles(ref sound_splat,"sound_splat");
		addParticles(ref sound_thunk,"sound_thunk");
		addParticles(ref bubbles,"bubbles",particleType.bubbles);
		
		mooseLegs.Add(GameObject.Find("leg1").transform);
		mooseLegs.Add(GameObject.Find("leg2").transform);
		mooseLegs.Add(GameObject.Find("leg3").transform);
		mooseLegs.Add(GameObject.Find("leg4").transform);
		
		jawBone = GameObject.Find("jawBone").transform;
		
		resetBloodPixels();
		mooseSkin.sharedMaterial = mooseMat;
		
		SkinnedMeshRenderer gibSkin = null;
		// Spawns four gore instances. Non-skin children are scaled to half size and parked at y
		// -100, out of view; skin children get the gore material and keep updating offscreen.
		for (int i = 0; i < 4; i++) {
			GameObject gibGO = Instantiate(mooseGore) as GameObject;
	        foreach(Transform trans in gibGO.transform) {
				if (!(trans.gameObject.name.Contains("skin"))) {
		            mooseGoreGOs.Add(trans.gameObject);
					mooseGoreScale = 0.5f;
					mooseGoreGOs[mooseGoreGOs.Count -1].transform.localScale = Vector3.one * mooseGoreScale;
					mooseGoreGOs[mooseGoreGOs.Count -1].transform.position = new Vector3(0,-100,0);
				}
				else {
					gibSkin = trans.gameObject.GetComponent<SkinnedMeshRenderer>();
					gibSkin.sharedMaterial = mooseGoreMat;
					gibSkin.updateWhenOffscreen = true;
				}
			}
		}
		
		// Uses the bounds of the last skin child found, so at least one must exist or gibSkin is
		// still null here.
		mooseGoreHeight = gibSkin.bounds.max.y - gibSkin.bounds.min.y;
		
		// Resets the shared bubble material to white, because FixedUpdate tints that same shared
		// material red.
		bubbles.rend.sharedMaterial.color = Color.white;
		
		Component[] cs = GameObject.Find("moose_01").GetComponentsInChildren(typeof(Transform));
		// Collects vertMapPoint transforms into mVerts and registers the apple and the three
		// stools with _setup, giving them its environment materials.
		foreach (Transform trans in cs) {
			if (trans.gameObject.name.Contains("vertMapPoint")) {
				mVerts.Add(trans);
			}
			if (trans.gameObject.name == "apple") {
				_setup.mooseApple = trans.gameObject;
				trans.renderer.sharedMaterial = GameObject.Find("__setup").GetComponent<_setup>().envMat_spec;
			}
			else if (trans.gameObject.name.Contains("stool")) {
				if (trans.gameObject.name == "stool_01") {
					_setup.mooseStool_01 = trans.gameObject;
				}
				else if (trans.gameObject.name == "stool_02") {
					_setup.mooseStool_02 = trans.gameObject;
				}
				else if (trans.gameObject.name == "stool_03") {
					_setup.mooseStool_03 = trans.gameObject;
				}
				trans.renderer.sharedMaterial = GameObject.Find("__setup").GetComponent<_setup>().envMat;
			}
		}
	}
	
	public Texture2D bloodMap;
	public static Texture2D bloodMapSimple;
	
	public static Color[] pix;
	public static Color[] pix2;
	
	public static List<List<bloodPixel>> bloodPixels;

	/// <summary>
	/// One record per vertex-map vertex, holding position, normal, UV, HP, priority and the bitten
	/// flag.
	/// </summary>
	public static mooseVert[] mooseVerts;
	public static Vector2[] mUVs;
	
	public static Transform helmet;
	
	public static pSys goreDebris;
	
	public static pSys splat_01;
	public static pSys splat_02;
	public static pSys splat_03;
	public static pSys splat_04;
	public static pSys splat_05;
	
	public static pSys muzzleflash;
	public static pSys muzzledust;
	public static pSys muzzlebullet;
	public static pSys muzzlestreak;
	
	public static pSys sacrifice_debris_01;
	public static pSys sacrifice_debris_02;
	public static pSys sacrifice_blood_01;
	
	public static pSys slice_01;
	public static pSys slice_02;
	public static pSys slice_debris_01;
	public static pSys slice_debris_02;
	public static pSys chair_debris_01;
	
	public static pSys explosion;
	public static pSys electricity;
	public static pSys electricity_01;
	public static pSys electricity_02;
	
	public static pSys stars_01;
	public static pSys stars_02;
	public static pSys stars_03;
	public static pSys stars_04;
	
	public static pSys combo_01;
	
	public static pSys sound_bonk;
	public static pSys sound_slice;
	public static pSys sound_crunch;
	public static pSys sound_splat;
	public static pSys sound_thunk;
	
	public static pSys bubbles;
	
	public GameObject mooseGore;
	public Material mooseGoreMat;
	public static float mooseGoreHeight;
	public static float mooseGoreScale;
	
	public static Transform jawBone;
	
	public SkinnedMeshRenderer mooseVertSkin;
	public SkinnedMeshRenderer mooseSkin;
	
	static public hat currentHat;
	
	public Material mooseMat;
	
	public static setupState mooseState;
	
	public static Mesh mooseBakedSkin;
	public static int mooseBakedVertexCount;
	public static Vector3[] mooseBakedVertices;
	public static Vector3[] mooseBakedNormals;
	
	public static Matrix4x4[] boneMatrices;
	public static Matrix4x4 vertexMatrix;
	
	public static Vector3[] origVertices;
	public static Vector3[] origNormals;
	public static Matrix4x4[] bindPoses;
	public static BoneWeight[] boneWeights;
	public static Transform[] bones;
	
	/// <summary>
	/// Copies the vertex-map skin's bind poses, bones and bone weights for bakeMesh. It then
	/// matches each vertex-map vertex to the nearest visible skin vertex in world space and takes
	/// that vertex's UV, so a bite lands on the matching texel. The search compares every pair, so
	/// its cost grows with the product of the two vertex counts.
	/// </summary>
	public static void bakeMeshSetup() {
		
		moose.mooseBakedSkin = new Mesh();
		moose.mooseBakedVertexCount = thisScript.mooseVertSkin.sharedMesh.vertexCount;
		moose.mooseBakedVertices = new Vector3[moose.mooseBakedVertexCount];
		moose.mooseBakedNormals = new Vector3[moose.mooseBakedVertexCount];
		
		moose.origVertices = thisScript.mooseVertSkin.sharedMesh.vertices;
		moose.origNormals = thisScript.mooseVertSkin.sharedMesh.normals;
		
		moose.boneMatrices = new Matrix4x4[thisScript.mooseVertSkin.bones.Length];
		
		moose.bindPoses = new Matrix4x4[thisScript.mooseVertSkin.sharedMesh.bindposes.Length];
		for (int i = 0; i < thisScript.mooseVertSkin.sharedMesh.bindposes.Length; i++)
			moose.bindPoses[i] = thisScript.mooseVertSkin.sharedMesh.bindposes[i];
		
		moose.bones = new Transform[thisScript.mooseVertSkin.bones.Length];
		for (int i = 0; i < thisScript.mooseVertSkin.bones.Length; i++)
			moose.bones[i] = thisScript.mooseVertSkin.bones[i];
		
		moose.boneWeights = new BoneWeight[thisScript.mooseVertSkin.sharedMesh.boneWeights.Length];
		for (int i = 0; i < thisScript.mooseVertSkin.sharedMesh.boneWeights.Length; i++)
			moose.boneWeights[i] = thisScript.mooseVertSkin.sharedMesh.boneWeights[i];
		
		mUVs = thisScript.mooseVertSkin.sharedMesh.uv;
		
		
		
		Mesh vertMapMesh = new Mesh();
		thisScript.mooseVertSkin.BakeMesh(vertMapMesh);
		Vector3[] vertMapVertices = vertMapMesh.vertices;
		
		Mesh skinMesh = new Mesh();
		thisScript.mooseSkin.BakeMesh(skinMesh);
		
		Vector3[] skinVertices = skinMesh.vertices;
		
		Vector2[] uvs = thisScript.mooseSkin.sharedMesh.uv;
		
		Color[] colors = thisScript.mooseVertSkin.sharedMesh.colors;
		
		mooseVerts = new mooseVert[vertMapVertices.Length];
		
		List<int> triangleVerts = new List<int>();
		triangleVerts.AddRange(thisScript.mooseVertSkin.sharedMesh.GetTriangles(0));
		
		for (int i = 0; i < vertMapVertices.Length; i++) {
			float closestDist = 10000000f;
			int closestIndex = -1;
			
			for (int ii = 0; ii < skinVertices.Length; ii++) {
				Vector3 v2 = thisScript.mooseVertSkin.transform.TransformPoint(new Vector3(vertMapVertices[i].x,vertMapVertices[i].y,vertMapVertices[i].z));
				
				float d = Vector3.Distance(thisScript.mooseSkin.transform.TransformPoint(skinVertices[ii]),v2);
				
				if (d < closestDist) {
					closestDist = d;
					closestIndex = ii;
				}
			}
			mooseVerts[i].UV = uvs[closestIndex];
			mooseVerts[i].origHP = 100f;
			mooseVerts[i].HP = mooseVerts[i].origHP;
			mooseVerts[i].bitten = false;
			
			mooseVerts[i].priority = 1f;
			if (triangleVerts.Contains(i))
				mooseVerts[i].priority = 2f;
		}
	}
	
	
	/// <summary>
	/// Skins the vertex-map mesh on the CPU using only the first two bone weights: each vertex
	/// matrix is the weighted element-by-element sum of its two bone matrices. Bone matrices
	/// combine localToWorldMatrix with the bind pose, so results are in world space and compare
	/// directly with fish positions.
	/// </summary>
	public static void bakeMesh() {
		JMProfiler.Begin("bakeMesh");
		
		for (int i = 0, ni = boneMatrices.Length;  i < ni; i++) {
			boneMatrices[i] = bones[i].localToWorldMatrix * bindPoses[i];
		}
		
		for (int i = 0; i < mooseBakedVertexCount; i++) {
			var origVertex = origVertices[i];
			var origNormal = origNormals[i];
			var boneWeight = boneWeights[i];
			
			var m0 = boneMatrices[boneWeight.boneIndex0];
			var m1 = boneMatrices[boneWeight.boneIndex1];
			
			for (int mi = 0; mi < 16; mi++) {
				vertexMatrix[mi] = m0[mi] * boneWeight.weight0 + m1[mi] * boneWeight.weight1;
			}
			
			mooseBakedVertices[i] = vertexMatrix.MultiplyPoint3x4(origVertex);
			mooseBakedNormals[i] = vertexMatrix.MultiplyVector(origNormal);
			
			mooseVerts[i].vert = mooseBakedVertices[i];
			mooseVerts[i].normal = mooseBakedNormals[i];
		}
		JMProfiler.End();
	}
	
	void FixedUpdate() {
		
		// Runs first so emission positions and later bite searches use this step's pose.
		bakeMesh();
		
		// kill hat waggle
		if (_setup.mooseTrans.animation["hat_bounce"].normalizedTime >= 0.85) {
			// Once the clip passes 85 percent, its weight shrinks by 5 percent per step.
			_setup.mooseTrans.animation["hat_bounce"].weight *= 0.95f;
		}
		
		if (biteCount > 5) {
			// A lerp fraction of 0.00125 per step makes the shift to dark red gradual.
			fishScript.thisScript.waterMat.color = Color.Lerp(fishScript.thisScript.waterMat.color,new Color(160f/255f,0f/255f,0f/255f,1f),0.00125f);
			bubbles.rend.sharedMaterial.color = Color.Lerp(bubbles.rend.sharedMaterial.color,new Color(160f/255f,0f/255f,0f/255f,1f),0.001f);
		}
		
		for (int i = 0; i < mVerts.Count; i++) {
			if (mooseVerts[i].HP < 100) {
				// A 1 in 75 chance per step for each damaged vertex; integer Random.Range excludes
				// its upper bound, so Emit receives 0 or 1.
				if (Random.Range(0,75) == 0) {
				
					splat_01.pe.minEnergy = 1.5f;
					splat_01.pe.maxEnergy = 3f;
					
					Vector3 p = new Vector3(mooseVerts[i].vert.x, mooseVerts[i].vert.y, Random.Range(-0.15f,0f));
					splat_01.transform.position = p;
					splat_01.pe.minSize = 0.05f;
					splat_01.pe.maxSize = 0.1f;
					
					splat_01.Emit (Random.Range(0,2));
				}
				// After death, each damaged vertex also gets its own 1 in 75 chance to drop
				// slower, longer-lived splat_02 particles.
				if (_setup.state == setupState.mooseDead && Random.Range(0,75) == 0) {
				
					Vector3 p = new Vector3(mooseVerts[i].vert.x, mooseVerts[i].vert.y, 0.05f);
					
					splat_02.pe.minEnergy = 3.5f;
					splat_02.pe.maxEnergy = 5.5f;
					
					splat_02.transform.position = p;
					splat_02.pe.minSize = 0.05f;
					splat_02.pe.maxSize = 0.1f;
					
					splat_02.Emit (Random.Range(0,2));
				}
			}
		}
		
		
		updateBloodPixels();
	}
	
	/// <summary>
	/// Set in Awake; static methods reach instance renderers and materials through it.
	/// </summary>
	public static moose thisScript;
}
