/*
 * Central sound hub, reached statically through thisScript once Awake has run. Awake builds a GUI
 * pool and an environment pool, the ambient, swim and hat loops, and the music tracks. The static
 * playGUI and playENV route clips into those pools, gated by soundEnabled and musicEnabled. Each
 * frame Update drives music fades and the heli hat loop, and FixedUpdate lowers the ambient loop
 * while music is audible. setENVPitchToTime and resetENVPitch bend or restore environment pitch
 * and listener volume to follow Time.timeScale.
 */
using UnityEngine;
using System.Collections.Generic;

public class playAudio : MonoBehaviour
{
    public static float volumeFar = 0.4f;
    public static float volumeClose = 1;

    public AudioClip menu_checkbox;
    public AudioClip menu_open;
    public AudioClip menu_close;
    public AudioClip menu_whoosh_01;
    public AudioClip menu_whoosh_02;
    public AudioClip menu_whoosh_03;
    public AudioClip menu_whoosh_04;
    public AudioClip menu_startMenu;
    public AudioClip menu_endMenu;
    public AudioClip hat_locked;
    public AudioClip hat_unlocked;
    public AudioClip hat_buy;
    public AudioClip combo;
    public AudioClip slide_up_big;
    public AudioClip slide_up_small;
    public AudioClip slide_down_big;
    public AudioClip slide_down_small;
    public AudioClip achievement_unlock;
    public AudioClip forest_ambience;
    public AudioClip splash_big;
    public AudioClip hippoSwimSlow;
    public AudioClip hippoSwimFast;

    public AudioClip hat_magnet_beep;
    public AudioClip hat_magnet_voltage;
    public AudioClip hat_magnet_explode;
    public AudioClip hat_clock_wind;
    public AudioClip hat_clock_tick;
    public AudioClip hat_clock_alarm;
    public AudioClip hat_heli_spin;
    public AudioClip hat_time_hit;
    public AudioClip hat_time_spin;
    public AudioClip hat_turret_servo_01, hat_turret_servo_02, hat_turret_servo_03;
    public AudioClip hat_turret_fire;
    public AudioClip hat_turret_beep;
    public customAudioClip hippoPant;
    public customAudioClip hippoSniff;
    public customAudioClip hippoExcited;
    public customAudioClip hippoJump;
    public customAudioClip hippoLook;
    public customAudioClip hippoJumpWhoosh;
    public audioClipGroup hippoBites;
    public audioClipGroup hippoChew;
    public audioClipGroup hippoSwallow;
    public audioClipGroup hippoPain;
    public audioClipGroup hippoWorried;
    public audioClipGroup hippoDying;
    public audioClipGroup splashes_in;
    public audioClipGroup splashes_out;
    public audioClipGroup fish_bonks;
    public audioClipGroup fish_thunks;
    public audioClipGroup fish_bites;
    public audioClipGroup fish_chomps;
    public audioClipGroup fish_growls;
    public audioClipGroup fish_tears;
    public audioClipGroup fish_surprises;
    public audioClipGroup fish_slaps;
    public audioClipGroup fish_splats;
    public audioClipGroup fish_bounces;
    public audioClipGroup fish_stabs;
    public audioClipGroup fish_explode;
    public AudioClip rivergod_letter_hit;
    public AudioClip rivergod_gong;
    public AudioClip rivergod_burp;
    public AudioClip rivergod_distant_roar;
    public AudioClip rivergod_squeal;
    public AudioClip rivergod_pain;
    public AudioClip rivergod_roar_01;
    public AudioClip rivergod_roar_02;
    public AudioClip rivergod_rumble_01;
    public AudioClip rivergod_bite_01;
    public AudioClip rivergod_slither_01;
    public AudioClip rivergod_blink_01;
    public AudioClip rivergod_growl_01;
    public AudioClip rivergod_growl_02;
    public AudioClip rivergod_pluck_01;
    public audioClipGroup rivergod_suction;
    public AudioClip rivergod_chime_01;
    public AudioClip rivergod_chime_02;
    public audioClipGroup turret_ricochets;

    /// <summary>
    /// Filled and set up in Awake; musicClip's static helpers walk this list through thisScript.
    /// </summary>
    public List<musicClip> music = new List<musicClip>();
    public musicClip menuTheme;
    public musicClip happyTheme;
    public musicClip attackTheme;
    public musicClip winTheme;
    public musicClip loseTheme_01;
    public musicClip loseTheme_02;
    public musicClip rivergodTheme;
    public AudioClip shiny_ding;

    /// <summary>
    /// Assigned first in Awake, so static callers such as musicClip.fadeAll work only after this
    /// component has awoken.
    /// </summary>
    public static playAudio thisScript;
    public static AudioPool audioGUI;
    public static AudioPool audioENV;
    public static AudioSource audioHATLoop;
    public static float audioHATVol;
    public static AudioSource ambientLoop;
    public AudioSource swimLoop;


    /// <summary>
    /// Each AudioPool constructor appends the sources it creates to the list it is given;
    /// ENVSources also collects every music source plus the swim and ambient loops.
    /// </summary>
    public static List<AudioSource> GUISources = new List<AudioSource>();
    public static List<AudioSource> ENVSources = new List<AudioSource>();
    public static List<AudioSource> MUSICSources = new List<AudioSource>();
    public static List<AudioSource> audioPool = new List<AudioSource>();
    public static int audioPoolInx = 0;
    /// <summary>
    /// AudioPool.playOnSource also returns early while this is false, so clearing it blocks every
    /// pool play, not just the static helpers.
    /// </summary>
    public static bool soundEnabled = true;
    public static bool musicEnabled = true;

    public void Awake()
    {
        thisScript = this;

        //create an audio pool for playing a maximum of 10 independent sounds simultaneously
        for (int i = 0; i < 10; i++)
        {
            GameObject g = new GameObject();
            g.transform.parent = transform;
            audioPool.Add(g.AddComponent<AudioSource>());
            audioPool[i].playOnAwake = false;
            g.name = "Audio Source_" + i.ToString();
        }
        //create an audio source for playing gui sounds
        GameObject gui = new GameObject();
        gui.transform.parent = transform;
        // The GUI pool passes true so its sources ignore the listener pause by default; the
        // environment pool passes false. Each pool starts with 20 sources.
        audioGUI = new AudioPool(gui, GUISources, true);
        gui.name = "Audio Source GUI";
        //create an audio source for playing environmental sounds
        GameObject obj = new GameObject();
        obj.transform.parent = transform;
        audioENV = new AudioPool(obj, ENVSources, false);
        obj.name = "Audio Source ENV";

        {
            //create an audio source for playing ambient loop
            GameObject g = new GameObject();
            g.transform.parent = transform;
            ambientLoop = g.AddComponent<AudioSource>();
            // The ambient loop starts at volume 0, and FixedUpdate then eases it up.
            ambientLoop.playOnAwake = true;
            g.name = "Audio Source AmbientLoop";
            ambientLoop.clip = forest_ambience;
            ambientLoop.Play();
            ambientLoop.volume = 0;
            ambientLoop.loop = true;
        }

        {
            //create an audio source for playing swiming sound
            GameObject g = new GameObject();
            g.transform.parent = transform;
            swimLoop = g.AddComponent<AudioSource>();
            swimLoop.playOnAwake = false;
            g.name = "Audio Source Swimming";
            swimLoop.clip = hippoSwimSlow;
            swimLoop.loop = true;
        }

        {
            GameObject g = new GameObject();
            g.transform.parent = transform;
            audioHATLoop = g.AddComponent<AudioSource>();
            audioHATLoop.playOnAwake = false;
            g.name = "Audio Source Hat Loop";
            audioHATLoop.loop = true;
            // Ignoring listener volume keeps the hat loop at its own level when setENVPitchToTime
            // lowers AudioListener.volume.
            audioHATLoop.ignoreListenerVolume = true;
        }

        //set up music
        music.Add(menuTheme);
        music.Add(happyTheme);
        float[] vals = new float[] { 0, 3.350f, 13.630f, 27.350f, 40.850f };
        // Offsets in seconds used by playRandomStart; index Count - 1 is the track just added.
        music[music.Count - 1].startTimes.AddRange(vals);

        music.Add(attackTheme);
        vals = new float[] { 0.111f, 3.832f, 7.509f, 14.913f, 18.601f, 22.272f, 29.642f, 33.340f, 40.724f, 48.050f };
        music[music.Count - 1].startTimes.AddRange(vals);
        // Raised above the 0.45 default that the other tracks keep.
        music[music.Count - 1].maxVol = 0.6f;

        music.Add(winTheme);
        music.Add(loseTheme_01);
        music.Add(loseTheme_02);
        music.Add(rivergodTheme);

        for (int i = 0; i < music.Count; i++)
        {
            // setup gives each track its source and adds it to both ENVSources and MUSICSources,
            // so it must follow the list being filled.
            music[i].setup();
        }

        // These three play once; musicClip.update restarts only looping sources, so they end
        // instead of repeating.
        winTheme.src.loop = false;
        loseTheme_01.src.loop = false;
        loseTheme_02.src.loop = false;

        //add ambient loops and swim loops to ENV
        ENVSources.Add(swimLoop);
        // Swim and ambient loops join ENVSources, but not MUSICSources, so time-scale pitch
        // changes always reach them.
        ENVSources.Add(ambientLoop);
    }

    public static void resetENVPitch()
    {
        for (int i = 0; i < ENVSources.Count; i++)
        {
            ENVSources[i].pitch = 1;
        }

        // Undoes setENVPitchToTime by restoring normal pitch and full listener volume.
        AudioListener.volume = 1;
    }

    public static void setENVPitchToTime()
    {
        for (int i = 0; i < ENVSources.Count; i++)
        {
            // Once _setup.state reaches setupState.neutral, music sources are skipped and keep
            // their pitch.
            if (MUSICSources.Contains(ENVSources[i]) && _setup.state >= setupState.neutral)
            {
                continue;
            }
            ENVSources[i].pitch = Time.timeScale;
        }
        // e.g. timeScale 0.5 gives pitch 0.5 and listener volume 0.5^1.35, about 0.39.
        AudioListener.volume = Mathf.Pow(Time.timeScale,1.35f);
    }

    public static void playGUI(AudioClip audioClip)
    {
        playGUI(audioClip, 1);
    }
    public static void playGUI(AudioClip audioClip, float vol)
    {
        playGUI(audioClip, vol, 1);
    }
    public static void playGUI(AudioClip audioClip, float vol, float pit)
    {
        playGUI(audioClip, vol, pit, audioType.sfx);
    }
    public static void playGUI(AudioClip audioClip, float vol, float pit, audioType t)
    {
        if (soundEnabled == true && t == audioType.sfx)
        {
            // The last argument 1 makes the source ignore listener volume, so GUI sounds keep full
            // level when the listener is turned down.
            audioGUI.Play(audioClip, vol, pit, 0, 1);
        }
        else if (t == audioType.music && (soundEnabled == true || musicEnabled == true))
        {
            //temporarily enable sound
            bool b = soundEnabled;
            // Music-type GUI clips play if either flag is on; soundEnabled is forced true around
            // the call because playOnSource returns while it is false, then restored.
            soundEnabled = true;
            audioGUI.Play(audioClip, vol, pit, 0, 1);
            soundEnabled = b;
        }
    }


    public static void playENV(AudioClip audioClip)
    {
        playENV(audioClip, 1);
    }

    public static void playENV(AudioClip audioClip, float vol, float pitch = 1)
    {
        if (soundEnabled == true)
        {
            // Passing 0 for both overrides leaves the source on the pool defaults, so environment
            // sounds follow the listener's pause and volume.
            audioENV.Play(audioClip, vol, pitch, 0, 0);
        }
    }

    public void Update()
    {
        if (moose.currentHat.type == hatType.heli)
        {
            // Only the heli hat eases its loop toward audioHATVol, at rate deltaTime times 20;
            // other hats leave the loop volume untouched.
            audioHATLoop.volume = Mathf.Lerp(audioHATLoop.volume, audioHATVol, Time.deltaTime * 20f);
        }

        //update each music src
        for (int i = 0; i < music.Count; i++)
        {
            // Runs every track's fade logic each frame.
            music[i].update();
        }
    }

    /* updates env sources */
    public void FixedUpdate()
    {
        //handle ambient loop when music is on
        float loopVol = 1;
        // Ambient drops toward 0.2 while music is enabled and any track is audible, and returns
        // toward 1 otherwise.
        if (musicEnabled == true && musicClip.musicVolume() > 0)
        {
            loopVol = 0.2f;
        }
        ambientLoop.volume = Mathf.Lerp(ambientLoop.volume, loopVol, Time.deltaTime);
    }

    public static void disableSound()
    {
        // Stops the ambient loop and the GUI pool; the cleared flag then blocks new plays from
        // either pool.
        ambientLoop.Stop();
        audioGUI.StopAll();
        soundEnabled = false;
        

        // The current hat is told, so it can silence its own loops.
        moose.currentHat.soundDisabled();
    }

    public static void enableSound()
    {
        // Restarts the ambient loop, which FixedUpdate keeps at its target volume.
        ambientLoop.Play();
        soundEnabled = true;

        moose.currentHat.soundEnabled();
    }

    public static void disableMusic()
    {
        // Sources are not stopped here; musicClip.update fades each track down while this is
        // false.
        musicEnabled = false;
    }

    public static void enableMusic()
    {
        musicEnabled = true;
    }
}
