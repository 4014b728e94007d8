/*
 * Plays a set of variant clips through the environment pool. It skips any play that comes within
 * 0.115 real seconds of the previous one, and after each play it steps one or two clips ahead at
 * random.
 */
using UnityEngine;

[System.Serializable]
public class audioClipGroup
{
    public AudioClip[] clips;
    public int inx;
    public float lastTime;

    public audioClipGroup()
    {
    }

    public void playClip()
    {
        playClip(1f);
    }

    public void playClip(float vol)
    {
        playClip(vol, 1f);
    }

    public void playClip(float vol, float pitch)
    {
        if (Time.realtimeSinceStartup - lastTime > 0.115)
        {
            lastTime = Time.realtimeSinceStartup;
            playAudio.playENV(clips[inx], vol, pitch);
            Random.seed = (int)(Time.realtimeSinceStartup*100000f);
            // Random.Range with int bounds excludes the max, so the step is 1 for one or two clips
            // and 1 or 2 otherwise; e.g. with four clips, inx 3 plus 2 gives 5, which wraps to 1.
            inx += Random.Range(1, Mathf.Min(3, clips.Length));
            if (inx >= clips.Length)
            {
                inx -= clips.Length;
            }
        }
    }

    public void stop()
    {
        for (int i = 0; i < playAudio.ENVSources.Count; i++)
        {
            for (int j = 0; j < clips.Length; j++)
            {
                if (playAudio.ENVSources[i].clip == clips[j])
                {
                    playAudio.ENVSources[i].Stop();
                }
            }
        }
    }
}
