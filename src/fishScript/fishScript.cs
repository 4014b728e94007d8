/*
 * Holds the shared fish and water materials, meshes and models, reached through the static
 * thisScript field.
 */
using UnityEngine;

public class fishScript : MonoBehaviour {
	
	public Material fishMat, fishBloodyMat, fishDeadMat, fishGoreMat, waterMat;
	public Material eyeballMat, glowingEyeballMat;
	public Mesh eyeballMesh;
	
	public GameObject deadFishGeo, fishGeo;
	
	public static fishScript thisScript;
}
