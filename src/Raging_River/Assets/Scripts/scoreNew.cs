/*
 * Runs a high-score and stats screen as a per-frame state machine. update branches on state
 * (initScore, zoomToScore, loadStats, displayScore, exit); inside displayScore, the integer
 * wwwState steps through web requests, and subState steps through the hat-switch and name-entry
 * animations. setup must run first: it finds scene objects by name and clones twelve rows each for
 * the top-player board and the stat board. Each request runs as a coroutine on
 * HighScore.thisScript and fills the shared wwwdata; wwwState -1 polls it, then jumps to its
 * nextState, or to 9999 on error. interpretInput turns presses into hat changes, name change, exit
 * or refresh, and pressLock lets each press act only once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class scoreNew {
	
	
	/// <summary>
	/// Twelve rows built in setup; row i shows rank i+1 and is filled from the TopScores reply.
	/// </summary>
	public static List<scoreItem> topPlayers = new List<scoreItem>();
	/// <summary>
	/// Twelve rows matching statNames: row 0 is the player name with the name-change button
	/// attached, rows 1 to 10 come from saveData.getStatValue, and the last row shows world rank.
	/// </summary>
	public static List<scoreItem> stats = new List<scoreItem>();

	/// <summary>
	/// Top-level phase; for any value update does not handle (such as none), update only runs the
	/// name-button pulse at its end.
	/// </summary>
	public static scoreState state;
	
	public static GUIItem wwwError;
	public static GUIItem wwwWait;
	public static GUIItem wwwRefresh;
	
	public static Transform topPlayerTrans;
	public static Transform statTrans;
	public static GUIItem nameChangeButton;
	
	public static Transform hat1;
	public static Transform hat2;
	public static GUIItem left;
	public static GUIItem right;
	public static GUIItem exit;
	
	/// <summary>
	/// 0 is idle, 10 and 20 slide the hat left or right, 30 opens the name panel and 31 keeps it
	/// active; the scoreNewSubState values are set outside this class to report how name entry
	/// ended.
	/// </summary>
	public static int subState = 0;
	/// <summary>
	/// Request step: 100 validate user, 200 create user, 300 submit best score, 10 fetch top
	/// scores, 50 parse them, 400 request rank, 410 parse it, 500 rename; -1 waits on wwwdata, -100
	/// is idle and 9999 shows the error and refresh controls.
	/// </summary>
	public static int wwwState = 0;
	/// <summary>
	/// World rank from GetRank, or -1 when unknown; values 1 to 12 also highlight the matching
	/// top-player row.
	/// </summary>
	public static int myRank = -1;
	
	/// <summary>
	/// Checked on exit: the banner ad is removed when this is false or the current hat is rivergod.
	/// </summary>
	public static bool cameFromGameoverScreen = false;
	
	/// <summary>
	/// Index into both difficulty.difficultyImgs and hats.hatList; it picks the scoreboard and the
	/// stat set shown.
	/// </summary>
	public static int difficultyInx = 0;
	
	public static wwwData wwwdata;
	public static GUIItem buttonTrans;
	/// <summary>
	/// Time.timeScale saved at initScore, because the board sets it to 0 and exit must restore it.
	/// </summary>
	public static float startTimeScale;
	
	/// <summary>
	/// Labels for the twelve stat rows in display order; setup reads statNames[i] for i from 0 to
	/// 11, so the array needs at least twelve entries.
	/// </summary>
	public static string[] statNames = new string[]{
		"Name",
		"Wins",
		"Losses",
		"Best score",
		"Best distance",
		"Most kills",
		"Most combos",
		"Total kills",
		"Total misses",
		"Best Streak",
		"Time (mins)",
		"World rank"
	};
	
	[DllImport ("__Internal")]
	public static extern void makeUIPortrait();
	
	[DllImport ("__Internal")]
	public static extern void makeUILandscape();
	
	/// <summary>
	/// Set after a handled press, or any touch that hits nothing, and cleared only once the touch
	/// ends, so a held finger triggers at most one action.
	/// </summary>
	public static bool pressLock = false;
	/// <summary>
	/// Only while a touch or escape is active, rebuilds GUIItem.touchingItems from the controls
	/// usable right now (arrows and refresh only when their text is enabled) and lets
	/// GUIItem.touchingItem pick the one hit; otherwise returns null.
	/// </summary>
	public static GUIItem checkInput(){
		if( control.isTouching() || control.escaped() ){
			GUIItem.touchingItems.Clear();
			GUIItem.touchingItems.Add( exit );
			if( left.guiText.enabled ){
				GUIItem.touchingItems.Add( left );
			}
			if( right.guiText.enabled ){
				GUIItem.touchingItems.Add( right );
			}
			GUIItem.touchingItems.Add( nameChangeButton );
			if( wwwRefresh.guiText.enabled ){
				GUIItem.touchingItems.Add( wwwRefresh );
			}

			return GUIItem.touchingItem();
		}
		return null;
	}

	/// <summary>
	/// Call once before update: every Find expects that named object to be active, and a second
	/// call would append twelve more rows to each list.
	/// </summary>
	public static void setup(){
		
		wwwError = new GUIItem( GameObject.Find("_GUI_highscores_error") );
		wwwWait = new GUIItem( GameObject.Find("_GUI_highscores_wait") );
		wwwRefresh = new GUIItem( GameObject.Find("_GUI_highscores_refresh") );
		
		GameObject scoreTemp = GameObject.Find("_GUI_highscores_scoreline");
		GameObject statTemp = GameObject.Find("_GUI_highscores_statline");
		GameObject scaler = GameObject.Find("_GUI_scoreboard_scaler");
		
		topPlayerTrans = GameObject.Find("_GUI_highscores_scoreboard").transform;
		statTrans = GameObject.Find("_GUI_highscores_statboard").transform;
		
		nameChangeButton = new GUIItem( GameObject.Find("_GUI_highscores_changeButton") );
		
		hat1 = GameObject.Find("_GUI_highscores_hat1").transform;
		hat2 = GameObject.Find("_GUI_highscores_hat2").transform;
		// hat2 is the incoming hat during a slide and stays hidden until an arrow is pressed.
		hat2.guiTexture.enabled = false;
		
		left = new GUIItem( GameObject.Find("_GUI_highscores_left") );
		left.set( true );
		
		right = new GUIItem( GameObject.Find("_GUI_highscores_right") );
		right.set( true );
		
		exit = new GUIItem( GameObject.Find("_GUI_highscores_exit") );
		exit.set( true );

		
		// Rows stack downward from the template's position; with a scaler y of 1 each row sits
		// 0.0515 lower, so the fourth row (i = 3) gets posY -0.1545.
		float posY = 0;
		for( int i = 0; i < 12; i++ ){
			scoreItem newItem = new scoreItem();
			topPlayers.Add(newItem);
			newItem.root = ((GameObject)GameObject.Instantiate(scoreTemp)).transform;
			newItem.root.parent = scoreTemp.transform.parent;
			newItem.root.localScale = Vector3.one;
			newItem.setup( scoreTemp.transform.position, posY );
			posY -= 0.0515f*scaler.transform.localScale.y;
			
			newItem.number.guiText.text = (i+1).ToString();
			
			// Only the last row hides its divider line.
			if( (i+1) == 12 ){
				newItem.line.go.SetActive(false);
			}
		}

		posY = 0;
		for( int i = 0; i < 12; i++ ){
			scoreItem newItem = new scoreItem();
			stats.Add(newItem);
			newItem.root = ((GameObject)GameObject.Instantiate(statTemp)).transform;
			newItem.root.parent = statTemp.transform.parent;
			newItem.root.localScale = Vector3.one;
			newItem.setup( statTemp.transform.position, posY );
			
			newItem.name.guiText.text = statNames[i];
			
			posY -= 0.0515f*scaler.transform.localScale.y;

			if( (i+1) == 12 ){
				newItem.line.go.SetActive(false);
			}
		}
		
		// stats[0].button is a second GUIItem on the nameChangeButton object. The row's name label
		// is moved under the button and the button under the row root, so the label scales with
		// the button; origScale is read again because local scale is now relative to the new
		// parent.
		stats[0].button = new GUIItem( nameChangeButton.transform.gameObject );
		stats[0].name.transform.parent = nameChangeButton.transform;
		stats[0].name.origScale = stats[0].name.transform.localScale;
		stats[0].button.set( true );
		stats[0].name.set( true );
		nameChangeButton.transform.parent = stats[0].root;
		
		Vector3 namePos = stats[0].name.transform.localPosition;
		// For these GUI elements the z position sets draw order among them.
		namePos.z = 90;
		stats[0].name.transform.localPosition = namePos;
		
		// Templates are turned off after cloning so only the clones show; the whole board stays
		// hidden until initScore.
		scoreTemp.SetActive(false);
		statTemp.SetActive(false);
		
		score.highscore_root.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Returns true when a press was handled; the callers then stop every HighScore coroutine so
	/// requests begun for the previous view end.
	/// </summary>
	public static bool interpretInput(){
	
		if( pressLock ){
			if( !control.isTouching() ){
				pressLock = false;
			}
			return false;
		}
		
		buttonTrans = checkInput();
		
		if( buttonTrans == left){
			// Stays in range only because of setArrows: left is hit-testable only when
			// difficultyInx > 0, and right only below the last hat.
			difficultyInx--;
			
			hat2.guiTexture.texture = difficulty.difficultyImgs[difficultyInx].guiTexture.texture;
			hat2.guiTexture.enabled = true;
			
			// The incoming hat starts at half size, offset to the side and dimmed; subState 10
			// then slides it to the centre while hat1 moves out the other way.
			hat2.localScale = new Vector3(0.65f,1.5f,1)*0.5f;
			hat2.localPosition = new Vector3( -0.325f, 0, 0 );
			hat2.guiTexture.color = Color.white*0.25f;
			
			// Hidden by zero scale; displayScore's left.scaleUp grows it back.
			left.transform.localScale = Vector3.zero;
		
			subState = 10;
			
			setArrows();
			
			pressLock = true;
			wwwError.set(false);

			
			playAudio.playGUI( playAudio.thisScript.menu_whoosh_01 );
			
			return true;
		}
		
		if( buttonTrans == right){
			difficultyInx++;
			
			hat2.guiTexture.texture = difficulty.difficultyImgs[difficultyInx].guiTexture.texture;
			hat2.guiTexture.enabled = true;
			
			hat2.localScale = new Vector3(0.65f,1.5f,1)*0.5f;
			hat2.localPosition = new Vector3( 0.325f, 0, 0 );
			hat2.guiTexture.color = Color.white*0.25f;
			
			right.transform.localScale = Vector3.zero;
		
			subState = 20;
			
			setArrows();
			wwwError.set(false);
			
			pressLock = true;

			playAudio.playGUI( playAudio.thisScript.menu_whoosh_01 );
			
			return true;
		}
		
		if( buttonTrans == nameChangeButton){
			// Collapses the button and opens the name panel from zero scale; subState 30 grows it.
			nameChangeButton.transform.localScale = Vector3.zero;
			
			score.highscore_enterName.gameObject.SetActive(true);
			score.highscore_enterName.localScale = Vector3.zero;
			
			subState = 30;
			
			pressLock = true;

			playAudio.playGUI( playAudio.thisScript.menu_open );
			
			return true;
		}
		
		if( buttonTrans == GUIItem.escape || buttonTrans == exit){
			state = scoreState.exit;
			// A low camSpeed makes the exit lerp start slowly; the exit state then raises it
			// toward 6.5.
			score.camSpeed = 0.075f;
			
			_setup.youreDeadText.transform.localPosition = new Vector3( _setup.youreDeadText.transform.localPosition.x, -2.5f, 0 );
			_setup.youMadeItText.transform.localPosition = new Vector3( _setup.youMadeItText.transform.localPosition.x, -2.5f, 0 );
			
			pressLock = true;
			
			playAudio.playGUI( playAudio.thisScript.menu_close );
			playAudio.playGUI( playAudio.thisScript.slide_down_big, 0.5f );
			
			return true;
		}
		
		// Restarts the request chain from user validation.
		if( buttonTrans == wwwRefresh ){
			state = scoreState.displayScore;
			wwwState = 100;
			wwwRefresh.set(false);
			
			return true;
		}
		
		// A touch that hits nothing still locks, so sliding that finger onto a button later does
		// not trigger it.
		if( control.isTouching() ){
			pressLock = true;
		}
		return false;
	}
	
	/// <summary>
	/// Sets the index and hat1's image at once, with no slide animation.
	/// </summary>
	public static void setHat( int _difficultyInx ){
		difficultyInx = _difficultyInx;
		hat1.guiTexture.texture = difficulty.difficultyImgs[difficultyInx].guiTexture.texture;
	}
	
	/// <summary>
	/// Shows an arrow only where a neighbouring hat exists; with four hats and difficultyInx 3,
	/// only left is shown.
	/// </summary>
	public static void setArrows(){
		
		left.guiText.enabled = false;
		right.guiText.enabled = false;
		
		
		if( difficultyInx > 0 ){
			left.guiText.enabled = true;
		}
		
		if( difficultyInx < (hats.hatList.Count-1) ){
			right.guiText.enabled = true;
		}
	}
	
	/// <summary>
	/// Writes into the last stats row; a rank below 1 shows dots instead of a number.
	/// </summary>
	public static void setRank( int rank, Color col ){
		if( rank >= 1 ){
			stats[ stats.Count-1 ].value1.guiText.text = rank.ToString();
			stats[ stats.Count-1 ].value1.guiText.color = col;
			
			stats[ stats.Count-1 ].name.guiText.color = colors.lightGreen;
		}
		else{
			stats[ stats.Count-1 ].value1.guiText.text = ". . .";
			stats[ stats.Count-1 ].value1.guiText.color = colors.dullBlue;
			
			stats[ stats.Count-1 ].name.guiText.color = colors.dullBlue;
		}
	}
	
	/// <summary>
	/// Clears the rank and undoes the highlight displayScore puts on the player's top-player row:
	/// colours, line position and line scale.
	/// </summary>
	public static void resetRank(){
		myRank = -1;
		
		stats[ stats.Count-1 ].value1.guiText.text = ". . .";
		stats[ stats.Count-1 ].value1.guiText.color = colors.blue;
		
		stats[ stats.Count-1 ].name.guiText.color = new Color( 127f/255f, 170f/255f, 170f/255f, 1 );
		
		for( int i =0; i < topPlayers.Count; i++ ){
			topPlayers[i].number.resetColor();
			topPlayers[i].name.resetColor();
			topPlayers[i].line.resetPosition();
			topPlayers[i].line.resetScale();
		}		
	}
	
	/// <summary>
	/// Called every frame while the board is active; swiping stays off for as long as it runs.
	/// </summary>
	public static void update(){
		control.canSwipe = false;
		
		if( state == scoreState.initScore ){
			saveData.save();
			wwwError.set(false);
			score.camSpeed = 0.075f;
			score.highscore_root.position = new Vector3( score.highscore_root.position.x, 1.5f, 0 );
			
			score.highscore_root.gameObject.SetActive(true);
			
			for( int i = 0; i < topPlayers.Count; i++ ){
				topPlayers[i].setScaleZero();
			}
			
			for( int i = 0; i < stats.Count; i++ ){
				stats[i].setScaleZero();
			}
			// Time is frozen here, so the animations in this class step with score.deltaTime and
			// Time.realtimeSinceStartup, not Time.deltaTime.
			startTimeScale = Time.timeScale;
			Time.timeScale = 0;
			
			state = scoreState.zoomToScore;
			
			
			setHat( difficulty.getDifficultyInx() );
			Color col;
			// hatsUnlocked is a bit mask tested against the hat type; a locked hat is tinted dark
			// red at alpha 0.45.
			if( (saveData.data.hatsUnlocked & hats.hatList[difficultyInx].type) > 0 ){
				col = Color.white/2f;
			}
			else{
				col = new Color( 100f/255f, 25f/255f, 25f/255f, 0.5f*0.9f );
			}
			hat1.guiTexture.color = col;
			hat2.guiTexture.enabled = false;
		}
		else if( state == scoreState.zoomToScore ){
			
			Vector3 startPos = new Vector3( _setup.cameraParent.position.x, 9f, 0 );
			// Each frame moves a fraction of the remaining distance, and camSpeed itself rises
			// toward 6.5, so the zoom starts slowly and then speeds up.
			_setup.cameraParent.position = Vector3.Lerp( _setup.cameraParent.position, startPos, score.deltaTime*score.camSpeed );
			
			Vector3 GUIpos = new Vector3( score._GUI.position.x, -7.5f, 0 );
			score._GUI.position = Vector3.Lerp( score._GUI.position, GUIpos, score.deltaTime*score.camSpeed );
			
			GUIpos = new Vector3( _setup.youreDeadText.transform.position.x, -2.5f, 0 );
			_setup.youreDeadText.transform.position = Vector3.Lerp( _setup.youreDeadText.transform.position, GUIpos, score.deltaTime*score.camSpeed );
			
			GUIpos = new Vector3( _setup.youMadeItText.transform.position.x, -2.5f, 0 );
			_setup.youMadeItText.transform.position = Vector3.Lerp( _setup.youMadeItText.transform.position, GUIpos, score.deltaTime*score.camSpeed );
			
			score.highscore_root.position = Vector3.Lerp( score.highscore_root.position, new Vector3( score.highscore_root.position.x, 0, 0 ), score.deltaTime*score.camSpeed*1.25f );
		
			score.camSpeed = Mathf.Lerp( score.camSpeed, 6.5f, score.deltaTime*2f );

			setArrows();
			
			// Within 0.1 of the target the board moves to loadStats; the default name also
			// triggers the change-name achievement popup.
			if( Vector3.Distance( startPos, _setup.cameraParent.position ) < 0.1f ){
				
				state = scoreState.loadStats;
				
				if( saveData.data.saveName == "Anonymoose" ){
					achievements.achievementPopup( achievementType2.change_name );
				}
			}
		}
		else if( state == scoreState.exit ){ // EXIT SCORE BOARD
			
			// Drops queued change-name popups: the one at index 0 is kept but given timeElapsed
			// 10000, and later ones are removed; i advances only when nothing was removed, because
			// RemoveAt shifts the next item into slot i.
			for( int i = 0; i < achievements.achievementPopups.Count; ){
				if( achievements.achievementPopups[i].ach.type2 == achievementType2.change_name ){
					if( i == 0 ){
						achievements.achievementPopups[i].ach.timeElapsed = 1000*10;
						i++;
					}
					else{
						achievements.achievementPopups.RemoveAt(i);
					}
				}
				else{
					i++;
				}
			}
			
			if( !cameFromGameoverScreen || moose.currentHat.type == hatType.rivergod ){
				ads.removeBanner();
			}
			
			_setup.cameraParent.position = Vector3.Lerp( _setup.cameraParent.position, score.origCameraPos, score.deltaTime*score.camSpeed );
			
			// Restored on every exit frame, not just once.
			Time.timeScale = startTimeScale;
			
			// Once the camera is within 0.0015 of its original spot it snaps there and the fader
			// fades; below alpha 0.1 the game saves, the board ends, and a _setup.subState of 999
			// is advanced to 1000.
			if( Vector3.Distance( score.origCameraPos, _setup.cameraParent.position ) < 0.0015f ){
				_setup.cameraParent.position = score.origCameraPos;
				
				_setup.GUIFader.color = Color.Lerp( _setup.GUIFader.color, new Color( 0,0,0,0 ), score.deltaTime*5 );
				
				if( _setup.GUIFader.color.a < 0.1f ){
					saveData.save();
					_setup.GUIFader.enabled = false;
					state = scoreState.none;
					score.state = 0;
					
					if( _setup.subState == 999 ){
						_setup.subState = 1000;
					}
				}
			}
			
			score._GUI.position = Vector3.Lerp( score._GUI.position, new Vector3( score._GUI.position.x, 0f, 0 ), score.deltaTime*score.camSpeed );
			
			_setup.youreDeadText.transform.localPosition = Vector3.Lerp( _setup.youreDeadText.transform.localPosition, score.origYoureDeadPos, score.deltaTime*score.camSpeed );
			_setup.youMadeItText.transform.localPosition = Vector3.Lerp( _setup.youMadeItText.transform.localPosition, score.origYouMadeItPos, score.deltaTime*score.camSpeed );
			
			score.highscore_root.position = Vector3.Lerp( score.highscore_root.position, new Vector3( score.highscore_root.position.x, 3f, 0 ), score.deltaTime*score.camSpeed );
			
			
			score.camSpeed = Mathf.Lerp( score.camSpeed, 6.5f, score.deltaTime*3.5f );
		}
		else if( state == scoreState.loadStats ){ // RESET GUI STUFF AND EDIT VALUES
			
			ads.updateBanner();
			
			// Runs once per entry to the board and once after each hat change.
			scoreCounter.setBestScoreStats();
			
			for( int i = 0; i < topPlayers.Count; i++ ){
				topPlayers[i].setScaleZero();
				topPlayers[i].name.guiText.text = string.Empty;
				topPlayers[i].value1.guiText.text = string.Empty;
				topPlayers[i].value2.guiText.text = string.Empty;
			}
			
			// Row 0 is skipped so the name and its button stay visible.
			for( int i = 1; i < stats.Count; i++ ){
				stats[i].setScaleZero();
			}
			
			stats[0].value1.guiText.text = saveData.data.saveName;
			
			// Rows 1 to 10 take the ten stored stats for the current difficulty; the final row is
			// reserved for rank.
			for( int i = 0; i < 10; i++ ){
				stats[i+1].value1.guiText.text = saveData.getStatValue( difficultyInx, i );
			}
			
			resetRank();
			
			state = scoreState.displayScore;
			
			subState = 0;
			
			wwwState = 100;
		}
		else if( state == scoreState.displayScore ){
			
			ads.updateBanner();
			
			for( int i = 0; i < stats.Count; i++ ){
				// Rows grow in one after another: the loop breaks as soon as a row's scaleUp
				// result is below 0.5, so later rows wait until it passes 0.5.
				float v = stats[i].scaleUp();
				
				//	Make "name" stats fit on screen
				if( i == 0 ){
					// Measures the name at its full original scale by restoring origScale just
					// long enough to read the screen rect, then putting back the current scale.
					Vector3 origScale = stats[i].value1.transform.localScale;
					stats[i].value1.transform.localScale = stats[i].value1.origScale;
					Rect r = stats[i].value1.guiText.GetScreenRect();
					stats[i].value1.transform.localScale = origScale;
					
					float desiredWidth = r.width;
					// The limit is 175 pixels on a 960-wide screen, scaled to width: at 1920 it is
					// 350, and a 525-pixel name gives sizeDiff 1.5 and scale origScale/1.5,
					// applied only once the grow-in passes it.
					float maxWidth = 175*(Screen.width/960f);
					
					if( desiredWidth > maxWidth ){
						float sizeDiff = desiredWidth/maxWidth;
						
						Vector3 shrinkValue = stats[i].value1.origScale/sizeDiff;
						
						if( origScale.x > shrinkValue.x ){
							stats[i].value1.transform.localScale = shrinkValue;
						}
					}
				}
				
				if( v < 0.5f ){
					break;
				}
			}
			
			for( int i = 0; i < topPlayers.Count; i++ ){
				float v = topPlayers[i].scaleUp();

				if( v < 0.5f ){
					break;
				}
			}
						
			// A rank of 1 to 12 highlights that row with a yellow number, a name pulsing between 1
			// and 1.05 scale, and a thicker line; a rank beyond the board shows red, an unknown
			// rank dull blue.
			if( myRank >= 1 && myRank <= topPlayers.Count ){
				topPlayers[myRank-1].number.guiText.color = colors.yellow;
				
				Vector3 origScale = topPlayers[myRank-1].name.origScale;
				topPlayers[myRank-1].name.transform.localScale = Vector3.Lerp( origScale, origScale*1.05f, (Mathf.Sin( Time.realtimeSinceStartup*7.5f )+1f)/2f );
				topPlayers[myRank-1].line.transform.localScale = new Vector3( topPlayers[myRank-1].line.origScale.x, 0.07f, topPlayers[myRank-1].line.origScale.z );
				topPlayers[myRank-1].line.transform.localPosition = new Vector3( 0, -0.0025f, 290 );
				setRank(  myRank, colors.yellow );
			}
			else{
				if( myRank >= 1 )
					setRank(  myRank, colors.red );
				else
					setRank(  myRank, colors.dullBlue );
			}
			
			
			left.scaleUp();
			right.scaleUp();
			nameChangeButton.scaleUp();
			
			if( wwwState == -100 ){
			}
			else if( wwwState == -1 ){
				wwwRefresh.set(false);
				
				// The spinner frame follows _setup.spinningWheelInx.
				wwwWait.guiTexture.texture = _setup.thisScript.spinningWheel[ (int)_setup.spinningWheelInx ];
				wwwWait.set( true );
				
				// A finished request with an error goes to 9999; otherwise the chain continues at
				// the step stored in nextState.
				if( wwwdata.done ){
					if( wwwdata.error ){
						wwwWait.set( false );
						wwwState = 9999;
					}
					else{
						wwwWait.set( false );
						wwwState = wwwdata.nextState;
					}
				}
			}
			else if( wwwState == 10 ){
				wwwWait.set( true );
				
				wwwdata = new wwwData();
				wwwdata.nextState = 50;
				// The board name comes from the current hat's type.
				HighScore.thisScript.StartCoroutine( HighScore.www_worker( "TopScores.php?type=" + saveData.scoreboard( hats.hatList[difficultyInx].type ), wwwdata ) );
				wwwState = -1;
			}
			else if( wwwState == 50 ){
				resetRank();
				
				for( int i =0; i < topPlayers.Count; i++ ){
					topPlayers[i].setScaleZero();
					topPlayers[i].name.guiText.text = " -   -   -   -   - ";
					topPlayers[i].value1.guiText.text = string.Empty;
					topPlayers[i].value2.guiText.text = string.Empty;
				}

				
				if( wwwdata.text != "Error" && wwwdata.text.Length > 0 ){
					// The reply holds backtick-separated fields, three per player: name, score in
					// value2, and distance shown as "(d m)"; the bound Length-1 skips a trailing
					// empty field, so "A`100`12.5`" splits into four parts and fills one row.
					string[] split = wwwdata.text.Split("`"[0]);
					
					int index = 0;
					
					for( int i = 0; i < split.Length-1; ){
						topPlayers[index].name.guiText.text = split[i++];
						topPlayers[index].value2.guiText.text = split[i++];
						topPlayers[index].value1.guiText.text = "(" + split[i++] + " m)";
						index++;
					}
				}
				
				wwwState = 400;
			}
			else if( wwwState == 100 ){
				wwwError.set(false);
				
				wwwdata = new wwwData();
				wwwdata.nextState = 110;
				// Sends an MD5 of userID plus userHash instead of the stored hash itself.
				string hash = HighScore.Md5Sum( saveData.data.userID + saveData.data.userHash );
				HighScore.thisScript.StartCoroutine( HighScore.www_worker( "ValidUser.php?id=" + saveData.data.userID + "&hash=" + hash, wwwdata ) );
				wwwState = -1;
			}
			else if( wwwState == 110 ){
				// Only the exact reply "TRUE" skips to score submission; any other reply leads to
				// creating a new user.
				if( wwwdata.text == "TRUE" ){
					wwwState = 300;
				}
				else{
					wwwState = 200;
				}
			}
			else if( wwwState == 200 ){
				wwwdata = new wwwData();
				wwwdata.nextState = 210;
				HighScore.thisScript.StartCoroutine( HighScore.www_worker( "NewUser.php?name=" + WWW.EscapeURL( saveData.data.saveName ), wwwdata ) );
				wwwState = -1;
			}
			else if( wwwState == 210 ){
				if( wwwdata.text == "Error" ){
					wwwState = 10;
				}
				else{
					// A reply other than "Error" is read as id`hash, then stored and saved at
					// once.
					string[] split = wwwdata.text.Split("`"[0]);
					saveData.data.userID 	= split[0];
					saveData.data.userHash 	= split[1];

					saveData.save();
					
					wwwState = 300;
				}
			}
			else if( wwwState == 300 ){
				int scoreInt = saveData.getBestScoreValue( difficultyInx );
				float distance = saveData.getBestDistanceValue( difficultyInx );
				
				// Only a positive best score is sent; the N2 distance string is built once so the
				// hash and the query carry the same text.
				if( scoreInt > 0 ){
					string distanceString = distance.ToString("N2");
					
					wwwdata = new wwwData();
					wwwdata.nextState = 310;
					string hash = HighScore.Md5Sum( saveData.data.userID + scoreInt.ToString() + distanceString + saveData.data.userHash );
					HighScore.thisScript.StartCoroutine( HighScore.www_worker( "AddScore.php?type=" + saveData.scoreboard( hats.hatList[difficultyInx].type ) + "&id=" + saveData.data.userID + "&score=" + scoreInt.ToString() + "&distance=" + distanceString + "&hash=" + hash, wwwdata ) );
					wwwState = -1;
				}
				else{
					wwwState = 10;				
				}
			}
			else if( wwwState == 310 ){
				// After a submit, the top scores are fetched whatever the reply was.
				wwwState = 10;
			}
			else if( wwwState == 400 ){
				wwwdata = new wwwData();
				wwwdata.nextState = 410;
				HighScore.thisScript.StartCoroutine( HighScore.www_worker( "GetRank.php?type=" + saveData.scoreboard( hats.hatList[difficultyInx].type ) + "&id=" + saveData.data.userID, wwwdata ) );
				wwwState = -1;
			}
			else if( wwwState == 410 ){
				if( wwwdata.text == "FALSE" ){
					resetRank();
				}
				else{
					// TryParse leaves myRank at 0 when the reply is not a number, which then
					// displays as unknown.
					int.TryParse( wwwdata.text, out myRank);
					if( myRank >= 1 ){
						setRank(  myRank, colors.dullBlue );
					}
				}
				// Zeroing the rank row makes it grow in again with the new value.
				stats[ stats.Count-1 ].setScaleZero();
				
				wwwState = -100;
			}
			else if( wwwState == 500 ){
				wwwError.set(false);
				wwwdata = new wwwData();
				wwwdata.nextState = 100;
				// The hash covers the name, id and userHash; nextState 100 re-runs validation and
				// the whole refresh after the rename.
				string hash = HighScore.Md5Sum( saveData.data.saveName + saveData.data.userID + saveData.data.userHash );
				HighScore.thisScript.StartCoroutine( HighScore.www_worker( "ChangeUser.php?name=" + WWW.EscapeURL( saveData.data.saveName ) + "&id=" + saveData.data.userID + "&hash=" + hash, wwwdata ) );
				wwwState = -1;
			}
			else if( wwwState == 9999 ){
				// Stays in this state until refresh is pressed or stats load again.
				wwwError.set(true);
				wwwRefresh.set(true);
			}
			
			
///////////////////////////
/// SUB
////////////////////////
			
			
			if( subState == 0 ){ // RESTING SCOREBOARD/STATS
				if( interpretInput() ){
					HighScore.thisScript.StopAllCoroutines();
				}
			}
			else if( subState == 10 ){ // CHANGING HAT LEFT
				
				if( interpretInput() ){
					HighScore.thisScript.StopAllCoroutines();
				}
				
				// The left slide uses speed 15 and finishes within 0.025; the right slide uses 10
				// and 0.05.
				float ChangeSpeed = 15;
				
				
				hat2.localScale = Vector3.Lerp( hat2.localScale, new Vector3(0.65f,1.5f,1), score.deltaTime*ChangeSpeed );
				hat1.localScale = Vector3.Lerp( hat1.localScale, new Vector3(0.65f,1.5f,1)*0.5f, score.deltaTime*ChangeSpeed );
				
				hat2.localPosition = Vector3.Lerp( hat2.localPosition, Vector3.zero, score.deltaTime*ChangeSpeed );
				hat1.localPosition = Vector3.Lerp( hat1.localPosition, new Vector3( 0.325f, 0, 0 ), score.deltaTime*ChangeSpeed );
				
				Color col;
				if( (saveData.data.hatsUnlocked & hats.hatList[difficultyInx].type) > 0 ){
					col = Color.white/2f;
				}
				else{
					col = new Color( 100f/255f, 25f/255f, 25f/255f, 0.5f*0.9f );
				}
				
				hat2.guiTexture.color = Color.Lerp( hat2.guiTexture.color, col, score.deltaTime*ChangeSpeed );
				hat1.guiTexture.color = Color.Lerp( hat1.guiTexture.color, Color.white*0.25f, score.deltaTime*ChangeSpeed );
				
				// When hat2 is nearly centred, hat1 takes its image at full size in the centre,
				// and loadStats reloads for the new difficulty and sets subState back to 0.
				if( Mathf.Abs( hat2.localPosition.x ) <= 0.025f ){
					hat2.guiTexture.enabled = false;
					hat1.guiTexture.texture = hat2.guiTexture.texture;
					hat1.localPosition = Vector3.zero;
					hat1.localScale = new Vector3(0.65f,1.5f,1);
					hat1.guiTexture.color = col;
					
					state = scoreState.loadStats;
					
					setArrows();
				}
			}
			else if( subState == 20 ){ // CHANGING HAT RIGHT
				if( interpretInput() ){
					HighScore.thisScript.StopAllCoroutines();
				}
				
				float ChangeSpeed = 10;
				
				hat2.localScale = Vector3.Lerp( hat2.localScale, new Vector3(0.65f,1.5f,1), score.deltaTime*ChangeSpeed );
				hat1.localScale = Vector3.Lerp( hat1.localScale, new Vector3(0.65f,1.5f,1)*0.5f, score.deltaTime*ChangeSpeed );
				
				hat2.localPosition = Vector3.Lerp( hat2.localPosition, Vector3.zero, score.deltaTime*ChangeSpeed );
				hat1.localPosition = Vector3.Lerp( hat1.localPosition, new Vector3( -0.325f, 0, 0 ), score.deltaTime*ChangeSpeed );
				
				Color col;
				if( (saveData.data.hatsUnlocked & hats.hatList[difficultyInx].type) > 0 ){
					col = Color.white/2f;
				}
				else{
					col = new Color( 100f/255f, 25f/255f, 25f/255f, 0.5f*0.9f );
				}
				
				hat2.guiTexture.color = Color.Lerp( hat2.guiTexture.color, col, score.deltaTime*ChangeSpeed );
				hat1.guiTexture.color = Color.Lerp( hat1.guiTexture.color, Color.white*0.25f, score.deltaTime*ChangeSpeed );
				
				if( Mathf.Abs( hat2.localPosition.x ) <= 0.05f ){
					hat2.guiTexture.enabled = false;
					hat1.guiTexture.texture = hat2.guiTexture.texture;
					hat1.localPosition = Vector3.zero;
					hat1.localScale = new Vector3(0.65f,1.5f,1);
					hat1.guiTexture.color = col;
					
					state = scoreState.loadStats;
					
					setArrows();
				}
			}
			else if( subState == 30 ){ // ENTERING NAME
				nameField.move();
				
				score.highscore_enterName.localScale = Vector3.Lerp( score.highscore_enterName.localScale, score.origEnterNameScale, score.deltaTime*15 );
				
				// Once the panel reaches 95% of its size, requests stop, wwwState idles, and the
				// field starts with the current name.
				if( score.highscore_enterName.localScale.x >= score.origEnterNameScale.x*0.95f ){
					nameField.mouseUp = false;
					nameField.tempName = saveData.data.saveName;
					
					subState = 31;
					
					HighScore.thisScript.StopAllCoroutines();
					wwwState = -100;
					
					nameField.init();
					
					score.highscore_nameField.gameObject.SetActive(true);
				}
			}
			else if( subState == 31 ){ // DONE
				nameField.move();
			}
			else if( subState == scoreNewSubState.animUpward ){ // ENTERED NAME!!!
				
				// Shows the accepted name at zero scale so it grows in again, then runs the rename
				// request.
				stats[0].value1.transform.localScale = Vector3.zero;
				stats[0].value1.guiText.text = saveData.data.saveName;
				
				HighScore.thisScript.StopAllCoroutines();
				wwwState = 500;
				
				subState = 0;
				
				JManalytics.nameChange();
			}
			else if( subState == scoreNewSubState.animLeft ){ // BACK BUTTON
				subState = 0;
				wwwState = -100;
			}
		}
		
		// While the default name is in use, the button pulses up to 15% larger.
		if( saveData.data.saveName == "Anonymoose" ){
			nameChangeButton.transform.localScale = nameChangeButton.origScale*(1+ Mathf.Abs( Mathf.Sin( Time.realtimeSinceStartup*5 ) )*0.15f);
		}
	}
}
