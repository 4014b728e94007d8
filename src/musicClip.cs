/*
 * Manages one music track on its own looping AudioSource; setup builds that source and must run
 * before play or update. The static currentClip is shared by every track. update fades a track up
 * toward myMaxVol only while its clip is current and music is enabled; otherwise it fades the
 * track down and stops it once nearly silent. play starts a stopped track at volume 0 and makes it
 * current, so starting one track fades out the rest.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class musicClip
{
    public float maxVol = 0.45f;
    public AudioSource src;
    public AudioClip _clip;
    public float fadeMult = 1f;
    public bool playing;

    public static float defaultFadeMult = 1f;
    public List<float> startTimes = new List<float>();

    public void setup()
    {
        GameObject g = new GameObject();
        // Needs a scene object named __audio; listing the source in MUSICSources lets
        // playAudio.setENVPitchToTime tell music apart from other environment sources.
        g.transform.parent = GameObject.Find("__audio").transform;
        g.name = "music_src";
        src = g.AddComponent<AudioSource>();
        src.clip = _clip;
        src.playOnAwake = false;
        src.loop = true;
        src.volume = 0;
        playAudio.ENVSources.Add(src);
        playAudio.MUSICSources.Add(src);
    }

    public static void fadeAll()
    {
        for (int i = 0; i < playAudio.thisScript.music.Count; i++)
        {
            playAudio.thisScript.music[i].fadeMult = defaultFadeMult;
        }

        // With no current clip, every playing track falls into the fade-out branch of update.
        currentClip = null;
    }

    public static void stopAll()
    {
        for (int i = 0; i < playAudio.thisScript.music.Count; i++)
        {
            playAudio.thisScript.music[i].fadeMult = defaultFadeMult;
            playAudio.thisScript.music[i].stop();
        }

        currentClip = null;
    }

    public static float musicVolume()
    {
        float vol = 0;
        for (int i = 0; i < playAudio.thisScript.music.Count; i++)
        {
            if (playAudio.thisScript.music[i].playing == true)
            {
                // Returns the loudest playing track's volume, or 0 if none; playAudio.FixedUpdate
                // uses it to duck the ambient loop.
                vol = Mathf.Max(vol, playAudio.thisScript.music[i].src.volume);
            }
        }

        return vol;
    }

    public void stop()
    {
        fadeMult = defaultFadeMult;
        if (playing == true)
        {
            playing = false;
            src.Stop();
        }
    }

    public void goToTime(float seconds)
    {
        src.timeSamples = (int)(seconds * _clip.frequency);
    }

    public void playRandomStart()
    {
        if (play())
        {
            // Jumps only when play actually restarted the track; startTimes needs at least one
            // entry.
            float sec = startTimes[Random.Range(0, startTimes.Count)];
            goToTime(sec);
        }
    }

    //returns true if clip was started
    public bool play()
    {
        if (playing == false)
        {
            fadeMult = defaultFadeMult;
            myMaxVol = maxVol;
            src.pitch = 1f;
            src.time = 0;
            src.volume = 0;
            currentClip = src.clip;
            src.Play();
            playing = true;
            return true;
        }

        // A track that is already playing claims current only when none is set, so it never takes
        // over from another track.
        if (currentClip == null)
        {
            currentClip = src.clip;
        }

        return false;
    }

    public static AudioClip currentClip;
    public float myMaxVol;
    public float lastTime;
    public float deltaTime;

    public void update()
    {
        deltaTime = Time.realtimeSinceStartup - lastTime;
        lastTime = Time.realtimeSinceStartup;

        // The paused branch uses the real-time delta measured above, so its fade does not depend
        // on Time.deltaTime; each lerp factor is capped at 0.016 times its rate, e.g. 0.16 per
        // frame when fading in.
        if (score.isPaused == false && currentClip != null && src.clip==currentClip && playAudio.musicEnabled)
        {
            //make sure music doesnt fall off (despawned) after going too let
            if (src.isPlaying == false && src.loop==true)
            {
                src.pitch = 1;
                src.Play();
            }
            src.volume = Mathf.Lerp(src.volume, myMaxVol, Mathf.Min(Time.deltaTime, 0.016f) * 10f);
        }
        else if (score.isPaused == true)
        {
            src.volume = Mathf.Lerp(src.volume, 0,
                                    Mathf.Min(deltaTime, 0.016f) * 10f);
        }
        else if (playAudio.musicEnabled == false)
        {
            // Here the track quiets but keeps playing and stays marked as playing.
            src.volume = Mathf.Lerp(src.volume, 0, Mathf.Min(Time.deltaTime, 0.016f) * 2.5f);
        }
        else if (playing == true)
        {
            src.volume = Mathf.Lerp(src.volume, 0, Mathf.Min(Time.deltaTime, 0.016f) * 5f * fadeMult);

            // Below 0.01 the track stops and is marked not playing, so the next play restarts it
            // from time 0.
            if (src.volume < 0.01)
            {
                fadeMult = defaultFadeMult;
                src.Stop();
                playing = false;
            }
        }
    }
}
