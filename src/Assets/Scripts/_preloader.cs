/*
 * setup warms up all shaders and caps the target frame rate at 60.
 */
using UnityEngine;

public class _preloader : MonoBehaviour{
	public Font font1;
	public Font font2;
	
	public void setup(){
		Shader.WarmupAllShaders();
		Application.targetFrameRate = 60;
	}
}
