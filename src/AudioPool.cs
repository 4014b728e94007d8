using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A growable set of AudioSources on child objects of one root. Every source it creates is also
/// appended to the caller's group list, so that list always holds all of them.
/// </summary>
public class AudioPool
{
    public List<AudioSource> sources;
    public List<AudioSource> group;
    public int inx;
    public bool ignorePause;
    public bool ignoreVolume;

    public AudioPool(GameObject root, List<AudioSource> s, bool ignoreListenerPause)
    {
        sources = new List<AudioSource>();
        // Starts with 20 sources. group must be set before addNewSource, which appends to it.
        for(int i=0; i<20; i++)
        {
            group = s;
            addNewSource(root.transform, ignoreListenerPause);

        }
    }

    /* add a new audioSource to the pool */
    public void addNewSource(Transform root, bool ignoreListenerPause)
    {
        //add a new audio source to the game object
        GameObject g = new GameObject();
        g.name = "Audio Pool Src";
        g.transform.parent = root;
        sources.Add(g.AddComponent<AudioSource>());
        int ind = sources.Count - 1;

        //by default, the source loop is off, and it ignores the pause state
        sources[ind].loop = false;
        sources[ind].playOnAwake = false;
        // Each new source rewrites the pool-wide defaults. Play passes the current ignorePause
        // back in, so growing the pool leaves it unchanged.
        ignorePause = ignoreListenerPause;
        ignoreVolume = false;
        group.Add(sources[ind]);


    }

    public void StopAll()
    {
        for (int i = 0; i < sources.Count; i++)
        {
            sources[i].Stop();
        }
    }


    /* play a clip on a specific source from the pool */
    public void playOnSource(AudioSource source, AudioClip clip, float volume = 1, float pitch = 1, int ignorePauseOverride = 0, int ignoreVolumeOverride = 0)
    {
        // Does nothing while sound is disabled. For both override arguments, 0 keeps the pool
        // default, 1 forces true and any other value forces false.
        if (playAudio.soundEnabled == false)
        {
            return;
        }

        //play a clip on this source
        if (ignorePauseOverride == 0)
        {
            source.ignoreListenerPause = ignorePause;
        }
        else if (ignorePauseOverride == 1)
        {
            source.ignoreListenerPause = true;
        }
        else
        {
            source.ignoreListenerPause = false;
        }

        if (ignoreVolumeOverride == 0)
        {
            source.ignoreListenerVolume = ignoreVolume;
        }
        else if (ignoreVolumeOverride == 1)
        {
            source.ignoreListenerVolume = true;
        }
        else
        {
            source.ignoreListenerVolume = false;
        }
        
        source.time =0;
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
    }


    /// <summary>
    /// Searches round-robin from the last used index. A source counts as free when idle, or when
    /// its clip is under 1.5 s and has played past 0.35 s. Short sounds are cut off to make room
    /// before the pool grows.
    /// </summary>
    public void Play(AudioClip clip, float volume = 1, float pitch = 1, int ignorePauseOverride = 0,
            int ignoreVolumeOverride = 0)
    {
        //see if any sources are free to play right now
        int j=0;
        //play a clip on any of the available audio sources
        bool found = false;
        for(;j<sources.Count;j++)
        {
            inx++;
            if(inx>=sources.Count)
            {
                inx=0;
            }
            bool pass=false;
            if(sources[inx].isPlaying==false)
            {
                pass=true;
            }
            else if(sources[inx].clip.length<1.5 && sources[inx].time>0.35)
            {
                pass=true;
            }
            if(pass)
            {
                playOnSource(sources[inx], clip, volume, pitch, ignorePauseOverride, ignoreVolumeOverride);
                found=true;
                break;
            }
        }
        // After one full pass with no free source, the pool grows by one. The new source is
        // parented like the last one, which relies on the pool never being empty.
        if(found==false)
        {
            //add a new source and play on it
            addNewSource(sources[sources.Count - 1].transform.parent, ignorePause);
            playOnSource(sources[sources.Count - 1], clip, volume, pitch, ignorePauseOverride, ignoreVolumeOverride);
        }
        return;

    }
}
