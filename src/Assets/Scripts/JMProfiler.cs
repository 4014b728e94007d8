/*
 * Static Begin and End profiling hooks that check for a debug build and then do nothing.
 */
using UnityEngine;

public class JMProfiler{
	
	public static void Begin(string p){
		if(Debug.isDebugBuild){
		}
	}
	
	public static void End(){
		if(Debug.isDebugBuild){
		}
	}
}
