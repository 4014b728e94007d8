/*
 * Collects the player's name for a new high score. init opens the on-screen keyboard on
 * non-desktop devices. Each frame, OnGUI draws an editable text field on desktop, or elsewhere a
 * label mirroring the keyboard text, and decides whether entry has ended. close runs once per
 * init: it cleans the name, saves it if it changed, picks the score screen's next sub-state and
 * hides the prompt. move places the prompt above the on-screen keyboard.
 */
using UnityEngine;
using System.Text;

public class nameField :MonoBehaviour {
	
	public Font guifont;
	
	public static int MAXCHARACTERS = 18;
	public static string tempName = "Anonymoose";
	public static bool mouseUp = false;
	public static char[] charsToTrim = { ' ' };
	public static TouchScreenKeyboard keyboard;
	public static bool shouldBeClosed = false;
	public static StringBuilder sb = new StringBuilder();
	
	/// <summary>
	/// Keeps only printable ASCII from 0x20 to 0x7e, excluding backtick, and stops after
	/// MAXCHARACTERS kept characters. It then trims spaces at both ends, so " ab\tc " becomes "abc"
	/// and the result can end up shorter than the limit. It reuses the shared sb buffer.
	/// </summary>
	public static string cleanString( string str ) {
		sb.Length = 0;
		for ( int i = 0; i < str.Length; ++i ) {
			char c = str[i];
			if ( c < 0x20 || c > 0x7e || c == '`' )
				continue; // skip this character
			
			sb.Append( c );
			if ( sb.Length >= MAXCHARACTERS )
				break;
		}
		
		return sb.ToString().Trim( charsToTrim );
	}
	
	public static void close() {
		// OnGUI can request a close on several frames; shouldBeClosed turns every call after the
		// first into a no-op until init resets it.
		if ( shouldBeClosed )
			return;
		shouldBeClosed = true;
		
		if (_setup.device != deviceType.desktop)
			keyboard.active = false;

		tempName = cleanString( tempName );
		if ( tempName != saveData.data.saveName ) {
			// A name that is empty after cleaning falls back to the default before it is stored.
			if ( tempName == string.Empty )
				tempName = "Anonymoose";

			saveData.data.saveName = tempName;
			saveData.save();
			scoreNew.subState = scoreNewSubState.animUpward;
		} else {
			scoreNew.subState = scoreNewSubState.animLeft;
		}
		
		score.highscore_nameField.gameObject.SetActive(false);
		score.highscore_enterName.gameObject.SetActive(false);
	}
	
	public static void move() {
		score.highscore_enterName.transform.localPosition = new Vector3( 0f, 0f, 1000f );
		if (_setup.device != deviceType.desktop) {
			// Fraction of the screen left above the keyboard. For example, height 640 with a
			// 240-high keyboard gives 0.625, so y = 1 - 0.3125 - 0.5 = 0.1875.
			float height = (Screen.height - TouchScreenKeyboard.area.height) / Screen.height;
			score.highscore_enterName.transform.localPosition = new Vector3( 0f, 1f - height / 2f - 0.5f, 1000f );
		}
	}
	
	public static void init() {
		shouldBeClosed = false;
		
		if (_setup.device != deviceType.desktop)
			keyboard = TouchScreenKeyboard.Open(nameField.tempName, TouchScreenKeyboardType.Default, false, false);
	}
	
	void OnGUI() {
		// Scales against a 960x640 reference. The font size is 12.5 times the mean of the two axis
		// factors.
		Vector2 screenScale = new Vector2(Screen.width / 960f, Screen.height / 640f);
		float fScale = (screenScale.x + screenScale.y) / 2f;
		Color labelColor = new Color(255f/255f, 210f/255f, 40f/255f, 1f);
		
		GUI.skin.font = guifont;
		GUI.skin.settings.cursorColor = Color.white;
		GUI.skin.settings.selectionColor = labelColor * 0.5f;
		
		GUIStyle tile = new GUIStyle();
		tile.fontSize = (int) (12.5 * fScale);
		tile.font = GUI.skin.font;
		tile.alignment = TextAnchor.MiddleCenter;
		tile.normal.textColor = labelColor;
		
		// Blanks disallowed characters in the event before the text field sees them, using the
		// same filter as cleanString.
		char c = Event.current.character;
		if ( c < 0x20 || c > 0x7e || c == '`' )
			Event.current.character = (char) 0; // skip this character
		
		Rect r1 = score.highscore_nameBox.guiTexture.GetScreenRect();
		
		GUI.SetNextControlName("entername");
		// GUI rects use a top-left origin while GetScreenRect uses a bottom-left one, hence
		// Screen.height - yMax. The field spans the full width at the name box's height.
		Rect r2 = new Rect( 0, Screen.height - r1.yMax, Screen.width, r1.height );
		if (_setup.device==deviceType.desktop) {
			tempName = GUI.TextField( r2, tempName, MAXCHARACTERS, tile );
		} else {
			tempName = cleanString( keyboard.text );
			GUI.Label( r2, tempName, tile );
		}
		
		GUI.FocusControl( "entername" );
		
		bool touched = false;
		// mouseUp makes touches edge-triggered, so only the first frame of a new touch is tested.
		// A new touch outside the backdrop ends entry.
		if ( !control.isTouching() ) 
			mouseUp = true;
		else if ( mouseUp ) {
			mouseUp = false;
			
			Rect r0 = score.highscore_enterNameBackdrop.guiTexture.GetScreenRect();
			if ( !r0.Contains( new Vector2( control.touchPosition().x, control.touchPosition().y ) ) )
				touched = true;
		}
		
		GUIItem.touchingItems.Clear();
		GUIItem current = GUIItem.touchingItem();
		// The escape item and the Return key also end entry; on touch devices, a closed or
		// cancelled keyboard does too.
		if ( current == GUIItem.escape || (Event.current.isKey && Event.current.keyCode == KeyCode.Return) )
					touched = true;
		if (_setup.device != deviceType.desktop) {
			if ( !keyboard.active || keyboard.wasCanceled )
				touched = true;
		}
		if ( touched )
			close();
	}
}
