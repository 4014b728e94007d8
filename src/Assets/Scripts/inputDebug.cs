/*
 * Caches three named scene objects' GUI textures in static fields on Awake, so other code can
 * recolor them.
 */
using UnityEngine;

public class inputDebug : MonoBehaviour {
	public static GUITexture box1, box2, box3;
	
	public static GUIText text;
	
	private void Awake() {
        box1 = GameObject.Find("debugBox1").guiTexture;
		box2 = GameObject.Find("debugBox2").guiTexture;
		box3 = GameObject.Find("debugBox3").guiTexture;
    }
}
