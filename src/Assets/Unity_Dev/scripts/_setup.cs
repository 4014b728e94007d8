/*
 * Boots the scene and runs the game's top-level state machine from one MonoBehaviour. Start finds
 * scene objects by name, caches them in static fields, calls the setup of many subsystems in a
 * fixed order, prebuilds the distance labels, spawns three landmines and registers tutorial
 * popups. Update does real-time work that must run even while paused: save data, popups, the
 * spinning-wheel frame index, pause input and fish input. FixedUpdate animates the frenzy text,
 * the camera shake and wobble and the distance bounce. It then branches on the static state (menu,
 * submenus, intro zoom and dive, the swimming variants, death, the sacrifice sequence, the exit
 * from the water) and ends by updating the score, the distance counter and the camera follow. Most
 * transitions set state and reset time to Time.time, and later steps measure elapsed time from it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Nearly all game state lives in static fields, so other classes read and set state, subState and
/// the cached objects directly. The one instance is reachable through thisScript.
/// </summary>
public class _setup : MonoBehaviour 
{
    /// <summary>
    /// Only the ios value changes behaviour in this file: checkInput and the dive switch the UI
    /// orientation through scoreNew when it is set.
    /// </summary>
    public static deviceType device;
	
	public GameObject fruit;
	/// <summary>
	/// Animation frames for a loading wheel. spinningWheelInx walks through them in real time so it
	/// keeps turning while Time.timeScale is 0.
	/// </summary>
	public List<Texture2D> spinningWheel = new List<Texture2D>();
	/// <summary>
	/// Kept as a float so that the fractional advance from each frame adds up between frames.
	/// </summary>
	public static float spinningWheelInx = 0;
	public static float lastSpinningWheelTime = 0;
	
	public Material envMat_selfIllum;
	public Material envMat;
	public Material envMat_spec;
	public Material rivergod_smallTentacles;
	
	/// <summary>
	/// Full-screen fader. Start turns it on, FixedUpdate fades its color toward transparent, and
	/// the none state waits for its alpha before it shows the menu.
	/// </summary>
	public static GUITexture GUIFader;

	public GameObject env;
	
	/// <summary>
	/// The camera rig moved by the zoom, jump, sacrifice and follow logic. Shake and wobble are
	/// applied to the camera below it, so both effects add on top.
	/// </summary>
	public static Transform cameraParent;
	
	public static Transform mooseTrans;
	public static Transform mooseHatRoot;
	public Transform stoolTrans;
	
	public static Transform mooseBody;
	public static SkinnedMeshRenderer mooseSMR;
	
	public GameObject landmine;
	
	public GameObject youreDead;
	public GameObject youMadeIt;
	/// <summary>
	/// Runtime copies of the youreDead and youMadeIt prefabs, made in Start and placed by
	/// resetPopText.
	/// </summary>
	public static GameObject youreDeadText;
	public static GameObject youMadeItText;
	
	public static GUIItem creditsRoot;
	public static GUIItem settingsRoot;
	public static GUIItem messagesRoot;
	public static GUIItem mainMenu_start;
	public static GUIItem mainMenu_score;
	public static GUIItem mainMenu_hat;
	public static GUIItem mainMenu_credits;
	public static GUIItem mainMenu_achievements;
	
	public static GUIItem frenzyText;
	public static float mooseYVol;
	
	/// <summary>
	/// Start fills this list in a fixed order. The menu states loop over it to show, grow, bounce
	/// and hide the main menu buttons.
	/// </summary>
	public static List<GUIItem> mainMenuItems = new List<GUIItem>();
	
	// button bounce
    public static GUIItem button;
    /// <summary>
    /// Index into distanceBounce for the pressed menu button. Each button press sets it to 0 just
    /// before the state changes to bounceButton.
    /// </summary>
    public static int buttonBounceInx = -1;
    public static float pauseBounceInx = -1;

    public static bool bubblesEnabled = true;
    
    public static bool goreDebrisEnabled = true;
    
    public static bool bloodEnabled = true;

    public static Camera cam;
    public static Camera swipeCam;
    
    /// <summary>
    /// 1001 ready-made labels from "0.00m" to "10.0m". The counter indexes this array every step
    /// instead of formatting a string each time.
    /// </summary>
    public static string[] distances = new string[1001];
	/// <summary>
	/// -1 means no counter bounce is running. Otherwise FixedUpdate plays one entry of
	/// distanceBounce per fixed step and returns to -1 after the last one.
	/// </summary>
	public static int distanceBounceInx = -1;
	/// <summary>
	/// A 21-entry scale curve that starts and ends at 1, overshooting to about 1.3 and
	/// undershooting to about 0.77. Both the distance counter and the menu buttons bounce along it.
	/// </summary>
	public static float[] distanceBounce =  { 
		1, 
		1.09412f, 
		1.22600f,
		1.28288f, 
		1.30201f, 
		1.29380f, 
		1.26166f, 
		1.19429f, 
		1.04475f, 
		0.859988f, 
		0.769602f, 
		0.822529f, 
		0.938968f, 
		1.05541f, 
		1.10833f, 
		1.07458f, 
		1.01190f, 
		0.978148f,  
		0.984055f, 
		0.995027f, 
		1 };
	/// <summary>
	/// Blend factor between the curve value and 1. At 0 the full bounce plays. At 0.5 the peak
	/// 1.30201 becomes about 1.151, the half-strength bounce used when the moose leaves the water.
	/// </summary>
	public static float distanceBounceMult = 0;
	
	/// <summary>
	/// Set when the counter first turns green after passing a nonzero best distance, together with
	/// recordTime.
	/// </summary>
	public static int distanceRecordBounceInx = -1;
	public static float recordTime = 0;
	
	/// <summary>
	/// Sub-step counter shared by several states (showScore, waitForPeek, mooseJump, practice
	/// start, sacrifice). Each of them resets it to 0 on entry. Its values only mean something
	/// within the current state.
	/// </summary>
	public static int subState = 0;
	/// <summary>
	/// Third level of step tracking, used by the grab phase of the sacrifice sequence to copy the
	/// grab timing only once after a bite.
	/// </summary>
	public static int subSubState = 0;
	/// <summary>
	/// Counts rune reveals. 1 to 5 reveal the first five runes, 0 means that reveal is over, and in
	/// subState 110 it counts on while later runes appear. 20 and 50 fade the runes out. -1000
	/// marks the sequence as finished, which also keeps mooseSwimming from restarting the happy
	/// theme.
	/// </summary>
	public static int sacrificeState = 0;
	
	/// <summary>
	/// Timestamp of the last transition, read as Time.time - time. Some grab steps set it to a
	/// future time (now plus an animation length), so the elapsed value stays negative until that
	/// animation has had time to finish.
	/// </summary>
	public static float time;
	/// <summary>
	/// Second timer used by subState 68, because that step resets time every half second.
	/// </summary>
	public static float time2;
	
	/// <summary>
	/// Per-step swim speed worked out at the moment the dive turns into swimming.
	/// </summary>
	public float dist = 0;
	
	/// <summary>
	/// The three mines that Start creates at fixed x positions.
	/// </summary>
	public static List<landMine> landmines = new List<landMine>();
	
	public static Water2D water2D;
	public static GameObject tutorial_finger;
	
	public static GUIItem pause;
	public static GUIItem distanceCounter;
	
	public static GameObject envStool;
	public static GameObject envApple;
	public static GameObject mooseStool_01;
	public static GameObject mooseStool_02;
	public static GameObject mooseStool_03;
	public static GameObject mooseApple;
    public static Vector3 distanceOrigScale;
    public static GameObject _GUI_deadText;
    public static GameObject _GUI_winText;
	
	public static Vector3 moosePeekPos;
	public static Vector3 camPeekPos;
	/// <summary>
	/// nextState holds where bounceButton goes once the pressed button has finished bouncing.
	/// </summary>
	public static setupState state = setupState.none;
	public static setupState nextState = setupState.none;
	
	/// <summary>
	/// Set in Start so that other code can reach instance members such as env and localizeHolder.
	/// </summary>
	public static _setup thisScript;
	public Font textFont;
	public GameObject GUIRoot;
	public localizeHolder localizeHolder = new localizeHolder();
	
	// fruit
	public static float postRivergodFishTime;
    /// <summary>
    /// Set by subState 60 and used up once in subState 61, so the roar spawns its fish on one step
    /// only.
    /// </summary>
    public static bool doAddFish = false;

    // catapult
    public static bool swimFast = false;
    
    // camera
	private static float lastRippleTime = 0;
	private static float nextRippleTime = 0;
    /// <summary>
    /// Shake amplitude. States set it, and FixedUpdate lerps it toward 0 every step.
    /// </summary>
    public static float camShake;
    /// <summary>
    /// Wobble amplitude driving a circular camera offset and a roll. It decays more slowly than the
    /// shake.
    /// </summary>
    public static float camWobble;
    
    /// <summary>
    /// Moose y at the moment the dive becomes swimming. Bobbing and the follow camera's height are
    /// both measured from it.
    /// </summary>
    private float origY;
    private float mooseY;
    /// <summary>
    /// Moose x at that same moment. The score is the fraction of the way from startX to
    /// swimUpstreamDist, times 10.
    /// </summary>
    private float startX;
    
    /// <summary>
    /// The target speed is set once at the dive. The actual speed starts at 0 and eases toward the
    /// target every fixed step, so swimming starts gently.
    /// </summary>
    private float mooseTargetSpeed;
    private float mooseActualSpeed;
    
    /// <summary>
    /// Pause toggle guard: 0 waits for every touch and escape to be released, and 1 accepts one
    /// press. A held finger therefore can't toggle pause over and over.
    /// </summary>
    public static int inputState = 0;
    public float lastUpdateTime = 0;
    
    // gamestates
    public static bool playBigSplash = true;
    public static bool playSparkle = true;
    public static bool rivergodBeaten = false;
	/// <summary>
	/// How many fish the river god spits out on its next roar, clamped to between 1 and 5. It goes
	/// up by 1 after each roar, so the first roar gives 1 fish and the fifth and later roars give
	/// 5.
	/// </summary>
	public static int rivergodmisses = 1;
	/// <summary>
	/// Subtate 90 ends the eye rounds once this reaches 5, and subState 71 raises the gong pitch
	/// with it.
	/// </summary>
	public static int eyeJabCount = 0;
	/// <summary>
	/// Stage of the stool-eating sounds (0 to 4) during the exit from the water. Each bite or
	/// swallow plays once as its stage is passed.
	/// </summary>
	public static int chairBiteState = 0;
    	
    // lose
    public static string[] loseText = {
    	"Haha!",
    	"How embarassing.",
    	"Oh well.",
    	"Keep practicing.",
    	"Shucks!",
    	"Ouch.",
	    "That was painful!",
    	"Try again?",
    	"How sad.",
    	"What a shame.",
    	"What a tragedy.",
    	"No fruit for you!",
    	"Try harder.",
    	"Whoops.",
    	"Gosh!",
    	"Don't cry!",
    	"How funny!",
    	"What a twist!",
    	"Oh, come on!",
    	"What a letdown.",
    	"I'm disappointed!",
    	"Retry?",
    	"Try not to lose next time.",
    	"Abysmal!",
    	"Pay better attention!",
    	"You can do better.",
    	"How terrible!",
    	"Bummer.",
    	"Fail!",
    	"Lame!",
    	"What a drag.",
    	"This was not a triumph.",
    	"Be happy this is just a game.",
    	"Give it another shot!",
    	"Dont feel glum, chum.",
    	"How morbid!",
    	"Disgusting!",
    	"Sacrebleu!",
    	"What a sad day.",
    	"Boo hoo!",
    	"Start over.",
    	"Don't let your friends know.",
    };
    
    // win
    public static string[] winText = {
    	"I'm so proud of you!", 
    	"Gee whiz!",
    	"Yipeeee!",
		"Good job, bucko!",
    	"Awesome job!",
    	"Hi-five!",
    	"Woah! I can't believe it!",
    	"How unlikely!",
    	"Well done!",
    	"Cheerio!",
    	"Nobody saw that coming!",
    	"How delightful!",
    	"Nice!",
    	"Unbelievable!",
    	"How exciting!",
    	"Tell your friends!",
    	"Tell the world!",
    	"It must be your lucky day!",
    	"What a shock!",
    	"You're the best around!",
    	"Time to celebrate!",
    	"Woohoo!",
    	"Yeehaw!",
    	"Pat yourself on the back!",
    	"Tell everyone you know!",
    	"I'll go tell the president!",
    	"Hope you had fun!",
    	"Congratulations!",
    	"The worst is over!",
    	"Now you can relax!",
    	"Wasn't that fun?",
    	"That was easy!",
    	"You made that look easy!",
    	"Everyone is so proud of you!",
    	"What a relief!",
    	"Phew! That was close!",
    	"Oh boy!",
    	"Neato!",
    	"Swell!",
    	"You're so talented!",
    	"You're awesome!",
    	"You've got the skills!",
    	"You've got what it takes!",
    	"I'm impressed!",
    	"What a nice surprise!",
    	"Your hard work paid off!",
    	"Oh, how wonderful!",
    };
    
    /// <summary>
    /// Puts both result texts under the camera rig at fixed local offsets and scales and hides
    /// them. The death and win branches turn them back on later.
    /// </summary>
    public static void resetPopText()
    {
    	youreDeadText.transform.parent = cameraParent;
    	youreDeadText.transform.localPosition = new Vector3(0, 0.155f, 0);
    	youreDeadText.transform.localScale = Vector3.one * 0.085f;
    	youreDeadText.SetActive(false);
    	
    	youMadeItText.transform.parent = cameraParent;
		youMadeItText.transform.localPosition = new Vector3(0.135f, 0.125f, 0);
    	youMadeItText.transform.localScale = Vector3.one * 0.08f;
    	youMadeItText.SetActive(false);
    }
    
    /// <summary>
    /// Win check, called every step from the swimming states. It triggers when the distance reaches
    /// its cap of 10 and no active fish is holding a bite.
    /// </summary>
    public void checkShouldExitWater()
    {
    	if ( scoreCounter.distance >= 10 )
    	{
    		bool doExit = true;
    		// A single fish in attackAction's biteHold state blocks the exit, so the loop stops at
    		// the first one it finds.
    		for ( int i = 0; i < fish.activeFish.Count; i++ )
    		{
    			if ( fish.activeFish[i].currentAction is fishAction_attack )
				{
					if ( (fish.activeFish[i].currentAction as fishAction_attack).state == fishAttack.biteHold )
					{
						doExit = false;
						break;
					}
				}
    		}
    		
    		if ( doExit )
    		{
                // Rewind before Play restarts the clip from its first frame even if it was played
                // before. The environment and the moose start exit_water together so that they
                // stay in sync.
                env.animation.Rewind("exit_water");
                mooseTrans.animation.Rewind("exit_water");
                env.animation.Play("exit_water");
                mooseTrans.animation.Play("exit_water");
                
                // After this change the swimming branches stop calling this method, so the exit
                // triggers only once.
                state = setupState.mooseExitWater;
                
                musicClip.stopAll();
                playAudio.playGUI(playAudio.thisScript.winTheme._clip, 0.7f, 1, audioType.music);
                playAudio.thisScript.swimLoop.Stop();
                
                moose.currentHat.finish();
              
                // Half-strength counter bounce. The misc block at the end of FixedUpdate skips
                // mooseExitWater, so the yellow color set here stays.
                distanceBounceInx = 0;
				distanceBounceMult = 0.5f;
    			distanceCounter.guiText.color = colors.yellow;
    			
				moose.stars_02.Emit();
				
				pause.guiText.enabled = false;
    		}
    	}
    }

	/// <summary>
	/// Order matters here. Scene objects and GUIItems are cached before any subsystem setup that
	/// reads them, saveData.setup runs before the hat unlocks and the score read, and setDifficulty
	/// runs after the starting hat has been chosen.
	/// </summary>
	void Start () 
	{
        device = deviceType.desktop;
        // The second assignment replaces the first, so device is android and the ios-only branches
        // in this class don't run.
        device = deviceType.android;
        
        GameObject.Find("_preloader").GetComponent<_preloader>().setup();
        
		SmartIAPListener.debug = false;
		if ( SmartIAPListener.debug )
		{
			Debug.Log("WARNING: IAP plugin is in debug mode!");
		}
		
		_debug.setup();
		resolution.setup();
		GUIRoot.SetActive(true);
	
		// Other classes reach this instance through thisScript, so it is set before the subsystem
		// setups run.
		thisScript = this;
		
		// moose.helmet and mooseHatRoot point at the same transform.
		moose.helmet = GameObject.Find("mooseHatRoot").transform;
		mooseHatRoot = GameObject.Find("mooseHatRoot").transform;
		
		cameraParent = GameObject.Find("_cameraParent").transform;
		cam = GameObject.Find("Main Camera").camera;
        swipeCam = GameObject.Find("Swipe Camera").camera;
		
		mooseTrans = GameObject.Find("moose_01").transform;
		mooseBody = GameObject.Find("jungleMoose_body").transform;
		mooseSMR = GameObject.Find("moose").GetComponent<SkinnedMeshRenderer>();
		stoolTrans = GameObject.Find("stool").transform;
		
		// The fader starts on so the scene opens covered. FixedUpdate fades it out after the first
		// quarter second of real time.
		GUIFader = GameObject.Find("GUI_fader").guiTexture;
		GUIFader.enabled = true;
		
		_GUI_deadText = GameObject.Find("_GUI_deadText");
		_GUI_deadText.guiText.enabled = false;
		
		_GUI_winText = GameObject.Find("_GUI_winText");
		_GUI_winText.guiText.enabled = false;
		
		tutorial_finger = GameObject.Find("finger_swipe");
		tutorial_finger.SetActive(false);

		// Each menu root is wrapped in a GUIItem, which also records the object's original scale
		// and position for later bounces and scale-ups.
		settingsRoot = new GUIItem(GameObject.Find("_GUI_settings"));
		messagesRoot = new GUIItem(GameObject.Find("_GUI_messages"));
		creditsRoot = new GUIItem(GameObject.Find("_GUI_credits"));
		mainMenu_start = new GUIItem(GameObject.Find("_GUI_center_start"));
		mainMenu_score = new GUIItem(GameObject.Find("_GUI_center_scoreboards"));
		mainMenu_hat = new GUIItem(GameObject.Find("_GUI_center_swap"));
		mainMenu_achievements = new GUIItem(GameObject.Find("_GUI_center_achievements"));

		// The menu states show, grow and hide the buttons in this order.
		mainMenuItems.Add(mainMenu_start);
		mainMenuItems.Add(messagesRoot);
		mainMenuItems.Add(settingsRoot);
		mainMenuItems.Add(creditsRoot);
		mainMenuItems.Add(mainMenu_hat);
		mainMenuItems.Add(mainMenu_score);
		mainMenuItems.Add(mainMenu_achievements);
		
		frenzyText = new GUIItem(GameObject.Find("GUI_frenzy"));
		distanceCounter = new GUIItem(GameObject.Find("_GUI_distance"));
		pause = new GUIItem(GameObject.Find("_GUI_pause"));
		// Hidden until the misc block turns them on once the state reaches zoomToChar.
		pause.guiText.enabled = false;
		distanceCounter.guiText.enabled = false;
		distanceOrigScale = distanceCounter.transform.localScale;
		
		// Copies are made instead of using the prefabs directly, so resetPopText and the result
		// branches can move and animate them.
		youreDeadText = Instantiate(youreDead) as GameObject;
		youMadeItText = Instantiate(youMadeIt) as GameObject;
		
		// Every letter child gets the self-illuminated environment material, replacing the one in
		// the prefab.
		foreach ( Transform letterTrans in youreDeadText.transform )
		{
			letterTrans.renderer.sharedMaterial = envMat_selfIllum;
		}
		
		foreach ( Transform letterTrans in youMadeItText.transform )
		{
			letterTrans.renderer.sharedMaterial = envMat_selfIllum;
		}
		
		resetPopText();
		
		water2D = GameObject.Find("waterLine").GetComponent<Water2D>();
		
		
		env = GameObject.Find("env_01");
		
		// scale_up starts at speed 0, so the environment holds on its first frame until the
		// playAnimation state sets its speed to 1.
		env.animation.Stop();
		env.animation.Play("scale_up");
		env.animation["scale_up"].speed = 0;
		
		
		popups.setup();
		fish.setup();
		
		
		// Tints the shared water material. Every renderer using that material changes color.
		fishScript.thisScript.waterMat = water2D.renderer.sharedMaterial;
		fishScript.thisScript.waterMat.color = new Color(80f/255f, 175f/255f, 250f/255f, 1f);
		
		Transform[] mooseChildTrans = mooseTrans.GetComponentsInChildren<Transform>();
		Component[] envChildTrans = GameObject.Find("env_01").GetComponentsInChildren<Transform>();
		// Finds the apple and stool inside env_01 by name. If several children share a name, the
		// last one found wins.
		foreach ( Transform t in envChildTrans )
		{
			if ( t.gameObject.name == "apple" )
			{
				envApple = t.gameObject;
			}
			else if( t.gameObject.name == "stool" )
			{
				envStool = t.gameObject;
			}
		}
		
		GameObject.Find("_moose").GetComponent("hats").GetComponent<hats>().setup();
		
		difficulty.setup();
		credits.setup();
		settings.setup();
		achievements.setup();
		messages.setup();
		
		// Limits hat_bounce to the hat root, so it can blend over the moose's other animations
		// without moving the body.
		mooseTrans.animation["hat_bounce"].AddMixingTransform(mooseHatRoot);
		
		score.setup();
		scoreNew.setup();
		
		saveData.setup();
		
		// The practice and big hats are unlocked again on every launch.
		hatType unlocked = hatType.big;
		saveData.unlockHat(hatType.practice, ref unlocked);
		saveData.unlockHat(hatType.big, ref unlocked);
		
		// Players whose best practice distance is still under 10 (the win distance) start on the
		// practice hat and difficulty 0. Everyone else starts on index 1.
		if ( saveData.data.hatScores[saveData.hatPracticeInx].bestDistance < 10 )
		{
			difficulty.currentHatInx = 0;
			difficulty.difficultyInx = 0;
		}
		else
		{
			difficulty.currentHatInx = 1;
			difficulty.difficultyInx = 1;
		}
		
		// Builds the label for every hundredth of a metre. For example i = 537 gives 5.37
		// formatted with N2 and "5.37m". The N2 format follows the current culture's decimal
		// separator. Index 1000 gets the fixed text "10.0m".
		for ( int i = 0; i < 1001; i++ )
		{
			if ( i < 1000 )
			{
				string numText = (i/100f).ToString("N2");
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("{0}m", numText);
				
				distances[i] = sb.ToString();
			}
			else
			{
				distances[i] = "10.0m";
			}
		}
		
		// Three mines share y -0.75 and sit at x 0.35, -0.1 and -0.55.
		for ( int i = 0; i < 3; i++ )
		{
			float x = 0;
			if ( i == 0 )
			{
				x = 0.35f;
			}
			else if ( i == 1 )
			{
				x = -0.1f;
			}
			else
			{
				x = -0.55f;
			}
			
			landmines.Add(new landMine(landmine, x, -0.75f));
		}
		
		// Runs after the hat and difficulty indices above have been set, so it applies the chosen
		// starting hat.
		difficulty.setDifficulty();
		iaps.setup();
		screenshots.setup();
		ads.setup();
		
		Texture2D tempTex = GameObject.Find("_GUI_hat_practice").guiTexture.texture as Texture2D;
		
		// Registers the tutorial and notice popups in achievements.miscAchievementList. Each has
		// two text lines, the achievementType2 key that achievementPopup looks up, the name of a
		// scene object and a waitTime.
		achievement tempAchievement = new achievement(
				"Bounce them off antlers to kill them!", 
				"Swipe up over fish to toss them,",
				achievementType.none,
				achievementType2.finger_tutorial,
				"_GUI_hat_practice");
		tempAchievement.waitTime = 6f;
		achievements.miscAchievementList.Add(tempAchievement);
		
		tempAchievement = new achievement(
				"Fish don't bite in practice mode!", 
				"Aim carefully and don't worry...",
				achievementType.none,
				achievementType2.practice_mode_alert,
				"_GUI_hat_practice");
		tempAchievement.waitTime = 6f;
		achievements.miscAchievementList.Add(tempAchievement);
		
		tempAchievement = new achievement(
				"Try the \"Practice Hat\"!", 
				"Unable to win?",
				achievementType.none,
				achievementType2.practice_greeting,
				"_GUI_center_swap");
		tempAchievement.waitTime = 6f;
		achievements.miscAchievementList.Add(tempAchievement);

		tempAchievement = new achievement(
				"Go to the hat menu to swap hats!", 
				"You are currently in practice mode.",
				achievementType.none,
				achievementType2.practice_mode,
				"_GUI_center_swap");
		tempAchievement.waitTime = 6f;
		achievements.miscAchievementList.Add(tempAchievement);

		tempAchievement = new achievement(
				"Try the next hat!", 
				"When you feel ready...",
				achievementType.none,
				achievementType2.practice_done,
				"_GUI_hat_big");
		tempAchievement.waitTime = 5f;
		achievements.miscAchievementList.Add(tempAchievement);

		tempAchievement = new achievement(
				"Click here to get the latest version!", 
				"Jungle Moose has been updated!",
				achievementType.none,
				achievementType2.newVersion,
				"GUI_app_store");
		tempAchievement.waitTime = 5;
		achievements.miscAchievementList.Add(tempAchievement);
		
		tempAchievement = new achievement(
				"Click \"NAME\" to choose a real name!", 
				"Anonymous? Anonymooose!",
				achievementType.none,
				achievementType2.change_name,
				"GUI_change_name");
		tempAchievement.waitTime = 4;
		achievements.miscAchievementList.Add(tempAchievement);
	}
	
	/// <summary>
	/// Treats the water as centred on x = 0 with the given width. It returns the distance from the
	/// left edge and the full width. For example width 4 and objX 1 give xMin -2, dist 3 and width
	/// 4.
	/// </summary>
	public static Vector2 getWaterInfo(float objX)
	{
		float xMin = -(water2D.width / 2f);
		float xMax = -xMin;
		float width = xMax - xMin;
		float dist = objX - xMin;
		
		return new Vector2(dist, width);
	}
	
    /// <summary>
    /// Makes a ripple in the water spring nearest to objX, scaled by the idle factor. progress
    /// flips the position (1 - dist/width), so spring columns are counted from the opposite side:
    /// objX 1 with width 4 gives progress 0.25.
    /// </summary>
    public static void mooseSplash(float objX, float scale, bool force)
    {
    	Vector2 tempInfo = getWaterInfo(objX);
    	float dist = tempInfo.x;
    	float width = tempInfo.y;
		float progress = 1 - (dist / width);
		
		// Ripples are throttled to one every 0.1 to 0.2 seconds unless force is set. The dive uses
		// force for its burst of splashes.
		if ( Time.time - lastRippleTime > nextRippleTime || force )
		{
			water2D.MoveSpring((int) (water2D.columns.Length * progress), water2D.idleFactor * scale);
			lastRippleTime = Time.time;
			nextRippleTime = Random.Range(0.1f, 0.2f);
		}
    }
    
    /// <summary>
    /// Returns the height of the spring column under objX, using the same flipped mapping as
    /// mooseSplash. The index is clamped to a valid column. Callers add this height minus 1 to
    /// origY to bob the moose.
    /// </summary>
    public static float getMooseBouyancy(float objX)
    {
    	Vector2 tempInfo = getWaterInfo(objX);
    	float dist = tempInfo.x;
    	float width = tempInfo.y;
		float progress = 1 - (dist / width);
    
    	return water2D.columns[(int)Mathf.Max(0, Mathf.Min(water2D.columns.Length-1, water2D.columns.Length * progress))].Height;
    }
    
    /// <summary>
    /// Pause toggle, called from Update only while the pause button is visible. Touch and escape
    /// are both read through control. A press acts only after a release (state 0 to 1), and then
    /// the guard goes back to 0.
    /// </summary>
    public static void checkInput()
    {
		if ( inputState == 0 )
    	{
    		if ( !control.isTouching() && !control.escaped() )
    		{	    			
    			inputState = 1;
    		}
		}
    	else if ( inputState == 1 )
    	{
			if ( control.isTouching() || control.escaped() )
			{
				Vector3 pausePos = cam.ViewportToScreenPoint(pause.transform.position);
				Vector3 touchPos = control.touchPosition();
				
				// Only pause is offered as a hit target, so touchingItem can only report pause or
				// the escape result.
				GUIItem.touchingItems.Clear();
				GUIItem.touchingItems.Add(pause);
				
				GUIItem item = GUIItem.touchingItem();

				// Escape can only pause the game. It can't unpause, because it is ignored while
				// Time.timeScale is 0, but tapping the button toggles both ways.
				if ( (item == GUIItem.escape && Time.timeScale > 0) || item == pause )
			    {
			    	if ( Time.timeScale > 0 )
			    	{
			    		if ( device == deviceType.ios )
			    		{
			    			scoreNew.makeUILandscape();
			    		}
			    		
			    		score.showPause();
						playAudio.playGUI(playAudio.thisScript.menu_close);
						playAudio.thisScript.swimLoop.Stop();
			    	}
			    	else
			    	{
			    		if ( device == deviceType.ios )
			    		{
			    			scoreNew.makeUIPortrait();
			    		}
			    		
						score.unPause();
				    	playAudio.playGUI(playAudio.thisScript.menu_open);
				    	if ( playAudio.soundEnabled )
				    	{
				    		playAudio.thisScript.swimLoop.Play();
				    	}
			        }
			    }
			    
			    // Every press disarms the guard, whether or not it hit the button, so the next
			    // toggle needs another release.
			    inputState = 0;
			}
    	}
    }
    
    /// <summary>
    /// Hit test with a circle around the item, whose position is treated as viewport coordinates.
    /// The radius is 5% of the mean screen side: 1920x1080 gives (3000/2) * 0.05 = 75 pixels.
    /// </summary>
    public static bool mouseInRect(GUIItem item)
    {
    	float radius = ((Screen.width + Screen.height) / 2f) * 0.05f;
		Vector3 itemScreenPos = cam.ViewportToScreenPoint(item.transform.position);
		itemScreenPos.z = 0;
		
		if ( Vector3.Distance(control.touchPosition(), itemScreenPos) < radius )
		{
			return true;
		}
		
		return false;
    }
    
    /// <summary>
    /// Projects the renderer's world bounds to screen space and checks the touch against them. x
    /// must lie between the projected max and min with max on the left, and y between min and max.
    /// </summary>
    public static bool mouseInRect(MeshRenderer rect)
    {
		Vector3 upVector = cam.WorldToScreenPoint(rect.bounds.max);
		Vector3 downVector = cam.WorldToScreenPoint(rect.bounds.min);
		
		if ( control.touchPosition().x > upVector.x )
		{
			if ( control.touchPosition().x < downVector.x )
			{
				if ( control.touchPosition().y > downVector.y )
				{
					if ( control.touchPosition().y < upVector.y )
					{
						return true;
					}
				}
			}
		}
		
		return false;
    }
    
    /// <summary>
    /// Busy loop of 25 million additions that holds up the frame that calls it.
    /// </summary>
    public static void simulateLag()
    {
    	for ( int i = 0; i < 25000000; i++ )
    	{
    		int asdf = 2 + i;
    	}
    }
    
    /// <summary>
    /// Real seconds since the last Update. Unlike Time.deltaTime it doesn't depend on
    /// Time.timeScale.
    /// </summary>
    public static float deltaTime = 0;
    public static float lastTime = 0;
	/// <summary>
	/// Unity keeps calling Update while Time.timeScale is 0, so everything that must work while
	/// paused happens here instead of in FixedUpdate.
	/// </summary>
	void Update () 
	{
		deltaTime = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
		
		saveData.update();
		
		achievements.updatePopup();
		
		if ( control.isTouching() )
		{
		}
		
		// Moves 24 frames per real second. When the index passes the last frame it goes back to 0
		// and drops the leftover fraction.
		spinningWheelInx += ( Time.realtimeSinceStartup - lastSpinningWheelTime ) * 24;
		lastSpinningWheelTime = Time.realtimeSinceStartup;
		if ( spinningWheelInx > spinningWheel.Count - 1 )
		{
			spinningWheelInx = 0;
		}
		
		if ( Time.timeScale == 0 )
		{
			// FixedUpdate doesn't run at timeScale 0, so the score script's fixed step is called
			// by hand while paused to keep the score UI working.
			score.thisScript.FixedUpdate();
		}
		
		if ( pause.guiText.enabled == true )
		{
			checkInput();
		}
		
		// Fish input is only handled while the game is running and after the misc block has
		// enabled it at the start of swimming.
		if ( Time.timeScale > 0 && fish.doProcessInput )
		{
			fish.processInput();
		}
		
		screenshots.update();

	}
	
	public static float frenzyTextTime = 0;
	/// <summary>
	/// Order inside one step: effects and camera first, then the state branch, then the score, then
	/// the counter and camera follow. Some branches return early and skip the score and follow
	/// steps for that step.
	/// </summary>
	void FixedUpdate () 
	{
		// While visible, the frenzy text shakes slightly around its original position. For 3
		// seconds after frenzyTextTime it grows back to full size, then it shrinks fast and
		// switches off once its x scale is below 0.0075.
		if ( frenzyText.guiText.enabled )
		{
			frenzyText.transform.localPosition = frenzyText.origPosition + Random.onUnitSphere * 0.0025f;
			
			if ( frenzyText.isEnabled )
			{
				frenzyText.transform.localScale = Vector3.Lerp(frenzyText.transform.localScale, frenzyText.origScale, Time.deltaTime * 1.5f);
				
				if ( Time.time - frenzyTextTime > 3 )
				{
					frenzyText.isEnabled = false;
				}
			}
			else
			{
				frenzyText.transform.localScale = Vector3.Lerp(frenzyText.transform.localScale, Vector3.zero, Time.deltaTime * 20);
				if ( frenzyText.transform.localScale.x < 0.0075 )
				{
					frenzyText.set(false);
				}
			}
		}
		
		JMProfiler.Begin("mooseY");
		
		// moose splash sound
		float mooseMinVol = 0.5f;
		float mooseMaxVol = 1f;
		float mooseMinY = 0.5f;
		float mooseMaxY = 1.0f;
		// Clamps 0.5 + (1 + y) to the range 0.5 to 1, where y is the moose's world y. For example
		// y = -0.8 gives 0.7, y = 0 gives 1.5 which is clamped to 1, and y = -1 or lower gives
		// 0.5.
		mooseYVol = Mathf.Max(mooseMinVol, Mathf.Min(mooseMaxVol, mooseMinY + ((mooseMaxY - ( -mooseTrans.position.y))) ) );
		
		JMProfiler.End();
		
		JMProfiler.Begin("global updatefish");
		fish.updateFish();
		JMProfiler.End();
		
		// stuff that will make the camera shake and spin
		control.canSwipe = false;
		fish.canDetach = false;
		Vector3 camPos = Vector3.zero;
		
		JMProfiler.Begin("camPos");
		if ( camShake > 0 )
		{
			// Lerp decay: with a 0.02 second fixed step the shake loses 20% per step. The random
			// offset moves the camera's parent.
			camShake = Mathf.Lerp(camShake, 0, Time.deltaTime * 10);
			camPos += new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0) * camShake;
		}
		
		cam.transform.parent.localPosition = camPos;
		
		camPos = Vector3.zero;
		// Sets the rotation from scratch every step, with yaw 180 plus any wobble roll, so nothing
		// else keeps a lasting camera rotation.
		Vector3 camRot = new Vector3(0, 180, 0);
		
		if ( camWobble > 0 )
		{
			float amp = 0.2f;
			// Uses the hat's realtimeSinceStartup as its clock, giving a circle of radius 0.2 *
			// camWobble.
			float x = Mathf.Sin(moose.currentHat.realtimeSinceStartup * 3f) * amp * camWobble;
			float y = Mathf.Cos(moose.currentHat.realtimeSinceStartup * 3f) * amp * camWobble;
			
			camPos += new Vector3(x, y, 0);
			// The decay is multiplied again by timeScale, so in slow motion the wobble dies away
			// more slowly.
			camWobble = Mathf.Lerp(camWobble, 0, Time.deltaTime * 1.5f * Time.timeScale);
			camRot.z = Mathf.Sin(moose.currentHat.realtimeSinceStartup * 2) * camWobble * 7.5f;
		}
		
		cam.transform.localPosition = new Vector3(camPos.x, camPos.y, cam.transform.localPosition.z);
		
		cam.transform.localEulerAngles = camRot;
		
		JMProfiler.End();
        
        JMProfiler.Begin("distanceRecordCheck");
		// doStable lets the end of the step ease the rig toward the follow position. States that
		// steer the camera themselves set it to false. doScore lets the distance update.
		bool doStable = true;
		bool doScore = false;
		
		if ( distanceBounceInx >= 0 )
		{
			// Scales from distanceCounter.origScale, one curve entry per fixed step, blended
			// toward 1 by distanceBounceMult.
			distanceCounter.transform.localScale = distanceCounter.origScale * Mathf.Lerp(distanceBounce[distanceBounceInx], 1, distanceBounceMult);
			
			distanceBounceInx++;
			if ( distanceBounceInx >= distanceBounce.Length )
			{
				distanceBounceInx = -1;
			}
		}
        JMProfiler.End();
		
		// === ANIMATE MOOSE ===
			
			// start out swimming slow and downstream
			mooseActualSpeed = Mathf.Lerp(mooseActualSpeed, mooseTargetSpeed, Time.deltaTime * 2.5f);
			
			// The x position the moose swims toward. Reaching it means a distance of 10.
			float swimUpstreamDist = -0.215f;
			
			// Fades the screen in once a quarter second of real time has passed, except while the
			// score screen is showing.
			if ( Time.realtimeSinceStartup > 0.25f && !score.showScore )
			{
				GUIFader.color = Color.Lerp(GUIFader.color, new Color(0, 0, 0, 0), Time.deltaTime * 3);
			}
	
			// Menu entry: hides the stool and apple props on the moose. It starts the menu theme
			// once the fader alpha drops below 0.25, and below 0.05 it turns the menu buttons on
			// at zero scale so they grow in later.
			if ( state == setupState.none )
			{
				JMProfiler.Begin("setupState.none");
				
				playAudio.audioHATVol = playAudio.volumeFar;
				
				mooseStool_01.renderer.enabled = false;
				mooseStool_02.renderer.enabled = false;
				mooseStool_03.renderer.enabled = false;
				mooseApple.renderer.enabled = false;
				
				// fade in
				if ( GUIFader.color.a < 0.25f )
				{
					playAudio.thisScript.menuTheme.play();
				}
				
		        if ( GUIFader.color.a < 0.05 )
		        {
		        	state = setupState.playAnimation;
		        	
		        	// make buttons show
		        	for ( int i = 0; i < mainMenuItems.Count; i++ )
		        	{
		        		mainMenuItems[i].set(true);
		        		mainMenuItems[i].transform.localScale = Vector3.zero;
		        	}
		        }
		        
		        // The fruit count is kept hidden at zero scale until later states call
		        // showFruitCount.
		        difficulty.fruitCountText.transform.localScale = Vector3.zero;
		        
		        time = Time.time;
				
				JMProfiler.End();
			}
			else if ( state == setupState.playAnimation )
			{
				JMProfiler.Begin("setupState.playAnimation");
				
				
				// Restarts scale_up at normal speed with idle_01 queued after it. A practice
				// greeting shows if the player isn't on the practice hat,
				// saveData.data.totalGameLiveTime / 1200 is below 10 and no popup is open. On the
				// practice hat a practice-mode notice shows instead.
				env.animation.Stop();
		        env.animation.Play("scale_up");
		        env.animation["scale_up"].speed = 1;
		        env.animation.CrossFadeQueued("idle_01", 0.5f);
		        
				state = setupState.animationPreroll;
				time = Time.time;
				
				difficulty.showFruitCount();
			
				playAudio.playGUI(playAudio.thisScript.menu_startMenu);
				
				JMProfiler.End();
				
				if ( moose.currentHat.type != hatType.practice && (saveData.data.totalGameLiveTime/1200f) < 10 && achievements.isShowingAchievement() == false )
				{
					achievements.achievementPopup(achievementType2.practice_greeting);
				}
				else if ( moose.currentHat.type == hatType.practice && achievements.isShowingAchievement() == false )
				{
					achievements.achievementPopup(achievementType2.practice_mode);
				}
			}
			else if ( state == setupState.animationPreroll )
			{
				// Short 0.3 second preroll before the menu can react.
				if ( Time.time - time > 0.3 )
				{
					state = setupState.waitForNoInput;
				}	
			}
			else if ( state == setupState.waitForNoInput )
			{
				// Grows the buttons and waits until the finger has lifted and 75% of scale_up has
				// passed since the time set in playAnimation. Menus that come back here later find
				// that time long past, so only the release matters then.
				JMProfiler.Begin("setupState.waitForNoInput");
				
				playAudio.audioHATVol = playAudio.volumeFar;
				
				for ( int i = 0; i < mainMenuItems.Count; i++ )
	        	{
	        		mainMenuItems[i].scaleUp();
	        	}
	        	
	        	// message on getting record
	        	messages.updateDisplay();
				
				difficulty.showFruitCount();
	        	
				if ( control.isTouching() == false )
				{
					if ( Time.time - time >= env.animation["scale_up"].length * 0.75f )
					{
						state = setupState.waitForInput;
					}
				}
				
				JMProfiler.End();
			}
			else if ( state == setupState.waitForInput )
			{
				JMProfiler.Begin("setupState.waitForInput");
				
				
				for ( int i = 0; i < mainMenuItems.Count; i++ )
	        	{
	        		mainMenuItems[i].scaleUp();
	        	}
	        	
	        	// message on getting record
	        	messages.updateDisplay();
				
				difficulty.showFruitCount();
				
				// A touch is tested against the menu buttons. Each hit starts the button bounce
				// with nextState set to where the menu should go, and some hits reset the state of
				// the screen they open.
				if ( control.isTouching() )
				{
					// check to see if touching button
					GUIItem.touchingItems.Clear();
					GUIItem.touchingItems.Add(mainMenu_start);
					GUIItem.touchingItems.AddRange(mainMenuItems);
					
                    GUIItem item = GUIItem.touchingItem();
                    
                    if ( item == mainMenu_start )
                    {
                    	// Clears the one-shot flags on the moose sounds so they can play again
                    	// during this run's intro.
                    	playAudio.thisScript.hippoPant.played = false;
                    	playAudio.thisScript.hippoSniff.played = false;
                    	playAudio.thisScript.hippoExcited.played = false;
                    	playAudio.thisScript.hippoJump.played = false;
                    	playAudio.thisScript.hippoLook.played = false;
                    	
						nextState = setupState.zoomToChar;
                        state = setupState.bounceButton;
                        
                        button = mainMenu_start;
                        
                        buttonBounceInx = 0;
                        
                        playAudio.playGUI(playAudio.thisScript.menu_open);
                        playAudio.playGUI(playAudio.thisScript.menu_whoosh_02);
                        
                        musicClip.fadeAll();
                        
                        scoreCounter.newPlay();
                    }
                    else if ( item == mainMenu_hat )
	                {
					    difficulty.state = diffState.none;
					    
	                    button = mainMenu_hat;
	                    
	                    nextState = setupState.changeDifficulty;
	                    state = setupState.bounceButton;
	                    
	                    buttonBounceInx = 0;
	                    
	                    playAudio.playGUI(playAudio.thisScript.menu_open);
                    }
                    else if ( item == mainMenu_score )
                    {
                        button = mainMenu_score;
                        
                        nextState = setupState.showScore;
                        state = setupState.bounceButton;
                        
                        buttonBounceInx = 0;
                        
                        subState = 0;
                        
                        playAudio.playGUI(playAudio.thisScript.menu_open);
                        playAudio.playGUI(playAudio.thisScript.slide_up_big, 0.5f);
                        
                        scoreNew.cameFromGameoverScreen = false;                        
                    }
					else if ( item == mainMenu_achievements )
					{
						achievements.state = achievementState.none;
						button = mainMenu_achievements;
						
						nextState = setupState.showAchievements;
						state = setupState.bounceButton;
						
						buttonBounceInx = 0;
						
						playAudio.playGUI(playAudio.thisScript.menu_open);
						
						subState = 0;
					}
                    else if ( item == creditsRoot )
                    {
					    credits.state = creditState.none;
					    
	                    button = creditsRoot;
	                    
	                    nextState = setupState.showCredits;
	                    state = setupState.bounceButton;
	                    
	                    buttonBounceInx = 0;
	                    
	                    playAudio.playGUI(playAudio.thisScript.menu_open);
	                    
	                    subState = 0;
                    }
                    else if ( item == settingsRoot )
                    {
					    settings.state = settingsState.none;
					    
	                    button = settingsRoot;
	                    
	                    nextState = setupState.showSettings;
	                    state = setupState.bounceButton;
	                    
	                    buttonBounceInx = 0;
	                    
	                    subState = 0;
	                    
	                    playAudio.playGUI(playAudio.thisScript.menu_open);
                    }
                    else if ( item == messagesRoot )
                    {
					    messages.state = messageState.none;
					    
	                    button = messagesRoot;
	                    
	                    nextState = setupState.showMessages;
	                    state = setupState.bounceButton;
	                    
	                    buttonBounceInx = 0;
	                    
	                    subState = 0;
	                    
	                    playAudio.playGUI(playAudio.thisScript.menu_open);
                    }
                    else
                    {
                    	// prevents moving touching up while in menus to going past the distance screen
                    	state = setupState.waitForNoInput;
                    }
				}
				
				JMProfiler.End();
			}
			else if ( state == setupState.bounceButton )
			{
				JMProfiler.Begin("setupState.bounceButton");
				
				// The buttons that weren't pressed keep growing, and the pressed one follows the
				// bounce curve. The curve stops at 75% of its 21 entries (15.75): indices 0 to 15
				// play, then at 16 the scale snaps back and state becomes nextState.
				for ( int i = 0; i < mainMenuItems.Count; i++ )
	        	{
	        		if ( button.transform != mainMenuItems[i].transform )
	        		{
	        			mainMenuItems[i].scaleUp();
	        		}
	        	}
	        	
				difficulty.showFruitCount();
				
             	button.transform.localScale = button.origScale * distanceBounce[buttonBounceInx];
                
                buttonBounceInx++;
                
                if ( buttonBounceInx >= distanceBounce.Length * 0.75f )
                {
                	button.transform.localScale = button.origScale;
                    state = nextState;
                }
                
                JMProfiler.End();
			}
			else if ( state == setupState.changeDifficulty )
			{
				JMProfiler.Begin("setupState.changeDifficulty");
								
				difficulty.update();
				
				JMProfiler.End();
			}
            else if ( state == setupState.showInterstitial )
			{
				// mute
                AudioListener.volume = 0;
			}
			else if ( state == setupState.showScore )
			{
				JMProfiler.Begin("setupState.showScore");
				
				// Sets up the scoreboard screen once and then idles at 999. When subState becomes
				// 1000 the menu returns to waitForNoInput.
				if ( subState == 0 )
				{
					// init screen
					score.state = scoreStateType.clickToTree_home;
					score.buttonTrans = score.scoreboards.transform;
					score.origScale = score.scoreboards.transform.localScale;
					// The score screen's own bounce starts at the curve's last index.
					score.bounceInx = distanceBounce.Length-1;
					control.resetAllTouches();
					
					subState = 999;
				}
				else if ( subState == 999 )
				{
					// wait
				}
                else if ( subState == 1000 )
                {
                	state = setupState.waitForNoInput;
                }
				
				JMProfiler.End();
			}
			else if ( state == setupState.showAchievements )
			{
				JMProfiler.Begin("setupState.showAchievements");
				achievements.update();
				JMProfiler.End();
			}
			else if ( state == setupState.showCredits )
			{
				JMProfiler.Begin("setupState.showCredits");
				credits.update();
				JMProfiler.End();
            }
			else if ( state == setupState.showSettings )
			{
				JMProfiler.Begin("setupState.showSettings");
				settings.update();
				JMProfiler.End();
            }
			else if ( state == setupState.showMessages )
			{
				JMProfiler.Begin("setupState.showMessages");
				messages.update();
				JMProfiler.End();
            }
            else if ( state == setupState.zoomToChar )
            {
            	JMProfiler.Begin("setupState.zoomToChar");
            	// Hides the menu, turns on close hat audio and eases the rig toward a point just
            	// above and beside the moose at rate 12.5. doStable is false so that the follow
            	// lerp at the end doesn't pull against this.
            	doStable = false;
            	
				for ( int i = 0; i < mainMenuItems.Count; i++ )
	        	{
	        		mainMenuItems[i].set(false);
	        		mainMenuItems[i].transform.localScale = Vector3.zero;
	        	}

        		playAudio.audioHATVol = playAudio.volumeClose;
            	difficulty.hideFruitCount();
            	
            	// peek
            	mooseTrans.animation.CrossFade("idle_sniff_copy", 0.3f);

				Vector3 loc = mooseTrans.position + new Vector3(-0.1f, 0.125f, 0);
				
				cameraParent.transform.position = Vector3.Lerp(cameraParent.transform.position, loc, Time.deltaTime * 12.5f);
				
				// play sniff when zooming to screen
				playAudio.thisScript.hippoSniff.playOnce();
				
				// Within 0.01 units the peek positions are stored and the peek wait starts at
				// subState 0.
				if ( Vector3.Distance(cameraParent.transform.position, loc) < 0.01f )
				{
					moosePeekPos = mooseTrans.position;
					camPeekPos = loc;
					
					state = setupState.waitForPeek;
					
					subState = 0;
					
					time = Time.time;
				}
				
				JMProfiler.End();
            }
            else if ( state == setupState.waitForPeek )
			{
				JMProfiler.Begin("setupState.waitForPeek");
				
				// Clears the active fish list on every step of the peek.
				fish.activeFish.Clear();
				
				// Keeps only the fractional part of the looping sniff's normalized time. For
				// example 2.4 becomes 0.4.
				float normalizedTime = mooseTrans.animation["idle_sniff_copy"].normalizedTime - Mathf.Floor(mooseTrans.animation["idle_sniff_copy"].normalizedTime);
				
					// subState 0 waits for the loop to wrap below 0.3, and subState 1 waits for it
					// to pass 0.3 again. This way the peek always starts at the same point of a
					// sniff cycle.
					if ( subState == 0 )
					{
						if ( normalizedTime < 0.3f )
						{
							subState = 1;
						}
					}
					else if ( subState == 1 )
					{
						if ( normalizedTime > 0.3f )
						{
							mooseTrans.animation.Rewind("idle_peek");
							mooseTrans.animation.CrossFade("idle_peek", 0.1f);
							subState = 2;
							
							playAudio.thisScript.hippoLook.playOnce();
						}
					}
					else if ( subState == 2 )
					{
						// When the peek is 85% done the camera heads for the stool. Every fish is
						// recycled and moved to y -5, out of view.
						if ( mooseTrans.animation["idle_peek"].normalizedTime > 0.85f )
						{
							state = setupState.zoomToStool;
							
							env.animation.Rewind("sparkle");
							
							playAudio.playGUI(playAudio.thisScript.menu_whoosh_04);
							time = Time.time;
							
							// remove fish so they don't disappear during sparkle time
							for ( int i = 0; i < fish.fishList.Count; i++ )
							{
								fishAction.recycle(fish.fishList[i]);
								fish.fishList[i].trans.position = new Vector3(0,-5,0);
							}
						}
					}
				
				JMProfiler.End();
			}
			else if ( state == setupState.zoomToStool )
			{
				JMProfiler.Begin("setupState.zoomToStool");
				
				playAudio.audioHATVol = playAudio.volumeFar;
				
				// Moves 0.125 units per step while further than 0.35 from the stool view, then
				// eases in with a lerp for the rest of the way.
				Vector3 loc = new Vector3(-1.27f, 0.125f, -0.45f);
				
				float mag = Vector3.Distance(cameraParent.transform.position, loc);
				if ( mag > 0.35f )
				{
					cameraParent.transform.position = Vector3.MoveTowards(cameraParent.transform.position, loc, 0.125f);
				}
				else
				{
					cameraParent.transform.position = Vector3.Lerp(cameraParent.transform.position, loc, Time.deltaTime * 10);
				}
				
				// moose is climbing the stool playing sparkle
				if ( Time.time - time > 0.4f && playSparkle )
				{	
	                env.animation.Play("sparkle");
	                playSparkle = false;
	                
	                playAudio.playGUI(playAudio.thisScript.shiny_ding);
				}	
				
				// After 1.85 seconds the jump begins, and the pant and excited sounds have their
				// flags cleared so each plays once.
				if ( Time.time - time > 1.85f )
				{
					state = setupState.mooseJump;
					
					playAudio.thisScript.hippoPant.played = false;
                    playAudio.thisScript.hippoPant.playOnce();
                    
                    playAudio.thisScript.hippoExcited.played = false;
                    playAudio.thisScript.hippoExcited.playOnce();
                    
					subState = 0;
				}
				
				JMProfiler.End();
			}
			else if ( state == setupState.mooseJump )
			{
				JMProfiler.Begin("setupState.mooseJump");
				
				playAudio.audioHATVol = playAudio.volumeClose;
				
				// First step: snaps the rig to a fixed view and queues peek_excited, then dive,
				// then swim_paddle on the moose.
				if ( subState == 0 )
				{
					cameraParent.transform.position = new Vector3(1.2f, 0.11f, -0.50f);
					mooseTrans.animation.Rewind("peek_excited");
					mooseTrans.animation.Play("peek_excited");
					
					mooseTrans.animation.CrossFadeQueued("dive", 0.15f);
					mooseTrans.animation.CrossFadeQueued("swim_paddle", 0.15f);
                    subState = 1;
                    time = Time.time;
				}
				else if ( subState == 1 )
				{
					// 1.25 seconds into the jump the happy theme starts and the random seed is
					// taken from real time in milliseconds.
					if ( Time.time - time > 1.25f )
					{
						playAudio.thisScript.happyTheme.playRandomStart();
						subState = 2;
                        playAudio.thisScript.hippoJump.played = false;
                        playAudio.thisScript.hippoJumpWhoosh.played = false;
                        
                        Random.seed = (int)(Time.realtimeSinceStartup * 1000);
					}
				}
				else if ( subState == 2 )
				{
                    playAudio.thisScript.happyTheme.playRandomStart();
					Vector3 camLoc = new Vector3(0.80f, 0.10f, 1.5f);
					cameraParent.transform.position = Vector3.Lerp(cameraParent.transform.position, camLoc, Time.deltaTime * 15);

                    // The big splash and the slow swim loop start 1.95 seconds in. playBigSplash
                    // makes this a one-time event.
                    if ( Time.time - time > 1.95f && playBigSplash )
                    {
                        playBigSplash = false;
                        playAudio.playENV(playAudio.thisScript.splash_big);
                        
                        if ( playAudio.soundEnabled )
                        {
                            playAudio.thisScript.swimLoop.clip = playAudio.thisScript.hippoSwimSlow;
							playAudio.thisScript.swimLoop.volume = 1;
							playAudio.thisScript.swimLoop.Play();
						}
                    }

                    // Between 2 and 2.75 seconds, forced ripples land at random spots within 0.25
                    // of the moose body.
                    if ( Time.time-time > 2 && Time.time-time < 2.75f )
                    {
                        // play splash on moose body
						mooseSplash(mooseBody.position.x + Random.Range(-0.25f, 0.25f), -0.85f, true);
                    }
					
					// play bubbles on moose legs
					if ( mooseBody.position.y < 0 && bubblesEnabled )
					{
						// While the body is underwater there are 15 bursts per leg each step, each
						// of 0 to 2 particles (Random.Range with ints excludes the top value).
						for ( int i = 0; i < 15; i++ )
						{
							for ( int j = 0; j < moose.mooseLegs.Count; j++ )
							{
								Vector3 tempVector = Random.onUnitSphere * 0.125f;
								tempVector[2] = 0;
								moose.bubbles.transform.position = moose.mooseLegs[j].position + tempVector;
								moose.bubbles.Emit(Random.Range(0,3));
							}
						}
					}
                    
                    if ( mooseTrans.animation.IsPlaying("dive") )
                    {
                    	playAudio.thisScript.hippoJump.playOnce();
                    	playAudio.thisScript.hippoJumpWhoosh.playOnce();
                    }
					
					// Swimming starts once swim_paddle is playing or the dive is more than 65%
					// done. The practice hat goes to the tutorial state and every other hat to
					// normal swimming.
					if ( mooseTrans.animation.IsPlaying("swim_paddle") || mooseTrans.animation["dive"].normalizedTime > 0.65f )
                    {
                    	if ( device == deviceType.ios )
			    		{
			    			scoreNew.makeUIPortrait();
			    		}
                    	
                    	if ( moose.currentHat.type == hatType.practice )
                    	{
                    		state = setupState.mooseSwimmingPracticeStart;
                    		subState = 0;
                    		time = Time.time;
                    	}
                    	else
                    	{
                    		state = setupState.mooseSwimming;
                    	}
                    	
						// The speed comes from the distance to x = -0.35 at this moment. For
						// example x = 1.0 and deltaTime 0.02 give dist = -1.35, then 1.35 * 0.02 /
						// 60 = 0.00045 units per step.
						dist = (-0.35f) - mooseTrans.position.x;
						dist = -(dist * Time.deltaTime) / 60;
						
						Random.seed = (int)(Time.realtimeSinceStartup * 100000);
						
						// Records the swim baseline. Scoring and the follow camera measure from
						// origY and startX from here on.
						origY = mooseTrans.position.y;
						mooseY = origY;
						startX = mooseTrans.position.x;
						
						mooseTargetSpeed = dist;
						mooseActualSpeed = 0;
						
						moose.currentHat.init();
					}
				}
				
				// Past 1.5 seconds, on every jump sub-step, the moose eases toward z -0.35 and y
				// 0.015 at rate 10.
				if ( Time.time - time > 1.5f )
				{
					Vector3 mooseTarget = mooseTrans.position;
					mooseTarget.z = Mathf.Lerp(mooseTarget.z, -0.35f, Time.deltaTime * 10);
					mooseTarget.y = Mathf.Lerp(mooseTarget.y, 0.015f, Time.deltaTime * 10);
					mooseTrans.position = mooseTarget;
				}
				
				JMProfiler.End();
			}
			else if ( state == setupState.mooseSwimmingPracticeStart )
			{
				// Practice tutorial with the finger hint at a fixed spot. Swiping stays off while
				// the demo plays: subState 0 waits for a fish and 1.25 seconds, 10 starts the
				// swipe animation, 20 waits another 1.25 seconds, and any later value turns
				// swiping on.
				tutorial_finger.SetActive(true);
				
				moose.currentHat.update();
				
				doScore = true;
				
				tutorial_finger.transform.position = new Vector3(0.425f, -0.275f, 0.15f);
				tutorial_finger.transform.localEulerAngles = new Vector3(360f, 0, 0);
				
				if ( subState == 0 )
				{
					control.canSwipe = false;
					if ( fish.activeFish.Count > 0 && Time.time - time > 1.25f )
					{
						subState = 10;
						time = Time.time;
					}
				}
				else if ( subState == 10 )
				{
					control.canSwipe = false;
					
					subState = 20;
					
					tutorial_finger.animation.Rewind("swipe");
					tutorial_finger.animation.Play("swipe");
					
					time = Time.time;
				}
				else if ( subState == 20 )
				{
					control.canSwipe = false;
					
					if ( Time.time - time > 1.25f )
					{
						subState = 30;
					}
				}
				else
				{
					control.canSwipe = true;
				}
				
				// moose.mooseState becomes mooseSwimming in the misc block once the camera reaches
				// the follow spot. Only then does bobbing start. This state never moves the moose
				// toward the target.
				if ( moose.mooseState == setupState.mooseSwimming )
				{
					// play bubbles on moose legs
					if ( bubblesEnabled )
					{
						for ( int i = 0; i < moose.mooseLegs.Count; i++ )
						{
							if ( Random.Range(0, 2) == 0 )
							{
								moose.bubbles.transform.position = moose.mooseLegs[i].position + moose.mooseLegs[i].forward * 0.05f;
								moose.bubbles.Emit(Random.Range(0,3));
							}
						}
					}
					
					// Eases the bob toward origY plus the spring height under the body minus 1, at
					// rate 5.
					mooseY = Mathf.Lerp(mooseY, origY + (getMooseBouyancy(mooseBody.position.x) - 1f), Time.deltaTime * 5f);
					
					mooseTrans.position = new Vector3(mooseTrans.position.x, mooseY, mooseTrans.position.z);
					mooseSplash(mooseBody.position.x, 0.35f, false); 
				}
			}
			else if ( state == setupState.mooseSwimming )
			{
				// Adds the single extra fish 3 seconds after postRivergodFishTime, then pushes
				// that time out of reach.
				if ( Time.time - postRivergodFishTime > 3 )
				{
					fish.addNewFish();
					postRivergodFishTime = float.MaxValue;
				}
				JMProfiler.Begin("setupState.mooseSwimming");
				
				// Restarts the happy theme when neither theme is playing, except after the
				// sacrifice sequence has finished (-1000).
				if ( (playAudio.thisScript.attackTheme.playing == false && playAudio.thisScript.happyTheme.playing == false) && sacrificeState != -1000 )
				{
					playAudio.thisScript.happyTheme.playRandomStart();
				}
				
				moose.currentHat.update();
				
				control.canSwipe = true;
				
				doScore = true;

				if ( moose.mooseState == setupState.mooseSwimming )
				{
					// play bubbles on moose legs
					if ( bubblesEnabled )
					{
						for ( int i = 0; i < moose.mooseLegs.Count; i++ )
						{
							if ( Random.Range(0, 2) == 0 )
							{
								moose.bubbles.transform.position = moose.mooseLegs[i].position + moose.mooseLegs[i].forward * 0.05f;
								moose.bubbles.Emit(Random.Range(0,3));
							}
						}
					}
					
					mooseY = Mathf.Lerp(mooseY, origY + (getMooseBouyancy(mooseBody.position.x) - 1f), Time.deltaTime * 5f);
	
					// Moves toward the upstream x by mooseActualSpeed per step, or 5 times that
					// with swimFast. The bob then replaces the y value.
					Vector3 target = new Vector3(swimUpstreamDist, mooseTrans.position.y, mooseTrans.position.z);
					
					if ( swimFast )
					{
						mooseTrans.position = Vector3.MoveTowards(mooseTrans.position, target, mooseActualSpeed * 5f );
					}
					else
					{
						mooseTrans.position = Vector3.MoveTowards(mooseTrans.position, target, mooseActualSpeed );
					}
					
					mooseTrans.position = new Vector3(mooseTrans.position.x, mooseY, mooseTrans.position.z);
					mooseSplash(mooseBody.position.x, 0.35f, false);
					
					// Keeping time fresh on every swimming step means that a state entered from
					// here measures from the last swimming step.
					time = Time.time;
					
					checkShouldExitWater();
				}
				
				JMProfiler.End();
			}
			else if ( state == setupState.mooseSwimming_worried )
			{
				JMProfiler.Begin("setupState.mooseSwimming_worrieD");
				moose.currentHat.update();
				
				control.canSwipe = true;
				
				doScore = true;

				// play bubbles on moose legs
				if ( bubblesEnabled )
				{
					for ( int i = 0; i < moose.mooseLegs.Count; i++ )
					{
						if ( Random.Range(0, 2) == 0 )
						{
							moose.bubbles.transform.position = moose.mooseLegs[i].position + moose.mooseLegs[i].forward * 0.05f;
							moose.bubbles.Emit(Random.Range(0,3));
						}
					}
				}
				
				mooseY = Mathf.Lerp(mooseY, origY + (getMooseBouyancy(mooseBody.position.x) - 1f), Time.deltaTime * 5f);
				
				Vector3 target = new Vector3(swimUpstreamDist, mooseTrans.position.y, mooseTrans.position.z);
						
				// Moves at half speed, and only while the hat allows it.
				if ( moose.currentHat.mooseCanMove() )
				{
					mooseTrans.position = Vector3.MoveTowards(mooseTrans.position, target, mooseActualSpeed * 0.5f);
				}
				
				mooseTrans.position = new Vector3(mooseTrans.position.x, mooseY, mooseTrans.position.z);
				mooseSplash(mooseBody.position.x, 0.5f, false);
				
				// if got bit
				if ( moose.biteCount > 0 )
				{
					mooseTrans.animation.CrossFade("swim_panic_upright", 0.2f);
					state = setupState.mooseSwimming_panic;
					
					if ( playAudio.soundEnabled )
                    {
						playAudio.thisScript.swimLoop.clip = playAudio.thisScript.hippoSwimFast;
						playAudio.thisScript.swimLoop.Play();
					}
					
					time = Time.time;
					JMProfiler.End();
					return;
				}
				// if alarm has waned
				else if ( Time.time - time > 2.5f && moose.currentHat.alarmTime <= 0 )
				{
					mooseTrans.animation.CrossFade("swim_paddle", 1f);
					state = setupState.mooseSwimming;
					time = Time.time;
					
					musicClip.fadeAll();
                    playAudio.thisScript.attackTheme.fadeMult = 0.225f;
				}
				
				checkShouldExitWater();
				
				JMProfiler.End();
			}
			else if ( state == setupState.mooseSwimming_panic )
			{
				// Panic swims at a quarter speed. It cross-fades to swim_panic after 0.5 seconds,
				// lowers the attack theme's pitch after 1 second, and moves to dying after 3
				// seconds.
				JMProfiler.Begin("setupState.mooseSwimming_panic");
				moose.currentHat.update();
				
				control.canSwipe = true;
				
				doScore = true;
				
				// play bubbles on moose legs
				if ( bubblesEnabled )
				{
					for ( int i = 0; i < moose.mooseLegs.Count; i++ )
					{
						Vector3 tempVector = Random.onUnitSphere * 0.125f;
						tempVector[2] = 0;
						moose.bubbles.transform.position = moose.mooseLegs[i].position + tempVector;
						moose.bubbles.Emit(Random.Range(0,2));
					}
				}
				
				if ( Time.time - time > 0.5f )
				{
					mooseTrans.animation.CrossFade("swim_panic", 2.25f);
				}
				
				mooseY = Mathf.Lerp(mooseY, origY + (getMooseBouyancy(mooseBody.position.x) - 1f), Time.deltaTime * 5f);
				
				Vector3 target = new Vector3(swimUpstreamDist, mooseTrans.position.y, mooseTrans.position.z);

				mooseTrans.position = Vector3.MoveTowards(mooseTrans.position, target, mooseActualSpeed * 0.25f);
				
				mooseTrans.position = new Vector3(mooseTrans.position.x, mooseY, mooseTrans.position.z);
				mooseSplash(mooseBody.position.x, 0.75f, false);
				
				if ( Time.time - time > 1f )
				{
					playAudio.thisScript.attackTheme.src.pitch = Mathf.Lerp(playAudio.thisScript.attackTheme.src.pitch, 0, Time.deltaTime * 0.15f);
				}
				
				if ( Time.time - time > 3 )
				{
					state = setupState.mooseSwimming_dying;
					time = Time.time;
					// Dying starts at speed 1 and is multiplied by 0.975 each step, so after 50
					// steps it is about 0.28.
					mooseTrans.animation["swim_dying"].speed = 1f;
					mooseTrans.animation.CrossFadeQueued("swim_dead", 5f);
				}
				
				JMProfiler.End();
			}
			else if ( state == setupState.mooseSwimming_dying )
			{
				JMProfiler.Begin("setupState.mooseSwimming_dying");
				playAudio.thisScript.attackTheme.src.pitch = Mathf.Lerp(playAudio.thisScript.attackTheme.src.pitch, 0, Time.deltaTime * 0.175f);
				playAudio.thisScript.attackTheme.myMaxVol = Mathf.Lerp(playAudio.thisScript.attackTheme.myMaxVol, 0, Time.deltaTime * 0.5f);
				moose.currentHat.update();
				
				control.canSwipe = true;
				
				mooseTrans.animation["swim_dying"].speed *= 0.975f;
				
				// play bubbles on moose legs
				if ( bubblesEnabled )
				{
					for ( int i = 0; i < moose.mooseLegs.Count; i++ )
					{
						if ( Random.Range(0, 2) == 0 )
						{
							moose.bubbles.transform.position = moose.mooseLegs[i].position + moose.mooseLegs[i].forward * 0.05f;
							moose.bubbles.Emit(Random.Range(0,2));
						}
					}
				}
				
				mooseY = Mathf.Lerp(mooseY, origY + (getMooseBouyancy(mooseBody.position.x) - 1f), Time.deltaTime * 2.5f);
				
				Vector3 target = new Vector3(swimUpstreamDist, mooseTrans.position.y, mooseTrans.position.z);
				
				// Multiplying by 0 keeps the moose from moving toward the target, and the bob
				// eases more slowly at rate 2.5.
				mooseTrans.position = Vector3.MoveTowards(mooseTrans.position, target, mooseActualSpeed * 0f);
				
				mooseTrans.position = new Vector3(mooseTrans.position.x, mooseY, mooseTrans.position.z);
				mooseSplash(mooseBody.position.x, 0.25f, false);
				
				// 1.5 seconds into dying the lose music plays and the moose becomes dead.
				if ( Time.time - time > 1.5f )
				{
					playAudio.playGUI(playAudio.thisScript.loseTheme_01._clip, 0.55f, 1, audioType.music);
					
					state = setupState.mooseDead;
					time = Time.time;
					
					// set axis of rotation to be under moose to look like it is floating
					GameObject mooseRotationAxis = new GameObject();
					
					// A new pivot is placed just above the mesh centre and the moose is parented
					// to it, so the sinking and rolling below turn around the body instead of the
					// model origin.
					mooseRotationAxis.transform.position = mooseSMR.bounds.center + new Vector3(0, 0.05f, 0);
					mooseRotationAxis.transform.parent = mooseTrans.parent;
					// Starts at 359 degrees, which MoveTowards brings down to 270 at 5 degrees per
					// second, about 17.8 seconds.
					mooseRotationAxis.transform.eulerAngles = new Vector3(0, 0, 359f);
					
					mooseTrans.parent = mooseRotationAxis.transform;
				}
				
				JMProfiler.End();
			}
			else if ( state == setupState.mooseDead || state == setupState.mooseDeadEaten )
			{
				JMProfiler.Begin("setupState.mooseDead");
				
				JMProfiler.Begin("changeVol");
				playAudio.thisScript.attackTheme.myMaxVol = Mathf.Lerp(playAudio.thisScript.attackTheme.myMaxVol, 0, Time.deltaTime * 1.5f);
				playAudio.thisScript.attackTheme.src.pitch = Mathf.Lerp(playAudio.thisScript.attackTheme.src.pitch, 0, Time.deltaTime * 0.15f);
				playAudio.thisScript.swimLoop.volume = Mathf.Lerp(playAudio.thisScript.swimLoop.volume, 0, Time.deltaTime);
				JMProfiler.End();

				// After being eaten, fish stay scared. Every eye whose state is false replays its
				// open animation and sprays splats every step.
				if ( state == setupState.mooseDeadEaten )
				{
					fish.scareAllFish();
					for ( int i = 0; i < 5; i++ )
					{
						if ( hats.rivergod_eyeStates[i] == false )
						{
							hats.rivergod.animation.Play(hats.rivergod_eyeOpenAnims[i]);
							
							moose.splat_02.Emit(1.5f, 3.5f, 
								hats.rivergod_eyeRoots[i].position + new Vector3(0,0,0.025f), 0.075f, 0.15f, 0, 2);
						}
					}
				}

				moose.currentHat.update();
				
				control.canSwipe = true;
				
				// Swiping turns off once the score screen has moved past clickToTree_home in
				// scoreStateType order.
				if ( score.state > scoreStateType.clickToTree_home )
				{
					control.canSwipe = false;
				}
				
				// After 2.5 seconds and once every hat collider is below y -0.1, the counter fades
				// and hides below half alpha. The loss text and score appear while score.showScore
				// is false.
				if ( Time.time - time > 2.5f )
				{
					bool doRemove = true;
					for ( int i = 0; i < moose.currentHat.colliders.Count; i++ )
					{
						if ( moose.currentHat.colliders[i].position.y > -0.1f )
						{
							doRemove = false;
							break;
						}
					}
					
					if ( doRemove )
					{
						distanceCounter.guiText.color = Color.Lerp(distanceCounter.guiText.color, new Color(0, 0, 0, 0), Time.deltaTime * 2.5f);
						
						if ( distanceCounter.guiText.color.a < 0.5f )
						{
							distanceCounter.guiText.enabled = false;
						}
						
						if ( score.showScore == false )
						{
							pause.guiText.enabled = false;
							
							youreDeadText.animation.Rewind("anim");
							youreDeadText.SetActive(true);
							
							Random.seed = (int)(Time.realtimeSinceStartup * 10000);
							// Picks one of the lose lines at random after reseeding from real
							// time.
							_GUI_deadText.guiText.text = loseText[Random.Range(0, loseText.Length)];
							
							score.ShowScore(false);
						}
					}
				}
                
                // play bubbles on moose
				if ( bubblesEnabled && state == setupState.mooseDead )
				{
					Vector3 tempVector = Random.onUnitSphere * 0.1f;
					tempVector[2] = -0.1f;
					tempVector[1] += 0.025f;
					moose.bubbles.transform.position = mooseBody.transform.position + tempVector;
					moose.bubbles.Emit(Random.Range(0, 10));
				}
				
				// Cross-fades to swim_dying again every step.
				mooseTrans.animation.CrossFade("swim_dying", 3.5f);
				
				// sinking moose
				JMProfiler.Begin("rotateMoose");
				// The pivot sinks at a constant 0.025 units per second and is clamped at y = -1.5.
				mooseTrans.parent.position = Vector3.MoveTowards(mooseTrans.parent.position, 
					mooseTrans.parent.position + new Vector3(0, -1.5f, 0), Time.deltaTime * 0.025f);
				
				if ( mooseTrans.parent.position.y < -1.5f )
				{
					mooseTrans.parent.position = new Vector3(mooseTrans.parent.position.x, -1.5f, mooseTrans.parent.position.z);
				}
				
				mooseTrans.parent.eulerAngles = new Vector3(0, 0, 
					Mathf.MoveTowards(mooseTrans.parent.eulerAngles.z, 270, Time.deltaTime * 5));
					
				JMProfiler.End();
					
				JMProfiler.End();
			}
			else if ( state == setupState.mooseSacrifice )
			{
				// Sacrifice sequence. The rune reveal (sacrificeState 1 to 5) runs alongside
				// subState, which moves through approach (0), rise (1), eye rounds (2 to 6, 50/51,
				// 60 to 68, 70/71), the round decision (90), sinking (100) and the final swim
				// (110). The distance is capped at 5 until subState passes 80.
				JMProfiler.Begin("setupState.mooseSacrifice");
				moose.currentHat.update();
				
				doScore = true;
				
				mooseY = Mathf.Lerp(mooseY, origY + (getMooseBouyancy(mooseBody.position.x) - 1f), Time.deltaTime * 5f);
				mooseTrans.position = new Vector3(mooseTrans.position.x, mooseY, mooseTrans.position.z);
				mooseSplash(mooseBody.position.x, 0.35f, false);
				
				// play bubbles on moose legs
				if ( bubblesEnabled )
				{
					for ( int i = 0; i < moose.mooseLegs.Count; i++ )
					{
						if ( Random.Range(0, 2) == 0 )
						{
							moose.bubbles.transform.position = moose.mooseLegs[i].position + moose.mooseLegs[i].forward * 0.05f;
							moose.bubbles.Emit(Random.Range(0,3));
						}
					}
				}
				
				// Gap between rune reveals. The first reveal waits twice this (1.5 seconds) and
				// the later reveals wait once (0.75 seconds).
				float delayTime = 0.75f;
				
				// Each active rune eases back from its triple-size pop to its original scale.
				for ( int i = 0; i < hats.runes.Count; i++ )
				{
					if ( hats.runes[i].transform.gameObject.activeSelf )
					{
						if ( i <= 4 )
						{
							hats.runes[i].transform.localScale = Vector3.Lerp(hats.runes[i].transform.localScale, 
								hats.runes[i].origScale, Time.deltaTime * 10);
						}
						else
						{
							hats.runes[i].transform.localScale = Vector3.Lerp(hats.runes[i].transform.localScale, 
								hats.runes[i].origScale, Time.deltaTime * 10);
						}
					}
				}
				
				// Every eye whose state is false plays its open animation and sprays splats every
				// step.
				for ( int i = 0; i < 5; i++ )
				{
					if ( hats.rivergod_eyeStates[i] == false )
					{
						hats.rivergod.animation.Play(hats.rivergod_eyeOpenAnims[i]);
						
						moose.splat_02.Emit(1.5f, 3.5f, 
							hats.rivergod_eyeRoots[i].position + new Vector3(0,0,0.025f), 0.075f, 0.15f, 0, 2);
					}
				}
				
				// The first reveal only runs while swimFast is false. subState 110 sets it true,
				// so this block stops from then on.
				if ( swimFast == false )
				{
					// Step 1 shakes the camera and fades the music. After 1.5 seconds it shows
					// rune 0 at triple size, sacrifices a fish and plays the hit sound. Steps 2 to
					// 5 do the same for runes 1 to 4 at 0.75 second gaps.
					if ( sacrificeState == 1 )
					{
						musicClip.fadeAll();
						
						camShake = 0.115f;
						
						if ( Time.time - time > delayTime * 2f )
						{
							hats.runes[0].transform.gameObject.SetActive(true);
							hats.runes[0].fullAlpha();
							hats.runes[0].transform.localScale = hats.runes[0].origScale * 3;
							
							fish.sacrificeFish(false);
							
							sacrificeState = 2;
							time = Time.time;
							
							playAudio.playENV(playAudio.thisScript.rivergod_letter_hit);
						}
					}
					else if ( sacrificeState == 2 )
					{
						if ( Time.time - time > delayTime )
						{
							hats.runes[1].transform.gameObject.SetActive(true);
							hats.runes[1].fullAlpha();
							hats.runes[1].transform.localScale = hats.runes[1].origScale * 3;
							
							fish.sacrificeFish(false);
							
							sacrificeState = 3;
							time = Time.time;
							
							playAudio.playENV(playAudio.thisScript.rivergod_letter_hit);
						}
					}
					else if ( sacrificeState == 3 )
					{
						if ( Time.time - time > delayTime )
						{
							hats.runes[2].transform.gameObject.SetActive(true);
							hats.runes[2].fullAlpha();
							hats.runes[2].transform.localScale = hats.runes[2].origScale * 3;
							
							fish.sacrificeFish(false);
							
							sacrificeState = 4;
							time = Time.time;
							
							playAudio.playENV(playAudio.thisScript.rivergod_letter_hit);
						}
					}
					else if ( sacrificeState == 4 )
					{
						if ( Time.time - time > delayTime )
						{
							hats.runes[3].transform.gameObject.SetActive(true);
							hats.runes[3].fullAlpha();
							hats.runes[3].transform.localScale = hats.runes[3].origScale * 3;
							
							fish.sacrificeFish(false);
							
							sacrificeState = 5;
							time = Time.time;
							
							playAudio.playENV(playAudio.thisScript.rivergod_letter_hit);
						}
					}
					else if ( sacrificeState == 5 )
					{
						if ( Time.time - time > delayTime )
						{
							hats.runes[4].transform.gameObject.SetActive(true);
							hats.runes[4].fullAlpha();
							hats.runes[4].transform.localScale = hats.runes[4].origScale * 3;
							
							fish.sacrificeFish(false);
							
							// The last rune brings sacrificeState to 0 and subState to 0 and
							// starts the gong and the river god theme.
							sacrificeState = 0;
							subState = 0;
							time = Time.time;
							
							playAudio.playENV(playAudio.thisScript.rivergod_letter_hit);
							playAudio.playENV(playAudio.thisScript.rivergod_gong);
							playAudio.thisScript.rivergodTheme.play();
						}
					}
				}
				
				// Approach: fish stay scared. The moose paddles once the reveal is over (0),
				// otherwise it looks worried.
				if ( subState == 0 )
				{
					fish.scareAllFish();
					
					if ( sacrificeState == 0 )
					{
						mooseTrans.animation.CrossFade("swim_paddle", 1f);
					}
					else
					{
						mooseTrans.animation.CrossFade("swim_worried", 0.5f);
					}
					
					
					// play bubbles on moose legs
					if ( bubblesEnabled )
					{
						for ( int i = 0; i < moose.mooseLegs.Count; i++ )
						{
							if ( Random.Range(0, 2) == 0 )
							{
								moose.bubbles.transform.position = moose.mooseLegs[i].position + moose.mooseLegs[i].forward * 0.05f;
								moose.bubbles.Emit(Random.Range(0,3));
							}
						}
					}
					
					Vector3 target = new Vector3(swimUpstreamDist, mooseTrans.position.y, mooseTrans.position.z);
					// Moves at double speed only while x > 0.6. The boss rises as soon as x <
					// 0.75, so for example at x = 0.74 it triggers on that step.
					if ( mooseTrans.position.x > 0.6f )
					{
						mooseTrans.position = Vector3.MoveTowards(mooseTrans.position, target, mooseActualSpeed * 2f);
					}
					
					if ( mooseTrans.position.x < 0.75f )
					{
						playAudio.playENV(playAudio.thisScript.rivergod_rumble_01);
						subState = 1;
						hats.rivergod_root.gameObject.SetActive(true);
						hats.rivergod_root.position = new Vector3(0, -0.65f, 0);
						hats.rivergod.animation.Play("idle_01");
						
						// The first five fish in fishList become the only active fish, as eyeballs
						// tied to the river god's eyes, and each eye's state is set to true.
						fish.activeFish.Clear();
						
						// make first couple fish eyes
						for ( int i = 0; i < 5; i++ )
				    	{
							fish.activeFish.Add(fish.fishList[i]);
							fish.fishList[i].setType(fishType.eyeball);
							
				    		fish.activeFish[i].currentAction = fishAction_eyeball.getNew(
								fish.activeFish[i], hats.rivergod_eyes[i]);
				    		
				    		hats.rivergod_eyeStates[i] = true;
				    	}
				    	
					}
				}
				else if ( subState == 1 )
				{
					// The root and the camera move toward fixed targets, the camera at 0.175 units
					// per second. The moose only moves while the distance is under 5, the cap this
					// state keeps.
					doStable = false;
					
					Vector3 camTarget = new Vector3(-0.05f, -0.12f, 1.90f);
					Vector3 rootTarget = new Vector3(-0.03f, 0, 0);
					
					hats.rivergod_root.localPosition = Vector3.Lerp(hats.rivergod_root.position, rootTarget, Time.deltaTime * 0.5f);
					cameraParent.transform.position = Vector3.MoveTowards(cameraParent.transform.position, 
						camTarget, Time.deltaTime * 0.175f);
					
					Vector3 target = new Vector3(swimUpstreamDist, mooseTrans.position.y, mooseTrans.position.z);
					if ( scoreCounter.distance < 5 )
					{
						mooseTrans.position = Vector3.MoveTowards(mooseTrans.position, target, mooseActualSpeed * 2f);
					}
					
					camShake = 0.125f;
					
					// Active runes fade, and each switches off once its alpha drops below 0.05.
					for ( int i = 0; i < hats.runes.Count; i++ )
					{
						if ( hats.runes[i].transform.gameObject.activeSelf )
						{
							if ( hats.runes[i].guiText.color.a < 0.05f )
							{
								hats.runes[i].transform.gameObject.SetActive(false);
							}
						}
						
						hats.runes[i].depleteAlpha();
					}
					
					mooseTrans.animation.CrossFade("swim_worried", 0.5f);
					
					// Moves on when the distance is at 5, the root is within 0.1 of its local
					// origin and the camera is within 0.005 of its target.
					if ( scoreCounter.distance >= 5 )
					{
						if ( hats.rivergod_root.localPosition.magnitude < 0.1f && Vector3.Distance(cameraParent.transform.position, camTarget) < 0.005f )
						{
							subState = 2;
							
							playAudio.playENV(playAudio.thisScript.rivergod_blink_01);
						}
					}
				}
				else if ( subState == 2 )
				{
					doStable = false;
					
					// Starts an eye round: eyes_open plays from the start, the hat's impaled and
					// hit counts are cleared, the tentacle release stops and the grab rewinds. It
					// only moves on when at most five fish are active, otherwise it repeats next
					// step.
					hats.rivergod.animation.Rewind("eyes_open");
					hats.rivergod.animation.CrossFade("eyes_open", 0.25f, PlayMode.StopAll);
					
					moose.currentHat.impaledFishCount = 0;
					moose.currentHat.hitCount = 0;
					
					mooseTrans.animation.Stop("moose_tentacle_release");
					mooseTrans.animation.Rewind("moose_tentacle_grab");
					
					time = Time.time;
					
					// dont add fish if they don't need it
					if ( fish.activeFish.Count <= 5 )
					{
						subState = 3;
						for ( int i = 0; i < fish.activeFish.Count; i++ )
						{
							if ( fish.activeFish[i].type == fishType.eyeball )
							{
								fish.activeFish[i].eyeball.sharedMaterial = fishScript.thisScript.eyeballMat;
							}
						}
					}
				}
				else if ( subState == 3 )
				{
					// Swiping and detaching are on, and the active eye shakes. At 75% of eyes_open
					// the tentacles appear and grab-then-eat is queued on both the moose and the
					// god. time is set to the end of the grab.
					control.canSwipe = true;
					fish.canDetach = true;
					
					hats.rivergod_shakeActiveEye();
					
					doStable = false;
					
					if ( Time.time - time >= hats.rivergod.animation["eyes_open"].length * 0.75f )
					{
						hats.rivergodTentacles.SetActive(true);
					
						mooseTrans.animation.CrossFade("moose_tentacle_grab", 0.125f, PlayMode.StopAll);
						mooseTrans.animation.CrossFadeQueued("moose_tentacle_eat", 0, QueueMode.CompleteOthers);
						
						hats.rivergod.animation.CrossFade("moose_grab", 0.125f);
						hats.rivergod.animation.CrossFadeQueued("moose_eat", 0, QueueMode.CompleteOthers);
						
						time = Time.time + hats.rivergod.animation["moose_grab"].length;
						
						subState = 4;
						
						subSubState = 0;
					}
				}
				else if ( subState == 4 )
				{
					doStable = false;
					
					// While a grab clip plays, swiping stays on. With no bites, fish can be
					// detached. Once bitten, the first step copies the slow grab's progress into
					// the normal grab on both rigs so the limbs line up, and then both speed up
					// toward 1.25.
					if ( hats.rivergod.animation.IsPlaying("moose_grab") || hats.rivergod.animation.IsPlaying("moose_grab_slow") )
					{
						// allow user to still pull fish off
						control.canSwipe = true;
						
						if ( moose.biteCount <= 0 )
						{
							fish.canDetach = true;
							
							hats.rivergod_shakeActiveEye();
							
							subSubState = 0;
						}
						else
						{
							if ( subSubState == 0 )
							{
								// store the moose_grab speed in the eyeball state so all the limbs grab at the same time
								time = hats.rivergod.animation["moose_grab_slow"].normalizedTime;
								
								hats.rivergod.animation["moose_grab"].normalizedTime = time;
								mooseTrans.animation["moose_tentacle_grab"].normalizedTime = time;
								
								mooseTrans.animation.CrossFade("moose_tentacle_grab", 0.125f, PlayMode.StopAll);
								mooseTrans.animation.CrossFadeQueued("moose_tentacle_eat", 0, QueueMode.CompleteOthers);
								hats.rivergod.animation.CrossFade("moose_grab", 0.125f);
								hats.rivergod.animation.CrossFadeQueued("moose_eat", 0, QueueMode.CompleteOthers);
								
								subSubState = 1;
							}
							
							hats.rivergod.animation["moose_grab"].speed = Mathf.Lerp(hats.rivergod.animation["moose_grab"].speed, 1.25f, Time.deltaTime * 5);
							mooseTrans.animation["moose_tentacle_grab"].speed = Mathf.Lerp(mooseTrans.animation["moose_tentacle_grab"].speed, 1.25f, Time.deltaTime * 5);
						}
					}
					else if ( hats.rivergod.animation.IsPlaying("moose_eat") )
					{
						// When the eat clip starts, the bite sounds play, the grab speeds go back
						// to 1 and the bite effects step (401) begins.
						playAudio.playENV(playAudio.thisScript.splash_big);
						playAudio.playENV(playAudio.thisScript.rivergod_bite_01);
						playAudio.thisScript.hippoPain.playClip();
						
						// speed animations back up
						hats.rivergod.animation["moose_grab"].speed = 1.00f;
						mooseTrans.animation["moose_tentacle_grab"].speed = 1.00f;
						
						subState = 401;
						time = Time.time;
					}
				}
				else if ( subState == 401 )
				{
					doStable = false;
					
					// From 20% of the eat clip, fish are scared and the shake, bubbles and 15
					// splats fire every step. At 25% the lose music plays and subState moves to 5.
					if ( Time.time - time >= hats.rivergod.animation["moose_eat"].length * 0.2f )
					{
						fish.scareAllFish();
						
						camShake = 0.2f;
						playAudio.thisScript.hippoPain.stop();
						
						// play extra bubbles
						if ( bubblesEnabled )
						{
							for ( int j = 0; j < 15; j++ )
							{
								moose.bubbles.transform.position = hats.rivergodMouth.position;
								moose.bubbles.transform.position += new Vector3(Random.Range(-0.175f, 0.175f), Random.Range(-0.075f, 0.075f), 0);
								moose.bubbles.Emit(Random.Range(5, 10));
							}
						}
						
						// play extra blood splats
						for ( int j = 0; j < 15; j++ )
						{
							moose.splat_02.Emit(1.5f, 3.5f, hats.rivergodMouth.position + new Vector3(Random.Range(-0.15f, 0.15f),
								Random.Range(-0.02f, 0.02f), 0), 
								0.1f, 0.2f, 3, 7);
						}
						
						if ( Time.time - time >= hats.rivergod.animation["moose_eat"].length * 0.25f )
						{
							subState = 5;
							
							musicClip.fadeAll();
							playAudio.playGUI(playAudio.thisScript.loseTheme_02._clip, 0.75f, 1, audioType.music);
						}
					}
				}
				else if ( subState == 5 )
				{
					doStable = false;
					fish.scareAllFish();
					
					// Once the whole eat clip has passed since the bite began, the moose object is
					// switched off and the god burps.
					if ( Time.time - time >= hats.rivergod.animation["moose_eat"].length )
					{
						mooseTrans.gameObject.SetActive(false);
						hats.rivergod.animation.CrossFade("burp", 0.05f);
						playAudio.playENV(playAudio.thisScript.rivergod_burp);
						
						subState = 6;
						
						time = Time.time;
					}
				}
				else if ( subState == 6 )
				{
					fish.scareAllFish();
					doStable = false;
					
					control.resetAllTouches();
					
					// Burp progress as a share of the clip: between 0.25 and 0.6 it shakes and
					// bubbles, and at 0.6 the death branch takes over. time isn't reset here, so
					// with a 2 second burp the switch comes 1.2 seconds in and the death branch's
					// 2.5 second wait ends about 1.3 seconds later.
					float normalizedTime = (Time.time - time) / hats.rivergod.animation["burp"].length;
					
					if ( normalizedTime > 0.25f && normalizedTime < 0.6f )
					{
						camShake = 0.15f;
						
						if ( bubblesEnabled )
						{
							for ( int j = 0; j < 10; j++ )
							{
								moose.bubbles.transform.position = hats.rivergodMouth.position;
								Vector2 circleVector = Random.insideUnitCircle * 0.15f;
								moose.bubbles.transform.position += 
									new Vector3(circleVector.x, circleVector.y, 0.15f);
								moose.bubbles.Emit(Random.Range(1, 3));
							}
						}
						
					} else if ( normalizedTime >= 0.6f )
					{
						state = setupState.mooseDeadEaten;
					}
				}
				else if ( subState == 50 )
				{
					// Eye jab: the god plays eye_jab and then shiver. The release clip starts at
					// the grab's current time and runs backwards at speed -2, so the tentacles
					// pull back from where they were.
					doStable = false;
					
					subState = 51;
					time = Time.time;
					
					hats.rivergod.animation.CrossFade("eye_jab", 0.05f);
					hats.rivergod.animation.CrossFadeQueued("shiver", 0, QueueMode.CompleteOthers);
					
					float jab_tentacleTime = mooseTrans.animation["moose_tentacle_grab"].time;
					mooseTrans.animation["moose_tentacle_release"].time = jab_tentacleTime;
					mooseTrans.animation["moose_tentacle_release"].speed = -2;
					
					mooseTrans.animation.CrossFade("swim_worried", 0.15f);
					mooseTrans.animation.CrossFade("moose_tentacle_release", 0.05f);
					
					playAudio.playENV(playAudio.thisScript.rivergod_squeal, 1f, Random.Range(0.95f, 1.05f));
					playAudio.playENV(playAudio.thisScript.rivergod_growl_02, 1f, 1f);
				}
				else if ( subState == 51 )
				{
					// Holds the jab with shaking and cleared touches until subState is set to a
					// new value.
					doStable = false;
					
					control.resetAllTouches();
					
					if ( hats.rivergod.animation.IsPlaying("eye_jab") )
					{
						camShake = 0.1f;
					}
					else if ( hats.rivergod.animation.IsPlaying("shiver") )
					{
						camShake = 0.15f;
					}
				}
				else if ( subState == 60 )
				{
					// Starts a roar round: eyeballs get the shared material, roar_start leads into
					// roar, and doAddFish arms the fish spawn.
					for ( int i = 0; i < fish.activeFish.Count; i++ )
					{
						if ( fish.activeFish[i].type == fishType.eyeball )
						{
							fish.activeFish[i].eyeball.sharedMaterial = fishScript.thisScript.eyeballMat;
						}
					}
					
					doStable = false;
					
					// remove all eyeballs with roar transition
					hats.rivergod.animation.CrossFade("roar_start");
					hats.rivergod.animation.CrossFadeQueued("roar", 0, QueueMode.CompleteOthers);
					
					subState = 61;
					
					time = Time.time;
					
					doAddFish = true;
					
					playAudio.playENV(playAudio.thisScript.rivergod_blink_01);
					playAudio.playENV(playAudio.thisScript.rivergod_roar_01, 1f, 1f);
				}
				else if ( subState == 61 )
				{
					doStable = false;
					
					if ( hats.rivergod.animation.IsPlaying("roar") )
					{
						camShake = 0.15f;
						if ( doAddFish )
						{
							doAddFish = false;
							
							// Spawns max(1, min(5, rivergodmisses)) fish at the god's throat at
							// scale 0.08. Each starts in the attack action's getOutOfMouth phase.
							for ( int i = 0; i < Mathf.Max(1, Mathf.Min(5, rivergodmisses)); i++ )
							{
								fish cfish = fish.addNewFish();
								cfish.currentAction = fishAction_attack.getNew(cfish);
								(cfish.currentAction as fishAction_attack).resetPosition();
								cfish.trans.position = hats.rivergodThroat.position;
								(cfish.currentAction as fishAction_attack).state = fishAttack.getOutOfMouth;
								(cfish.currentAction as fishAction_attack).subState = 0;
								
								cfish.trans.localScale = Vector3.one * 0.08f;
								
								cfish.trans.animation.Play("swim_01");
							}
							
							subState = 65;
							time = Time.time;
							
							// eyes_open is rewound for the next opening, and the next roar spits
							// out one more fish.
							hats.rivergod.animation.Rewind("eyes_open");
							rivergodmisses++;
						}
					}
				}
				else if ( subState == 65 )
				{
					control.canSwipe = true;
					
					doStable = false;
					
					// One second of shaking and mouth bubbles, then the eyes reopen.
					if ( Time.time - time > 1f )
					{
						playAudio.playENV(playAudio.thisScript.rivergod_blink_01);
						
						subState = 651;
					}
					else
					{
						camShake = 0.125f;
						
						if ( bubblesEnabled )
						{
							for ( int j = 0; j < 10; j++ )
							{
								moose.bubbles.transform.position = hats.rivergodMouth.position;
								Vector2 circleVector = Random.insideUnitCircle * 0.15f;
								moose.bubbles.transform.position += 
									new Vector3(circleVector.x, circleVector.y, 0.15f);
								moose.bubbles.Emit(Random.Range(0, 2));
							}
						}
					}
				}
				else if ( subState == 651 )
				{
					control.canSwipe = true;
					
					doStable = false;
					
					// reopen eyes, then grab moose
					hats.rivergod.animation.CrossFade("eyes_open", 0.75f);
					// time was last set when subState 65 began, so this waits about 0.75 seconds
					// more. It stops the eye-open clips of eyes whose state is true and starts the
					// slow grab. time becomes the end of that grab.
					if ( Time.time - time > 1.75f )
					{
						for ( int i = 0; i < hats.rivergod_eyeStates.Count; i++ )
						{
							if ( hats.rivergod_eyeStates[i] )
							{
								hats.rivergod.animation.Stop(hats.rivergod_eyeOpenAnims[i]);
							}
						}
						
						subState = 66;
						hats.rivergodTentacles.SetActive(true);
						
						mooseTrans.animation.CrossFade("moose_tentacle_grab_slow", 0.5f, PlayMode.StopAll);
						mooseTrans.animation.CrossFadeQueued("moose_tentacle_eat", 0, QueueMode.CompleteOthers);
						
						hats.rivergod.animation.CrossFade("moose_grab_slow", 0.5f, PlayMode.StopAll);
						hats.rivergod.animation.CrossFadeQueued("moose_eat", 0, QueueMode.CompleteOthers);

						time = Time.time + hats.rivergod.animation["moose_grab_slow"].length;
					}
				}
				else if ( subState == 66 )
				{
					control.canSwipe = true;
					
					doStable = false;
					
					// The round counts as won when every active regular fish is impaled. The gong
					// and roar play, the release clip runs backwards from a third of the slow
					// grab's time, and the early return skips the score and the follow camera for
					// this step.
					bool fullySacraficed = true;
					for ( int i = 0; i < fish.activeFish.Count; i++ )
					{
						if ( fish.activeFish[i].type == fishType.fish && !(fish.activeFish[i].currentAction is fishAction_impale) )
						{
							fullySacraficed = false;
							break;
						}
					}
					
					if ( fullySacraficed )
					{
						playAudio.playENV(playAudio.thisScript.rivergod_gong);
						playAudio.playENV(playAudio.thisScript.rivergod_roar_02, 1f, 1f);
						
						subState = 68;
						
						time = Time.time;
						time2 = Time.time;
						
						hats.rivergod.animation.CrossFade("roar", 0.75f);
						
						float jab_tentacleTime = mooseTrans.animation["moose_tentacle_grab_slow"].time;
						mooseTrans.animation["moose_tentacle_release"].time = jab_tentacleTime / 3f;
						mooseTrans.animation["moose_tentacle_release"].speed = -2;
						
						mooseTrans.animation.CrossFade("swim_worried", 0.15f);
						mooseTrans.animation.CrossFade("moose_tentacle_release", 0.05f);
						JMProfiler.End();
						return;
					}
					else if ( moose.biteCount > 0 || (Time.time - time > 0f) )
					{
						subState = 4;
						subSubState = 0;
						JMProfiler.End();
						return;
					}
				}
				else if ( subState == 68 ) 
				{
					// Sacrifices a fish every 0.5 seconds, with time reset each time. It ends when
					// only eyeballs are active and 2.5 seconds have passed since the step began
					// (time2).
					doStable = false;
					
					camShake = 0.15f;
					
					if ( Time.time - time > 0.5f )
					{
						fish.sacrificeFish(false);
						
						time = Time.time;
					}
					
					if ( bubblesEnabled )
					{
						for ( int j = 0; j < 10; j++ )
						{
							moose.bubbles.transform.position = hats.rivergodMouth.position;
							Vector2 circleVector = Random.insideUnitCircle * 0.15f;
							moose.bubbles.transform.position += 
								new Vector3(circleVector.x, circleVector.y, 0.15f);
							moose.bubbles.Emit(Random.Range(0, 2));
						}
					}
					
					bool fullySacraficed = true;
					for ( int i = 0; i < fish.activeFish.Count; i++ )
					{
						if ( fish.activeFish[i].type != fishType.eyeball )
						{
							fullySacraficed = false;
						}
					}
					
					if ( fullySacraficed && Time.time - time2 >= 2.5f )
					{
						subState = 90; 
					}
				}
				else if ( subState == 70 ) 
				{
					// Pain round: eyeballs get the shared material and the pain clip restarts.
					for ( int i = 0; i < fish.activeFish.Count; i++ )
					{
						if ( fish.activeFish[i].type == fishType.eyeball )
						{
							fish.activeFish[i].eyeball.sharedMaterial = fishScript.thisScript.eyeballMat;
						}
					}
					
					doStable = false;
					
					hats.rivergod.animation.Rewind("pain");
					hats.rivergod.animation.CrossFade("pain", 0.1f);
					time = Time.time;
					
					subState = 71;
					
					playAudio.playENV(playAudio.thisScript.rivergod_pain, 1f, Random.Range(0.95f, 1.05f));
				}
				else if ( subState == 71 ) 
				{
					doStable = false;
					
					camShake = 0.1f;
					
					// Near the end of pain a fish is sacrificed. The gong pitch is 0.5 +
					// eyeJabCount / 10, for example 0.8 after three jabs.
					if ( Time.time - time >= hats.rivergod.animation["pain"].length * 0.975f )
					{
						fish.sacrificeFish(false);
						playAudio.playENV(playAudio.thisScript.rivergod_letter_hit);
						playAudio.playENV(playAudio.thisScript.rivergod_gong, 1f, ((float)eyeJabCount / 10f) + 0.5f);
						subState = 90;
					}
				}
				else if ( subState == 90 ) 
				{
					// Five or more jabs end the fight. Fewer start another eye round at subState
					// 2.
					doStable = false;
					
					if ( eyeJabCount >= 5 )
					{
						playAudio.playENV(playAudio.thisScript.rivergod_rumble_01);
						subState = 100;
					}
					else
					{
						playAudio.playENV(playAudio.thisScript.rivergod_blink_01);
						subState = 2;
					}
				}
				else if ( subState == 100 ) 
				{
					// reset rivergod root
					hats.rivergodTentacles.SetActive(false);
					hats.rivergod.animation.CrossFade("idle_01", 0.5f);
					
					doStable = false; 
					
					camShake = 0.075f;
					
					Vector3 camTarget = new Vector3(-0.03f, -0.65f, 0);
					
					hats.rivergod_root.localPosition = Vector3.Lerp(hats.rivergod_root.position, camTarget, Time.deltaTime * 0.5f);
					
					if ( hats.rivergod_root.localPosition.y <= -0.575f )
					{
						subState = 110;
						
						sacrificeState = 1;
						
						time = Time.time;
						
						state = setupState.mooseSwimming_worried;
						
						rivergodBeaten = true;
						postRivergodFishTime = Time.time;
					}
				}
				else if ( subState == 110 ) 
				{
					// play bubbles on moose legs
					if ( bubblesEnabled )
					{
						// Final swim: bobbing and moving as in mooseSwimming. swimFast is set,
						// which makes the movement 5 times faster from the next step and stops the
						// first reveal.
						for ( int i = 0; i < moose.mooseLegs.Count; i++ )
						{
							if ( Random.Range(0, 2) == 0 )
							{
								moose.bubbles.transform.position = moose.mooseLegs[i].position + moose.mooseLegs[i].forward * 0.05f;
								moose.bubbles.Emit(Random.Range(0,3));
							}
						}
					}
					
					mooseY = Mathf.Lerp(mooseY, origY + (getMooseBouyancy(mooseBody.position.x) - 1f), Time.deltaTime * 5f);
				
					Vector3 target = new Vector3(swimUpstreamDist, mooseTrans.position.y, mooseTrans.position.z);
					
					if ( swimFast )
					{
						mooseTrans.position = Vector3.MoveTowards(mooseTrans.position, target, mooseActualSpeed * 5f );
					}
					else
					{
						mooseTrans.position = Vector3.MoveTowards(mooseTrans.position, target, mooseActualSpeed );
					}
					
					mooseTrans.position = new Vector3(mooseTrans.position.x, mooseY, mooseTrans.position.z);
					mooseSplash(mooseBody.position.x, 0.35f, false);
					
					swimFast = true;
					mooseTrans.animation.CrossFade("swim_paddle", 1f);
					
					// Reveals the later runes, from index sacrificeState + 4, every 0.45 seconds.
					// The chime pitch is 0.3 + (index / count) * 0.7, for example index 5 of 10
					// gives 0.65. The last rune gets two chimes.
					if ( sacrificeState + 4 < hats.runes.Count )
					{
						if ( Time.time - time > delayTime * 0.6f )
						{
							hats.runes[sacrificeState + 4].transform.gameObject.SetActive(true);
							hats.runes[sacrificeState + 4].fullAlpha();
							hats.runes[sacrificeState + 4].transform.localScale = hats.runes[sacrificeState + 4].origScale * 3;
							
							if ( sacrificeState + 4 == hats.runes.Count - 1 )
							{
								playAudio.playENV(playAudio.thisScript.rivergod_chime_01, 1.1f, 1f);
								playAudio.playENV(playAudio.thisScript.rivergod_chime_02, 1.25f, 1f);
							}
							else
							{
								float percentComplete = ((float)(sacrificeState + 4) / (float)hats.runes.Count) * 0.7f;
								playAudio.playENV(playAudio.thisScript.rivergod_chime_01, 0.8f, 0.3f + percentComplete);
							}
							sacrificeState++;
							time = Time.time;
							
							playAudio.playENV(playAudio.thisScript.menu_whoosh_03, 0.75f, Random.Range(0.95f, 1.1f));
						}
					}
					else
					{
						// 0.75 seconds after the last rune, stage 20 begins. The next check passes
						// straight away (delay times 0), so it moves to 50 on the same step.
						if ( Time.time - time > delayTime )
						{
							sacrificeState = 20;
						}
					}
					
					if ( sacrificeState == 20 )
					{
						if ( Time.time - time > delayTime * 0f )
						{
							sacrificeState = 50;
							time = Time.time;
						}
					}
					else if ( sacrificeState == 50 )
					{
						// Fades every rune and counts those below 0.05 alpha on this step. When
						// all of them are, the sequence is marked finished and normal swimming
						// resumes.
						int removeCt = 0;
						for ( int i = 0; i < hats.runes.Count; i++ )
						{
							if ( hats.runes[i].guiText.color.a < 0.05f )
							{
								hats.runes[i].transform.gameObject.SetActive(false);
								removeCt++;
							}
							hats.runes[i].depleteAlpha();
						}
						
						if ( removeCt >= hats.runes.Count )
						{
							sacrificeState = -1000;
							
							state = setupState.mooseSwimming;
						}
					}
				}
				
				JMProfiler.End();
			}
			else if ( state == setupState.mooseExitWater)
			{
				JMProfiler.Begin("setupState.mooseExitWater");
                
				// Brings timeScale a third of the way back toward 1 each step, undoing any slow
				// motion.
				Time.timeScale = Mathf.Lerp(Time.timeScale, 1, 0.33f);
				
				// settle down
				float animTime = mooseTrans.animation["exit_water"].time;
				
				Vector3 ctargetPos = new Vector3(-1.4f, 0.15f, -0.2f);
				float moveSpeed = 3.5f;
				
				if ( animTime > 4.5f )
				{
					moveSpeed = 2.5f;
					ctargetPos = new Vector3(-1.25f, 0.175f, 0.1f);
				}
				
                // turn on win text
                if ( animTime > 5f && score.showScore == false )
                {
                	youMadeItText.animation.Rewind("anim");
                    youMadeItText.SetActive(true);
                    
                    Random.seed = (int)(Time.realtimeSinceStartup * 10000);
                    _GUI_winText.guiText.text = winText[Random.Range(0, winText.Length)];
                    
                    score.ShowScore(true);
                }
                
                if ( animTime > 3 )
                {
                	distanceCounter.guiText.color = Color.Lerp(distanceCounter.guiText.color, new Color(0, 0, 0, 0), Time.deltaTime * 2.5f);
					if ( distanceCounter.guiText.color.a < 0.01f )
					{
						distanceCounter.guiText.enabled = false;
						pause.guiText.enabled = false;
					}
                }
                
                // zoom in after new apple
                if ( animTime > 0.35f )
                {
					// The camera follows only while the rig is below y 5.
					if ( cameraParent.transform.position.y < 5 )
					{
						cameraParent.transform.position = Vector3.Lerp(cameraParent.transform.position, ctargetPos, 
							Time.deltaTime * moveSpeed
							);
					}
				}
				
				Vector3 mpos = new Vector3(-0.21f, 0f, -0.1f);
				
				mooseTrans.position = Vector3.Lerp(mooseTrans.position, mpos, 
						Time.deltaTime * 10);
				
				if ( animTime > 2.15f )
				{
					envApple.renderer.enabled = false;
					mooseApple.renderer.enabled = true;
					
					// Keeps only impaled fish in the active list. The index moves on only when an
					// item is kept, because RemoveAt shifts the rest down.
					for ( int i = 0; i < fish.activeFish.Count;  )
					{
						if ( fish.activeFish[i].currentAction is fishAction_impale )
						{
							i++;
						}
						else
						{
							fish.activeFish.RemoveAt(i);
						}
					}
					
					// Stool stages: the first stool model after 4.5 seconds, the second with a
					// bite after 4.725, the third with a bite after 9, a bite after 13.2, hidden
					// after 13.66 and a swallow after 16.765. chairBiteState makes each sound play
					// once.
					if ( animTime > 4.5f )
					{
						envStool.renderer.enabled = false;
						mooseStool_01.renderer.enabled = true;

                        moose.chair_debris_01.transform.position = new Vector3(-1.42f, 0.1675f, 0.072f);
							
						if ( animTime > 4.725f )
						{
                            if ( chairBiteState == 0 )
                            {
                                moose.chair_debris_01.Emit();
                                playAudio.thisScript.hippoBites.playClip(0.85f, Random.Range(0.95f, 1f));
                                playAudio.thisScript.hippoChew.playClip(0.6f, Random.Range(0.925f, 1f));
                                chairBiteState = 1;
                            }
							mooseStool_01.renderer.enabled = false;
							mooseStool_02.renderer.enabled = true;

							if ( animTime > 9 )
							{
                                if ( chairBiteState == 1 )
                                {
                                    moose.chair_debris_01.Emit();
                                    playAudio.thisScript.hippoBites.playClip(0.85f, Random.Range(0.95f, 1f));
                                    playAudio.thisScript.hippoChew.playClip(0.6f, Random.Range(0.925f, 1f));
                                    chairBiteState = 2;
                                }
								mooseStool_02.renderer.enabled = false;
								mooseStool_03.renderer.enabled = true;
								
								if ( animTime > 13.2f )
								{
                                    if ( chairBiteState == 2 )
                                    {
                                        moose.chair_debris_01.Emit();
                                        playAudio.thisScript.hippoBites.playClip(0.85f, Random.Range(0.95f, 1f));
                                        playAudio.thisScript.hippoChew.playClip(0.6f, Random.Range(0.925f, 1f));
                                        chairBiteState = 3;
                                    }
									if ( animTime > 13.66f )
									{
										mooseStool_03.renderer.enabled = false;
									}
                                    if ( animTime > 16.765f && chairBiteState == 3 )
                                    {
                                        playAudio.thisScript.hippoSwallow.playClip(0.7f);
                                        chairBiteState = 4;
                                    }
								}
							}
						}
					}
					else
					{
                        // Before 4.5 seconds the bite stage resets, so the next exit plays the
                        // sounds again.
                        chairBiteState = 0;
					}
				}
                
				JMProfiler.End();
			}
		
		JMProfiler.Begin("calcScore");
		if ( doScore )
		{
			// The distance is the share of the way from startX to swimUpstreamDist times 10. It
			// never goes down during a run, is capped at 10 and is cut to two decimals. For
			// example startX 1.0 and x 0.4 give 0.6 / 1.215 * 10 = 4.938, stored as 4.93.
			scoreCounter.distance = Mathf.Min(10, Mathf.Max(scoreCounter.distance, 
				((mooseTrans.position.x - startX) / (swimUpstreamDist - startX)) * 10 ));
			scoreCounter.distance = (int)(scoreCounter.distance * 100f) / 100f;
			
			// Holds the distance at 5 during the sacrifice until subState is above 80 (90, 100,
			// 110, 401 and 651 are).
			if ( state == setupState.mooseSacrifice && subState <= 80 )
			{
				scoreCounter.distance = Mathf.Min(5, scoreCounter.distance);
			}
		}
		JMProfiler.End();
		
		JMProfiler.Begin("misc");
		// Runs for the states from zoomToChar up to but not including mooseExitWater in enum
		// order, apart from the two death states. It shows the counter and pause, and starts a
		// full bounce when the counter was hidden.
		if ( state >= setupState.zoomToChar && state < setupState.mooseExitWater && state != setupState.mooseDead && state != setupState.mooseDeadEaten )
		{
			if ( distanceCounter.guiText.enabled == false )
			{
				distanceBounceInx = 0;
				distanceBounceMult = 0;
			}
			distanceCounter.guiText.enabled = true;
			pause.guiText.enabled = true;
			
			// Rounds to hundredths to index the label table, capped at 1000. For example 4.93
			// gives index 493 and "4.93m".
			distanceCounter.guiText.text = distances[Mathf.Min(1000, (int)Mathf.Round(scoreCounter.distance * 100f))];
			
			Color recordColor = colors.lightGreen;
			Color belowRecordColor = colors.red;
		
			// Green above the best distance, red otherwise. The bounce and record markers start
			// only on the step the counter turns from red to green with a nonzero best, so a first
			// run with best 0 turns green without a bounce.
			if ( scoreCounter.distance > scoreCounter.bestDistance() )
			{
				if ( distanceCounter.guiText.color == belowRecordColor && scoreCounter.bestDistance() > 0 )
				{
					distanceBounceInx = 0;
					distanceRecordBounceInx = 0;
					recordTime = Time.time;
				}
				
				distanceCounter.guiText.color = recordColor;
			}
			else
			{
				distanceCounter.guiText.color = belowRecordColor;
			}
			
			if ( state != setupState.mooseDeadEaten && state != setupState.mooseDead )
			{
				// Follow spot offset from the moose's x and z, at the swim baseline height.
				Vector3 swimCamPos = new Vector3(mooseTrans.position.x, origY, mooseTrans.position.z) + new Vector3(-0.6f, -0.1f, 1.5f);
				if ( moose.mooseState != setupState.mooseSwimming )
				{
					JMProfiler.Begin("startAttack");
					// Until the moose is marked as swimming, nothing starts. When the rig comes
					// within 0.1 of the follow spot, the score resets, fish input turns on and the
					// attack begins. Once swimming, play time is added every step.
					if ( Vector3.Distance(cameraParent.transform.position, swimCamPos) < 0.1f )
					{
						scoreCounter.reset();
						moose.mooseState = setupState.mooseSwimming;
						fish.doProcessInput = true;
						
						fish.startAttack();
					}
					JMProfiler.End();
				}
				else
				{
					scoreCounter.addTime();
				}

				// Eases the rig toward the follow spot unless this step's state is steering the
				// camera itself.
				if ( doStable )
				{
					cameraParent.transform.position = Vector3.Lerp(cameraParent.transform.position, swimCamPos, Time.deltaTime * 5);
				}
			}
		}
		JMProfiler.End();
		
		if ( Analytics.doUpdate )
		{
			Analytics.runSetup();
		}
	}
}
