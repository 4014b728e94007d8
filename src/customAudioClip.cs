/*
 * Holds one clip that plays through the GUI pool only while played is false, then sets it.
 */
using UnityEngine;

[System.Serializable]
public class customAudioClip {
	public AudioClip clip;
	public bool played;

	/* constructor */
	public customAudioClip() {

	}

	public void playOnce() {
		if(played==false) {
			playAudio.audioGUI.Play(clip, 1,1,0,0);
			played=true;
		}
	}
}
