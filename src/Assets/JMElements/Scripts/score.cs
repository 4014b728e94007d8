/*
 * Runs the pause and end-of-run score screens and the restart or return-to-menu sequence that
 * follows them. setup finds the GUI objects by name and builds the win and lose item lists;
 * showPause or ShowScore fill the texts, lay out the items and load elementsArr. FixedUpdate then
 * grows those items into view, waits for a button press, bounces the pressed button, fades to
 * black, optionally shows an interstitial ad and finally calls resetGame. All fields are static
 * and shared with other classes, with the integer state driving FixedUpdate and subState driving
 * checkInput. setup must run before the other methods, since every GUIItem field is null until it
 * does.
 */
using UnityEngine;  
using System;
using System.Collections.Generic;



public class score : MonoBehaviour
{
	
	public static Transform _GUI;
	/// <summary>
	/// Items FixedUpdate scales toward their origScale while showScore is true; showPause loads it
	/// with 10 items and ShowScore copies the win or lose list into it, and the order sets the
	/// order in which they appear.
	/// </summary>
	public static List<GUIItem> elementsArr = new List<GUIItem>();
	/// <summary>
	/// elements_lose and elements_win hold the same 11 items in different orders, except that one
	/// has loseText where the other has winText; both end with scoreboards.
	/// </summary>
	public static List<GUIItem> elements_lose = new List<GUIItem>();
	public static List<GUIItem> elements_win = new List<GUIItem>();
	public static Transform root;
	public static GUIItem distance;
	public static GUIItem stats;
	public static GUIItem theScore;
	public static GUIItem theScoreVal;
	public static GUIItem best;
	public static GUIItem bestVal;
	public static GUIItem record;
	public static GUIItem winText;					// wins - text
	public static GUIItem loseText;					// loss - text	
	public static GUIItem retry;
	public static GUIItem menu;
	public static GUIItem scoreboards;
	public static GUIItem pause;
	public static int scoresCount = 8;
	public static bool showScore;
	public static float time;
	public static bool isPaused = false;
	
	public static Transform highscore_root;
	public static List<Transform> highscore_names = new List<Transform>();
	public static List<Transform> highscore_times = new List<Transform>();
	public static List<Transform> highscore_scores = new List<Transform>();
	public static Transform highscore_title;
	public static Transform highscore_loading;
	public static Transform highscore_exit;
	public static Vector3 highscore_origScale;
	public static float highscore_connectTime;
	public static float highscore_connectInx;
	/// <summary>
	/// Camera and result-text positions saved when the scoreboards button is chosen in state 3.
	/// </summary>
	public static Vector3 origCameraPos;
	public static Vector3 origYoureDeadPos;
	public static Vector3 origYouMadeItPos;

	public static Transform highscore_submit;
	public static Transform highscore_enterName;
	public static Transform highscore_enterNameBackdrop;
	public static Transform highscore_nameField;
	public static Transform highscore_nameBox;
	public static Transform highscore_nameLabel;
	public static Transform highscore_submitScore;
	public static Vector3 origEnterNameScale;
	public static score thisScript;
	/// <summary>
	/// The pressed button, its scale before the bounce and the bounce step, an int index into
	/// _setup.distanceBounce that state 3 advances by one per FixedUpdate.
	/// </summary>
	public static Transform buttonTrans;
	public static Vector3 origScale;
	public static int bounceInx;

	public static float camSpeed;
	public static float lastTime;
	/// <summary>
	/// Real seconds between FixedUpdate calls, from realtimeSinceStartup, so it ignores
	/// Time.timeScale.
	/// </summary>
	public static float deltaTime;

	/// <summary>
	/// GameObject.Find only returns active objects, so every named object must be active when this
	/// runs. The lists are appended to without clearing, so a second call would hold each item
	/// twice.
	/// </summary>
	public static void setup()
	{
		// find GUI obj, and set up all GUI as GUIItem's
		_GUI			= GameObject.Find("_GUI").transform;
		root			= GameObject.Find("__GUI_score").transform;
		distance		= new GUIItem(GameObject.Find("_score_distance"));
		stats			= new GUIItem(GameObject.Find("_score_stats"));
		theScore		= new GUIItem(GameObject.Find("_score_score"));
		theScoreVal		= new GUIItem(GameObject.Find("_score_scoreVal"));
		best			= new GUIItem(GameObject.Find("_score_best"));
		bestVal			= new GUIItem(GameObject.Find("_score_bestVal"));
		record			= new GUIItem(GameObject.Find("_score_record"));
		winText			= new GUIItem(GameObject.Find("_GUI_winText"));
		loseText		= new GUIItem(GameObject.Find("_GUI_deadText"));
		retry 			= new GUIItem(GameObject.Find("_GUI_retry"));
		menu			= new GUIItem(GameObject.Find("_GUI_menu"));
		scoreboards		= new GUIItem(GameObject.Find("_GUI_scoreboards"));
		pause			= new GUIItem(GameObject.Find("_GUI_pause"));	

		
		// Positions in this list set the sequence in which FixedUpdate reveals the items.
		elements_win.Add(distance);
		elements_win.Add(stats);
		elements_win.Add(theScore);
		elements_win.Add(theScoreVal);
		elements_win.Add(best);
		elements_win.Add(bestVal);
		elements_win.Add(record);
		elements_win.Add(winText);
		elements_win.Add(menu);
		elements_win.Add(retry);
		elements_win.Add(scoreboards);
		
		elements_lose.Add(theScore);
		elements_lose.Add(theScoreVal);
		elements_lose.Add(best);
		elements_lose.Add(bestVal);
		elements_lose.Add(distance);
		elements_lose.Add(stats);
		elements_lose.Add(record);
		elements_lose.Add(loseText);
		elements_lose.Add(menu);
		elements_lose.Add(retry);
		elements_lose.Add(scoreboards);

		// set scale to vector zero
		for (int i = 0; i < elements_win.Count; i++)
		{	
			elements_win[i].set(false);
			elements_win[i].transform.localScale = Vector3.zero;
		}				
		for (int i = 0; i < elements_lose.Count; i++)
		{
			elements_lose[i].transform.localScale = Vector3.zero;
		}
	
		highscore_root				= GameObject.Find("_GUI_scoreboard").transform;
		highscore_nameField			= GameObject.Find("_GUI_highscores_nameField").transform;
		highscore_nameField.gameObject.SetActive(false);
		highscore_nameLabel			= GameObject.Find("_GUI_highscores_enterNameLabel").transform;
		highscore_nameBox			= GameObject.Find("_GUI_highscores_enterNameBox").transform;
		highscore_enterNameBackdrop	= GameObject.Find("_GUI_highscores_enterNameBackdrop").transform;
		highscore_enterName			= GameObject.Find("_GUI_highscores_enterName").transform;
		GameObject.Find("_GUI_highscores_enterNameFader").guiTexture.enabled = true;
		highscore_enterName.gameObject.SetActive(false);

		origEnterNameScale			= highscore_enterName.localScale;

		// Retry's scale is the starting value; the scale of whichever button is pressed in state 2
		// replaces it.
		origScale					= retry.transform.localScale;
		
		// Fills every comboCheck slot with -1, as resetGame does.
		for (int i = 0; i < control.comboCheck.Length; i++) control.comboCheck[i] = -1;
	}
	
	/// <summary>
	/// Reads highscore_exit and highscore_submit, which setup does not assign, so both must be
	/// non-null before this is called.
	/// </summary>
	public static void checkInput()
	{
		// Eases the exit button a fraction 15*deltaTime of the remaining gap toward a fixed scale,
		// e.g. 30% of the gap when deltaTime is 0.02.
		highscore_exit.localScale = Vector3.Lerp(highscore_exit.localScale, new Vector3(0.025f, 0.032f, 1.0f), deltaTime*15.0f);

		// subState 0 waits for the finger to lift, so a touch still held from earlier is not read
		// as a new press.
		if (subState == 0)
		{
			if (!control.isTouching()) subState = 1;
		}
		
		else if (subState == 1)
		{
			if (control.isTouching())
			{
				// GUIText positions are in viewport units, so the submit position is converted to
				// pixels to compare with the touch.
				Vector3 pos = _setup.cam.ViewportToScreenPoint(highscore_submit.position);
				// Bottom-right corner test: x past 85% of the width and y under 15% of the height
				// (screen y counts up from the bottom). On a 1000x600 screen that is x > 850 and y
				// < 90.
				if (control.touchPosition().x > Screen.width - Screen.width*0.15f)
				{
					if (control.touchPosition().y < Screen.height*0.15f)
					{
						camSpeed = 0.075f;
						_setup.youreDeadText.transform.localPosition = new Vector3(_setup.youreDeadText.transform.localPosition.x, -2.5f , 0);
						_setup.youMadeItText.transform.localPosition = new Vector3(_setup.youMadeItText.transform.localPosition.x, -2.5f , 0);
						state = 22;
						return;
					}
				}
				if (highscore_submit.guiText.enabled)
				{
					// Submit hit box spans ±15% of the width and ±10% of the height around pos;
					// with pos (500,300) on 1000x600 it covers x 350–650 and y 240–360.
					if (control.touchPosition().x > pos.x - Screen.width*0.15f)
					{
						if (control.touchPosition().x < pos.x + Screen.width*0.15f)
						{
							if (control.touchPosition().y > pos.y - Screen.height*0.1f)
							{
								if (control.touchPosition().y < pos.y + Screen.height*0.1f)
								{
									bounceInx = 0;
									state = 50;
									
									
									return;
								}
							}
						}
					}
				}
				// A touch that hits neither region goes back to waiting for release, so the next
				// attempt must be a fresh press.
				subState = 0;
			}
		}
	}

	/// <summary>
	/// Also called by resetGame. Time scale returns to the current hat's value rather than 1, every
	/// item in elementsArr is hidden and state goes back to 0.
	/// </summary>
	public static void unPause()
	{
		AudioListener.pause = false;
		isPaused = false;
		_setup.pause.guiText.text = "||";
		_setup.pause.guiText.color = colors.red;
		Time.timeScale = moose.currentHat.timeScale();
		_setup.pauseBounceInx = 0;

		showScore = false;
		for (int i =0; i < elementsArr.Count; i++)
		{
			elementsArr[i].transform.localScale = Vector3.zero;
			elementsArr[i].set(false);
		}

		ads.removeBanner();
		state = 0;
	}	

	/// <summary>
	/// Besides AudioListener.pause, the three theme sources are paused directly.
	/// </summary>
	public static void showPause()
	{
		AudioListener.pause = true;

		
		
		playAudio.thisScript.winTheme.src.Pause();		
		playAudio.thisScript.loseTheme_01.src.Pause();
		playAudio.thisScript.loseTheme_02.src.Pause();

		isPaused = true;
		_setup.pause.guiText.text = "›";
		_setup.pause.guiText.color = colors.lightGreen;
		Time.timeScale = 0;
		// Resetting lastTime makes the next deltaTime measure from this moment.
		lastTime = Time.realtimeSinceStartup;
		_setup.pauseBounceInx = 0;
		time = Time.realtimeSinceStartup;
		showScore = true;			
		
		
		// Pause layout; ShowScore uses its own positions for the win and lose layouts.
		root.transform.localPosition = new Vector3(0.5f, 0.4f, 0);
		distance.transform.localPosition = new Vector3(0.0f, 0.50f, 25.0f);
		stats.transform.localPosition = new Vector3(0.0f, 0.44f,25.0f);
		elementsArr.Clear();
		elementsArr.Add(theScore);
		elementsArr.Add(theScoreVal);
		elementsArr.Add(record);
		elementsArr.Add(best);
		elementsArr.Add(bestVal);
		elementsArr.Add(distance);
		elementsArr.Add(stats);
		elementsArr.Add(menu);
		elementsArr.Add(retry);
		elementsArr.Add(scoreboards);
		
		for (int i = 0; i < elementsArr.Count; i++)
		{	
			elementsArr[i].transform.localScale = Vector3.zero;
			// Every item, record included, is enabled here; updateScoreText below turns record off
			// again unless there is a new best score.
			elementsArr[i].guiText.enabled = true;
		}
		theScore.transform.localPosition = new Vector3(-0.025f, 0.655f, 25.0f);
		best.transform.localPosition = new Vector3(-0.025f, 0.575f, 25.0f);
		root.transform.localScale = Vector3.one * 0.75f;
		state = 0;

		// Scores are computed before saving, so any new best set by updateScoreText is written in
		// the same call.
		updateScoreText();
		saveData.save();
	}
	
	/// <summary>
	/// Bests are looked up per difficulty index. A new best distance is stored quietly; only a new
	/// best score shows the record item and gives the score value the best value's colour.
	/// </summary>
	public static void updateScoreText()
	{
		int val = scoreCounter.calcScore();
		theScoreVal.guiText.text		= val.ToString();
		distance.guiText.text			= "Distance: <color=#F4D130FF>"+scoreCounter.formattedDistance(scoreCounter.distance)+"</color>  Hits: <color=#F4D130FF>"+scoreCounter.bonks+"</color>  Misses: <color=#F4D130FF>"+scoreCounter.misses+"</color>";
		stats.guiText.text				= "Combos: <color=#F4D130FF>"+scoreCounter.combos+"</color>  Streak: <color=#F4D130FF>"+scoreCounter.bestStreak+"</color>  Hat Bonus: <color=#F4D130FF>"+moose.currentHat.difficultyMult+"x</color>";
		
		record.guiText.enabled = false;

		if (scoreCounter.distance > saveData.getBestDistanceValue(difficulty.getDifficultyInx()))
		{
			scoreCounter.setNewBestDistance();				
		}

		if (val > saveData.getBestScoreValue(difficulty.getDifficultyInx()))
		{
			theScoreVal.guiText.color = bestVal.guiText.color;
			scoreCounter.setNewBestScore();
			record.guiText.enabled = true;
		}
		else
		{
			theScoreVal.guiText.color = colors.lightGreen;
		}
		
		// Max keeps the shown best correct whether or not setNewBestScore has already changed the
		// saved value: score 1200 against a saved 900 shows 1200.
		int bestScore = Mathf.Max(val, saveData.getBestScoreValue(difficulty.getDifficultyInx()));
		score.bestVal.guiText.text		= bestScore.ToString();
		
		achievements.achievementCheck();
	}

	/// <summary>
	/// When no score screen is up yet, the win items are zeroed and their text enabled, except
	/// record, whose visibility updateScoreText decides.
	/// </summary>
	public static void ShowScore(bool win)
	{	
		JMProfiler.Begin("showScore");
		playAudio.playGUI(playAudio.thisScript.menu_startMenu);

		JMProfiler.Begin("updateScoreText");
		updateScoreText();
		JMProfiler.End();

		if (!showScore)
		{
			for (int i = 0; i < elements_win.Count; i++)
			{	
				elements_win[i].transform.localScale = Vector3.zero;
				if (elements_win[i] != record && elements_win[i].guiText != null)
				{
					elements_win[i].guiText.enabled = true;	
				}
			}
		}

		time = Time.realtimeSinceStartup;
		showScore = true;
		// Both result texts are disabled, then the branch below enables only the matching one.
		winText.guiText.enabled		= false;
		loseText.guiText.enabled		= false;

		JManalytics.showScore(win);
		
		if (moose.currentHat.type == hatType.practice)
		{
			achievements.achievementPopup(achievementType2.practice_done);
		}

		if (win)
		{

			scoreCounter.addWin();
			elementsArr.Clear();
			elementsArr.AddRange(elements_win);
			// Win layout moves the score block lower and the root left and down compared with the
			// lose layout.
			theScore.transform.localPosition = new Vector3(-0.025f, 0.30f, 25.0f);
			best.transform.localPosition = new Vector3(-0.025f, 0.23f, 25.0f);
			root.transform.localPosition = new Vector3(0.335f, 0.315f, 0.0f);
			root.transform.localScale = Vector3.one*0.75f;
			distance.transform.localPosition = new Vector3(0.0f, 0.465f, 25.0f);
			stats.transform.localPosition = new Vector3(0.0f, 0.41f,25.0f);
			_setup._GUI_winText.guiText.enabled = true;
			winText.guiText.enabled		= true;
			winText.transform.localPosition = new Vector3(-0.0333f, 0.075f, 30.0f);
		}
		else 
		{
			scoreCounter.addLoss();
			elementsArr.Clear();
			elementsArr.AddRange(elements_lose);
			theScore.transform.localPosition = new Vector3(-0.025f, 0.655f, 25.0f);
			best.transform.localPosition = new Vector3(-0.025f, 0.575f, 25.0f);
			_setup._GUI_deadText.guiText.enabled = true;
			root.transform.position = new Vector3(0.5f, 0.265f, 0.0f);
			root.transform.localScale = Vector3.one*0.75f;
			loseText.guiText.enabled		= true;
			// With the rivergod hat the lose text sits at y -0.265 instead of 0.3.
			if (moose.currentHat.type == hatType.rivergod)
			{
				loseText.transform.localPosition = new Vector3(0.0f, -0.265f, 30.0f);
				
			}
			else
			{
				loseText.transform.localPosition = new Vector3(0.0f, 0.3f, 30.0f);
			}
			
			// When the moose was eaten, distance and stats drop 0.14 lower.
			if (_setup.state == setupState.mooseDeadEaten)
			{
				distance.transform.localPosition = new Vector3(0.0f, 0.325f, 25.0f);
				stats.transform.localPosition = new Vector3(0.0f, 0.26f,25.0f);
			}
			else
			{
				distance.transform.localPosition = new Vector3(0.0f, 0.465f, 25.0f);
				stats.transform.localPosition = new Vector3(0.0f, 0.41f,25.0f);
			}
		}
		// State 0 means no input is accepted until FixedUpdate has grown scoreboards past 85% of
		// its size.
		state = 0;
		
		saveData.save();
		
		JMProfiler.End();
	}
	

	public void Awake()
	{
		thisScript = this;
	}


	/// <summary>
	/// Stops all GUI, environment and music audio, hides runes, clears moose particles and disables
	/// the win items; state 4 calls it once the fade is dark enough, and resetGame calls it too.
	/// </summary>
	public static void clearScreen()
	{
		playAudio.audioGUI.StopAll();	
		playAudio.audioENV.StopAll();

		musicClip.stopAll();
		for (int i = 0; i < hats.runes.Count; i++) hats.runes[i].transform.gameObject.SetActive(false);
		for (int i = 0; i < moose.particles.Count; i++) moose.particles[i].pe.ClearParticles();
		for (int i = 0; i < elements_win.Count; i++) elements_win[i].set(false);

	}
	
	
	public static void resetGame()
	{
		// Removes popups whose achievement is in miscAchievementList; i-- makes the next popup,
		// which shifts into slot i, get checked. With [misc A, misc B, C], A and B both leave
		// through index 0, each hiding the popup object, and C remains.
		for (int i = 0; i < achievements.achievementPopups.Count; i++)
		{
			if (achievements.miscAchievementList.Contains(achievements.achievementPopups[i].ach))
			{
				if (i == 0) achievements.achievementPopupObj.go.SetActive(false);
				achievements.achievementPopups.RemoveAt(i);
				i--;
			}
		}
		
		// If the pause button is still enabled, the reset is counted as a loss and reported to
		// analytics.
		if (_setup.pause.guiText.enabled)
		{
			JManalytics.showScore(false);
			scoreCounter.addLoss();
		}
		
		
		Time.timeScale = 1;
		clearScreen();
		_setup.sacrificeState = 0;
		playAudio.resetENVPitch();
		isPaused = false;
		
		playAudio.thisScript.hippoJump.played = false;
		playAudio.thisScript.swimLoop.Stop();
		
		scoreCounter.reset();
		_setup.distanceCounter.guiText.text = _setup.distances[0];
		_setup.distanceCounter.guiText.color = colors.red;
		_setup.tutorial_finger.SetActive(false);
		_setup.swimFast = false;
		_setup.eyeJabCount = 0;
		for (int i = 0; i < hats.rivergod_eyeStates.Count; i++) 
		{
			hats.rivergod_eyeStates[i] = true;
			hats.rivergod.animation.Stop(hats.rivergod_eyeOpenAnims[i]);
		}
		_setup.rivergodBeaten = false;
		moose.currentHat.resetGame();
		hats.rivergod_activeEyes.Clear();
		// Refills the active-eye list with indices 0 to 4.
		hats.rivergod_activeEyes.Add(0); // center eye	
		hats.rivergod_activeEyes.Add(1); // top eye1
		hats.rivergod_activeEyes.Add(2); // top eye2	
		hats.rivergod_activeEyes.Add(3); // bottom eye	
		hats.rivergod_activeEyes.Add(4); // bottom eye2	
		fish.frenzied = false;
		_setup.frenzyText.set(false);
		achievements.resetGame();
		_setup.playBigSplash = true;		// hippo swim
		_setup.playSparkle = true;
		_setup.mooseTrans.gameObject.SetActive(true);
		hats.rivergodTentacles.SetActive(false);
		
		_setup.water2D.resetWater();
		moose.currentHat.reset();
		hats.hGeo.animation.Play("idle");
		
		_setup.camShake = 0;
		_setup.camWobble = 0;
		_setup.rivergodmisses = 1;
		// unPause sets the time scale from the hat, hides elementsArr and sets state 0; the pause
		// button and distance counter are hidden afterwards.
		unPause();
		_setup.pause.guiText.enabled = false;	
		_setup.distanceBounceInx = -1;
		_setup.distanceCounter.guiText.enabled = false;

		state = 0;
		showScore = false;

		for (int i = 0; i < control.comboCheck.Length; i++) control.comboCheck[i] = -1;

		fishScript.thisScript.waterMat.color = new Color32(80, 175, 250, 255);
		moose.bubbles.rend.sharedMaterial.color = Color.white;
		_setup.thisScript.env.animation.Stop();

		
		moose.biteCount = 0;
		fish.addAllFish = -1;

		// Camera and moose return to their peek positions, and the moose is reparented to the
		// object named "_moose", whose transform is zeroed.
		_setup.cameraParent.transform.position = _setup.camPeekPos;
		_setup.mooseTrans.animation.Stop();
		_setup.mooseTrans.parent = GameObject.Find("_moose").transform;
		_setup.mooseTrans.parent.localEulerAngles = Vector3.zero;
		_setup.mooseTrans.parent.position = Vector3.zero;
		_setup.mooseTrans.position = _setup.moosePeekPos;
		_setup.mooseTrans.localEulerAngles = Vector3.zero;
		_setup.mooseTrans.animation.Rewind("moose_tentacle_release");
		_setup.mooseTrans.animation.Stop("moose_tentacle_release");
		_setup.mooseTrans.animation.Rewind("moose_tentacle_grab");
		_setup.mooseTrans.animation.Stop("moose_tentacle_grab");
		_setup.mooseTrans.animation.Play("peek_excited");
		hats.rivergod_root.gameObject.SetActive(false);
		_setup.subState = 0;
		_setup.time = Time.realtimeSinceStartup;

		// Every fish is reset and recycled before the active list is emptied.
		for (int i = 0; i < fish.fishList.Count; i++) 
		{
			fish.fishList[i].reset();
			fishAction.recycle(fish.fishList[i]);
		}
		fish.activeFish.Clear();
		
		_setup.youreDeadText.SetActive(false);
		_setup.youMadeItText.SetActive(false);

		_setup.envApple.renderer.enabled = true;
		_setup.envStool.renderer.enabled = true;
		_setup.mooseApple.renderer.enabled = false;
		_setup.mooseStool_01.renderer.enabled = false;
		_setup.mooseStool_02.renderer.enabled = false;
		_setup.mooseStool_03.renderer.enabled = false;
		
		// Restores each moose vertex's HP to its original value and clears its bitten flag.
		for (int i = 0; i < moose.mooseVerts.Length; i++)
		{
			moose.mooseVerts[i].HP = moose.mooseVerts[i].origHP;
			moose.mooseVerts[i].bitten = false;
		}
		
		for (int i = 0; i < moose.mooseGoreGOs.Count; i++)
		{
			moose.mooseGoreGOs[i].transform.localEulerAngles = Vector3.zero;
			// Gore objects are parked at y = -100.
			moose.mooseGoreGOs[i].transform.position = new Vector3(0.0f, -100.0f, 0.0f);
		}
		
		moose.resetBloodPixels();
		control.resetAllTouches();
		for (int i = 0; i < fish.fishList.Count; i++)
		{	
			fish.fishList[i].fishBody.sharedMaterial = fish.fishList[i].defaultMat;
		}

		// The hat animation only plays when the hat names one.
		if (moose.currentHat.anim != String.Empty) hats.hGeo.animation.Play(moose.currentHat.anim);
		
		JManalytics.processQueue();
		saveData.save();
		// When reached from state 11, the fader is already black while the collection runs.
		System.GC.Collect();

		
	}
	
	/// <summary>
	/// FixedUpdate states: 0 grow items, 1 wait for release, 2 wait for a press, 3 bounce the
	/// button, 4 fade, 10 ad check, 11 reset, 20 scoreboards, 990 show interstitial, 999 idle.
	/// </summary>
	public static int state;
	public static int subState;

	public void FixedUpdate()
	{		
		deltaTime = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
		
		// Pause button bounce: the float index advances 45 per real second (0.9 when deltaTime is
		// 0.02), is truncated to index distanceBounce, and -1 switches it off.
		if (_setup.pauseBounceInx >= 0)
		{
			_setup.pause.transform.localScale = _setup.pause.origScale*_setup.distanceBounce[(int)_setup.pauseBounceInx];
			_setup.pauseBounceInx += 45.0f*deltaTime;
			if (_setup.pauseBounceInx >= _setup.distanceBounce.Length) _setup.pauseBounceInx = -1;
			
		}

		if (showScore)
		{
			// The banner updates only in states 0–2 and not with the rivergod hat.
			if (moose.currentHat.type != hatType.rivergod && state <= 2) ads.updateBanner();

			for (int i = 0; i < elementsArr.Count; i++)
			{
				elementsArr[i].transform.localScale = Vector3.Lerp(elementsArr[i].transform.localScale, elementsArr[i].origScale, deltaTime*15.0f);
				
				if (elementsArr[i] == record)
				{
					if (elementsArr[i].guiText.enabled == true)
					{
						// While the new-record text is shown it pulses by ±1.5% at sin(10t).
						elementsArr[i].transform.localScale *= 1.0f + Mathf.Sin(Time.realtimeSinceStartup*10.0f)*0.015f;
					}					
				}
				
				if (elementsArr[i].guiText != null && elementsArr[i].guiText.enabled)
				{
					// A visible item below 60% of its size stops the loop, so later items wait and
					// appear one after another; items with no text or disabled text don't hold the
					// rest back.
					if (elementsArr[i].transform.localScale.x < elementsArr[i].origScale.x*0.6f) break;
				}
				
				if (state == 0 && elementsArr[i] == scoreboards)
				{				
					// scoreboards is the last item in all three lists, so input opens only once
					// every visible item before it has passed 60%.
					if (elementsArr[i].transform.localScale.x > elementsArr[i].origScale.x*0.85)
					{
						state = 1;
					}
				}
			}
		}


		if (state == 1)
		{
			if (!control.isTouching()) state = 2;
		}
		else if (state == 2)
		{
			if (control.isTouching() || control.escaped())
			{
				// The candidate list is replaced by the four buttons; the escape result is handled
				// the same as menu.
				if (_setup.device == deviceType.ios) scoreNew.makeUILandscape();
				GUIItem.touchingItems.Clear();
				GUIItem.touchingItems.Add(retry);
				GUIItem.touchingItems.Add(scoreboards);
				GUIItem.touchingItems.Add(menu);
				GUIItem.touchingItems.Add(pause);
				
				GUIItem foundTouch = GUIItem.touchingItem();
				
				if (foundTouch == GUIItem.escape || foundTouch == menu) 
				{
					state = 3;
					buttonTrans = menu.transform;
					origScale = menu.transform.localScale;
					bounceInx = 0;
					control.resetAllTouches();
					playAudio.playGUI(playAudio.thisScript.menu_open);
					ads.removeBanner();
				}
				else if (foundTouch == retry)
				{
					state = 3;
					buttonTrans = retry.transform;
					origScale = retry.transform.localScale;
					bounceInx = 0;
					playAudio.playGUI(playAudio.thisScript.menu_open);
					control.resetAllTouches();
					ads.removeBanner();
					// Retry also records a new play before the bounce starts.
					scoreCounter.newPlay();
				}
				else if (foundTouch == scoreboards)
				{
					scoreNew.cameFromGameoverScreen = true;
					state = 3;
					buttonTrans = scoreboards.transform;
					origScale = scoreboards.transform.localScale;
					bounceInx = 0;
					playAudio.playGUI(playAudio.thisScript.menu_open);
					playAudio.playGUI(playAudio.thisScript.slide_up_big, 0.5f);
					control.resetAllTouches();
				}
				else state = 1;
			}
		}
		else if (state == 3)
		{
			// One bounce step per FixedUpdate; when the table runs out, the pressed button picks
			// the next state, and the menu button forces the next interstitial.
			buttonTrans.localScale = origScale*_setup.distanceBounce[bounceInx];
			bounceInx++;
			if (bounceInx >= _setup.distanceBounce.Length)
			{
				if (buttonTrans == menu.transform)
				{
					ads.forceNextInterstitial();
					state = 4;		
				}
				else if (buttonTrans == retry.transform)
				{
					state = 4;
				}
				else if (buttonTrans == scoreboards.transform)
				{
					state = 20;
					scoreNew.state = scoreState.initScore;
					origCameraPos = _setup.cameraParent.position;
					origYoureDeadPos = _setup.youreDeadText.transform.localPosition;
					origYouMadeItPos = _setup.youMadeItText.transform.localPosition;
				}	
			}
			// The fader is reset to transparent on each bounce step so the fade in state 4 starts
			// from alpha 0.
			_setup.GUIFader.enabled = true;
			_setup.GUIFader.color = new Color(0, 0, 0, 0);
		}
		
		else if (state == 4)
		{
			// Alpha closes 5*deltaTime of the gap to black per call; with deltaTime 0.02 it runs
			// 0.1, 0.19, 0.271… and passes 0.45 on the sixth call (0.469), then snaps to black.
			_setup.GUIFader.color = Color.Lerp(_setup.GUIFader.color, Color.black, deltaTime*5.0f);
	
			// fade out sfx
			musicClip.fadeAll();

			if (_setup.GUIFader.color.a >= 0.45)
			{
				clearScreen();
				_setup.GUIFader.color = Color.black;
				_GUI.position = new Vector3(_GUI.position.x, 0, 0);
				_setup.resetPopText();
				state = 10;
			}
		}


		else if (state == 10)
		{
			// Without ads the game resets straight away; otherwise an interstitial is loaded and
			// state 990 tries to show it.
			if (saveData.adsAreDisabled()) 
			{
				state = 11;
			}
			else 
			{
				ads.loadInterstitial();
				state = 990;
			}
		}

		else if (state == 11)
		{
			// Seeds the random generator from real time in milliseconds before resetting.
			UnityEngine.Random.seed = (int)(Time.realtimeSinceStartup*1000.0f);
			resetGame();
			if (buttonTrans == retry.transform) 
			{
				_setup.state = setupState.mooseJump;
				moose.mooseState = _setup.state;
				_setup.subState = 2;
				
				_setup.cameraParent.transform.position = new Vector3(1.2f, 0.11f, -0.5f);
				_setup.mooseTrans.animation.Stop();
				_setup.mooseTrans.animation.Play("dive");
				_setup.mooseTrans.animation.CrossFadeQueued("swim_paddle", 0.65f);
				// Retry skips the menu and starts in mooseJump, with _setup.time set 1.251 seconds
				// behind Time.time.
				_setup.time = Time.time-1.251f;
			}
			else if (buttonTrans == menu.transform) 
			{
				_setup.state = setupState.none;
				moose.mooseState = _setup.state;
				_setup.cameraParent.position = new Vector3(0, 0.15f, 4.8f);
				
				_setup.thisScript.env.animation.Play("scale_up");
				// The menu's environment scale_up clip is played with speed 0 and rewound, so it
				// holds on its first frame.
				_setup.thisScript.env.animation["scale_up"].speed = 0;
				_setup.thisScript.env.animation.Rewind("scale_up");
				
				_setup.mooseTrans.animation.Rewind("idle_sniff");
				_setup.mooseTrans.animation.Play("idle_sniff");
			}
		}
		
		else if (state == 20)
		{
			// While the scoreboards are open, scoreNew handles each tick and the hat loop stays
			// muted.
			scoreNew.update();
			playAudio.audioHATLoop.volume = 0;
		}
		else if (state == 990)
		{
			if (saveData.adsAreDisabled()) 
			{
				state = 11;
			}
			else if (ads.showInterstitial())
			{
				state = 999;
			}	
			else
			{
				state = 11;
			}
		}	
		else if (state == 999)
		{

		}
		
		
	}   
}
