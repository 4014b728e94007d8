/*
 * Appends log lines to a GUIText found by name while enabled is set; setup must run first, since
 * Log and clear both use guilog.
 */
using UnityEngine;

public class _debug{
	public static bool enabled = false;
	public static GUIText guilog;
	
	public static void setup(){
		guilog = GameObject.Find("__debug").guiText;
		guilog.enabled = enabled;
		guilog.text = "DEBUG LOG";
	}
	
	public static void Log(string txt){
		if(enabled){
			guilog.enabled = enabled;
			guilog.text += "\n" + txt;
		}
	}
	
	public static void clear(){
		guilog.text = string.Empty;
	}
}
