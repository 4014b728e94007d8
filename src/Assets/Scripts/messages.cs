/*
 * Drives the in-game messages page as a per-frame state machine. setup caches the backdrop texture
 * and the image, text and exit items. updateDisplay pulses and relabels the messages button while
 * messages are unread. update animates the page in, waits for a fresh touch or escape, and
 * animates the page out again. Setting state to none opens the page; update then steps through
 * init, waitForNoInput and waitForInput. Once the close animation is nearly done, update hands
 * control back by setting _setup.state to waitForNoInput.
 */
using UnityEngine;

public class messages {

	public static GUITexture messagesBar;
	public static GUIItem img;
	public static GUIItem text;
	public static GUIItem messages_exit;

	public static messageState state = messageState.inactive;
	
	public static void setup() {
		messagesBar = GameObject.Find("_GUI_difficulty_backdrop").guiTexture;

		img = new GUIItem(GameObject.Find("_GUI_messages_page1_img"));
		text = new GUIItem(GameObject.Find("_GUI_messages_page1_text"));

		messages_exit = new GUIItem(GameObject.Find("_GUI_difficulty_exit"));
	}

	public static void updateDisplay() {
		// Scale multiplier that swings between 1 and 1.25: sin gives -1..1, (+1)/2 gives 0..1, and
		// times 0.25 gives 0..0.25. It uses real time, so the pulse keeps running even when the
		// game time scale is zero.
		float mult = 1f + ((Mathf.Sin( Time.realtimeSinceStartup * 7.5f ) + 1) / 2f * 0.25f);
		
		if (saveData.data.unreadMessages) {
			// Eases toward the pulsing target, with deltaTime*30 keeping it close behind the sine.
			// In the read branch the scale is not touched and stays wherever it last was.
			_setup.messagesRoot.transform.localScale = Vector3.Lerp(_setup.messagesRoot.transform.localScale, _setup.messagesRoot.origScale * mult, Time.deltaTime * 30f);
			
			_setup.messagesRoot.guiText.color = new Color(200f/255f, 1f, 120f/255f, 1f);
			_setup.messagesRoot.guiText.text = _setup.thisScript.localizeHolder.localize("messages-button-unread");  // messages-button-unread
		} else {
			_setup.messagesRoot.guiText.color = Color.white;
			_setup.messagesRoot.guiText.text = _setup.thisScript.localizeHolder.localize("messages-button-read");  // messages-button-read
		}
	}
	
	public static void update() {
		
		// Every state except close keeps easing the backdrop toward its dark blue and the items
		// toward their original scale. That is how the zero scale set on opening grows back over
		// the following frames.
		if (state != messageState.close) {
			messagesBar.color = Color.Lerp(messagesBar.color, new Color(8f/255f, 30f/255f, 45f/255f, 1f), Time.deltaTime * 10f);

			img.transform.localScale = Vector3.Lerp(img.transform.localScale, img.origScale, Time.deltaTime * 15f);
			text.transform.localScale = Vector3.Lerp(text.transform.localScale, text.origScale, Time.deltaTime * 15f);
			
			messages_exit.transform.localScale = Vector3.Lerp(messages_exit.transform.localScale, messages_exit.origScale, Time.deltaTime * 15f);
		}
		
		// Opening step: the backdrop starts fully transparent and the items start at zero scale,
		// so they fade and grow in. The saved profile is marked as having no unread messages.
		if (state == messageState.none) {
			messagesBar.enabled = true;
			messagesBar.color = Color.black * 0f;
			
			state = messageState.init;
			
			img.transform.localScale = Vector3.zero;
			text.transform.localScale = Vector3.zero;
			
			img.set(true); text.set(true);

			messages_exit.transform.localScale = Vector3.zero;
			messages_exit.set(true);

			saveData.messagesRead();
		} else if (state == messageState.init) {
			// init lasts exactly one frame before waiting starts.
			state = messageState.waitForNoInput;
		} else if (state == messageState.waitForNoInput) {
			// Waiting for release keeps the touch that opened the page from also closing it.
			if (!control.isTouching()) {
				state = messageState.waitForInput;
			}
		} else if (state == messageState.waitForInput) {
			if (control.isTouching() || control.escaped()) {
				// Restricts the hit test to the exit button alone.
				GUIItem.touchingItems.Clear();
				GUIItem.touchingItems.Add(messages_exit);
				
				GUIItem tItem = GUIItem.touchingItem();
				if (tItem != null) {
					if (tItem == messages_exit || tItem == GUIItem.escape) {
						state = messageState.close;
						playAudio.playGUI(playAudio.thisScript.menu_close);
					} else {
						state = messageState.waitForNoInput;
					}
				} else {
					// A touch that hits no item closes the page only when its y exceeds 40% of the
					// screen height. Otherwise the page waits for release and stays open.
					if (control.touchPosition().y > Screen.height * 0.4f) {
						state = messageState.close;
						playAudio.playGUI(playAudio.thisScript.menu_close);
					} else {
						state = messageState.waitForNoInput;
					}
				}
			}
		} else if (state == messageState.close) {
			messages_exit.transform.localScale = Vector3.Lerp(messages_exit.transform.localScale, Vector3.zero, Time.deltaTime * 10f);
			
			img.transform.localScale = Vector3.Lerp(img.transform.localScale, Vector3.zero, Time.deltaTime * 10f);
			text.transform.localScale = Vector3.Lerp(text.transform.localScale, Vector3.zero, Time.deltaTime * 10f);
			
			messagesBar.color = Color.Lerp(messagesBar.color, Color.black * 0f, Time.deltaTime * 10f);
			
			// Finishes at alpha 0.25 rather than 0, because a lerp only approaches its target. It
			// then hides everything and returns control to the setup state machine.
			if (messagesBar.color.a < 0.25f) {
				messagesBar.enabled = false;
				
				_setup.state = setupState.waitForNoInput;
				
				img.set(false); text.set(false);
				
				messages_exit.set(false);
			}
		}
	}
}
