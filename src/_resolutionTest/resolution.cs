/*
 * Fits GUI transforms to the screen's aspect against a 3:2 reference. ratio is width/height
 * divided by 1.5, so it is 1.0 on a 3:2 screen. setup needs the named GUI objects in the scene.
 */
using UnityEngine;

public class resolution{
	public static float ratio = 0f;
	
	public static void rescale(Transform trans, float ratio){
		trans.localScale = new Vector3(trans.localScale.x * (1f/ratio), trans.localScale.y, trans.localScale.z);
	}
	
	public static void setup(){
		ratio = (float)Screen.width / (float)Screen.height;
		ratio /= 1.5f;
		Transform trans = GameObject.Find("_GUI_scoreboard_scaler").transform;
		trans.localScale = new Vector3(trans.localScale.x/ratio, trans.localScale.y, 1f);
		// Screens narrower than 3:2 also shrink the scoreboard by 5% on every axis.
		if(ratio < 1) trans.localScale *= 0.95f;
		
		trans = GameObject.Find("_GUI").transform;
		// The offset is (1 - 1/ratio)/2; at 16:9, ratio ≈ 1.185 gives ≈ 0.078. The left and right
		// groups shift outward by the same amount.
		trans.localPosition = new Vector3((1f - (1f/ratio))/2f, 0f, 0f);
		rescale(trans, ratio);
		
		trans = GameObject.Find("_GUI_left").transform;
		Vector3 pos = trans.localPosition;
		pos.x -= (1f - (1f/ratio))/2f;
		trans.localPosition = pos;
		
		trans = GameObject.Find("_GUI_right").transform;
		pos = trans.localPosition;
		pos.x += (1f - (1f/ratio))/2f;
		trans.localPosition = pos;
		
		trans = GameObject.Find("_GUI_difficulty").transform;
		rescale(trans, ratio);
		
	}
}
