/*
 * Shows a modal message popup over a darkening fader. init sets the text and colour, resets the
 * scale to zero and shows or hides a spinner. The owner calls update every frame. update grows the
 * popup and animates the spinner, then waits 0.5 s and for release before it accepts a touch. It
 * then shrinks the popup and returns true on the frame it is hidden. While waitForUpdate is set,
 * touches cannot dismiss the popup; waitForUpdate is a public flag.
 */
using UnityEngine;

public class popups {
	
	public static Vector3 upScale = Vector3.one;	
	public static bool waitForUpdate = false;	
	public static GUIItem message;
	public static GUIItem messageFader;	
	public static msgState state = msgState.inactive;
	public static float initTime = 0f;
	
	public static void setup() {
		message = new GUIItem( GameObject.Find("_GUI_message") );
		
		messageFader = new GUIItem( GameObject.Find("GUI_messageFader") );
	}
	
	public static void init( string msg, Color col ) {
		popups.init( msg, col, false );
	}

	/// <summary>
	/// The text and spinner live under children[0] and are enabled before the text is written.
	/// showSpinner also sets waitForUpdate, which blocks dismissal by touch.
	/// </summary>
	public static void init( string msg, Color col, bool showSpinner ) {
		waitForUpdate = showSpinner;
		
		message.go.SetActive( true );
		message.set( true );
		message.children[0].set( true );
		message.children[0].getChild( "_GUI_message_text" ).set( true );
		
		message.children[0].getChild( "_GUI_message_text" ).guiText.text = msg;
		message.children[0].getChild( "_GUI_message_text" ).guiText.color = col;
		
		message.transform.localScale = Vector3.zero;
		state = msgState.waitForNoInput;
		initTime = Time.realtimeSinceStartup;
		
		messageFader.set( true );
		messageFader.guiTexture.color = Color.black * 0f;
		
		if ( showSpinner )
			message.children[0].getChild( "_GUI_message_spinner" ).set( true );
		else
			message.children[0].getChild( "_GUI_message_spinner" ).set( false );
	}
	
	public static bool update() {
		
		if ( state != msgState.exit ) {
			// Until exit, the scale eases to upScale and the fader eases to 37.5% black.
			message.transform.localScale = Vector3.Lerp( message.transform.localScale, upScale, Time.deltaTime * 15f );
			messageFader.guiTexture.color = Color.Lerp( messageFader.guiTexture.color, new Color(0f, 0f, 0f, 0.375f), Time.deltaTime * 15f );
			
			// Chooses the spinner frame from the shared wheel index, truncated to an int.
			message.children[0].getChild( "_GUI_message_spinner" ).guiTexture.texture = _setup.thisScript.spinningWheel[(int)_setup.spinningWheelInx];
		}
		if ( state == msgState.waitForNoInput ) {
			// The 0.5 s minimum and the required release stop the touch that triggered the popup
			// from dismissing it at once.
			if ( Time.realtimeSinceStartup - initTime > 0.5f && !control.isTouching() )
				state = msgState.waitForInput;
		}
		else if ( state == msgState.waitForInput ) {
			if ( control.isTouching() && !waitForUpdate )
				state = msgState.exit;
		}
		else if ( state == msgState.exit ) {
			
			message.children[0].getChild( "_GUI_message_spinner" ).set( false );
			
			message.transform.localScale = Vector3.Lerp( message.transform.localScale, Vector3.zero, Time.deltaTime * 20f );
			messageFader.guiTexture.color = Color.Lerp( messageFader.guiTexture.color, new Color(0f, 0f, 0f, 0f), Time.deltaTime * 20f );
			
			// Tests only the x scale: below 0.005 the popup counts as gone, so it is deactivated
			// and true is reported.
			if ( message.transform.localScale[0] < 0.005f ) {
				message.go.SetActive( false );
				messageFader.set( false );
				
				return true;
			}
		}

		return false;
	}
}
