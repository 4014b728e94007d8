/*
 * Requests and hashing for the score server: www_worker, run as a coroutine, fetches serverURL
 * plus page and reports through the caller's wwwData, and Md5Sum returns the lowercase hex MD5 of
 * a string's UTF-8 bytes.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

public class wwwData {
	public string text = string.Empty;
	public bool error = false;
	public bool done = false;
	public int nextState = 0;
}

public class HighScore : MonoBehaviour {
	
	public static HighScore thisScript;
	
	public string serverURL = "http://127.0.0.1:8765/";
	
	void Awake(){
		thisScript = this;
	}
	
	public static IEnumerator www_worker( string page, wwwData data ){
		WWW www = new WWW( thisScript.serverURL + page );
		yield return www;
		
		// On error, text keeps its previous value; done is set either way, so check error once
		// done is true.
		data.error = !string.IsNullOrEmpty( www.error );
		if( !data.error ){
			data.text = www.text;
		}
		data.done = true;
	}
	
	public static string Md5Sum( string str ){
		byte[] hashBytes = MD5.Create().ComputeHash( Encoding.UTF8.GetBytes( str ) );
		StringBuilder sb = new StringBuilder();
		for( int i = 0; i < hashBytes.Length; i++ ){
			sb.Append( hashBytes[i].ToString("x2") );
		}
		return sb.ToString();
	}
}
