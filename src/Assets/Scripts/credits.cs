/*
 * Runs the credits panel as a static per-frame state machine: setup wraps the credits text, link
 * buttons and exit button once, then update is called every frame while the panel is open. The
 * panel fades its backdrop in and grows its items from zero, waits for any held touch to lift,
 * then routes the next touch or Escape through GUIItem.touchingItem to open a link or close.
 * Closing shrinks and fades everything, disables it and hands control back to _setup by setting
 * its state.
 */
using UnityEngine;
using System.Collections.Generic;

public enum creditState { none, waitForNoInput, init, waitForInput,waitToOpenWWW, close };

public class credits : MonoBehaviour
{
    public static List<GUIItem> creditsText = new List<GUIItem>();

    public static GUITexture creditsBar;

    public static creditState state = creditState.none;

    public static GUIItem credits_exit, www_tyson, www_james, www_aaron, www_meg;

    public static void setup()
    {
        // The backdrop and exit objects are the same scene objects the difficulty screen wraps, so
        // both screens hold separate GUIItem wrappers around them.
        creditsBar = GameObject.Find("_GUI_difficulty_backdrop").guiTexture;

        www_tyson = new GUIItem(GameObject.Find("_GUI_credits_www_alex"));
        www_james = new GUIItem(GameObject.Find("_GUI_credits_www_robin"));
        www_aaron = new GUIItem(GameObject.Find("_GUI_credits_www_sam"));
        www_meg = new GUIItem(GameObject.Find("_GUI_credits_www_kim"));

        creditsText.Add(new GUIItem(GameObject.Find("_GUI_credits_text_main")));
        creditsText.Add(new GUIItem(GameObject.Find("_GUI_credits_copyright")));
        creditsText.Add(www_tyson);
        creditsText.Add(www_james);
        creditsText.Add(www_aaron);
        creditsText.Add(www_meg);

        credits_exit = new GUIItem(GameObject.Find("_GUI_difficulty_exit"));
        creditsText.Add(credits_exit);

        // Every item starts hidden; the none state re-enables them when the panel opens.
        for (int i = 0; i < creditsText.Count; i++)
        {
            creditsText[i].set(false);
        }
    }

    public static GUIItem clickedItem = null;
    public static string url;
    public static void update()
    {
        if (state != creditState.close)
        {
            // Each frame closes 10 * deltaTime of the gap to the target color; starting from alpha
            // 0 at 60 fps, alpha passes the 80/255 threshold on the third frame, which is when
            // items start growing back to their original scale.
            creditsBar.color = Color.Lerp(creditsBar.color, new Color(8.0f / 255.0f, 30.0f / 255.0f, 45.0f / 255.0f, 255.0f / 255.0f), Time.deltaTime * 10);
            for (int i = 0; i < creditsText.Count; i++)
            {
                if (creditsBar.color.a > (80.0f / 255.0f))
                {
                    creditsText[i].transform.localScale = Vector3.Lerp(creditsText[i].transform.localScale, creditsText[i].origScale, Time.deltaTime * 15);
                    if (creditsText[i].bounceInx < 0)
                    {
                        creditsText[i].transform.localScale = Vector3.Lerp(creditsText[i].transform.localScale, creditsText[i].origScale, Time.deltaTime * 15);
                    }
                    else
                    {
                        // bounceInx advances 40 entries per second through _setup.distanceBounce,
                        // scaling the item by each entry, and returns to -1 once it passes the
                        // end, which also ends the wait in waitToOpenWWW.
                        creditsText[i].transform.localScale = creditsText[i].origScale * _setup.distanceBounce[(int)creditsText[i].bounceInx];
                        creditsText[i].bounceInx += Time.deltaTime * 40;
                        if ((int)creditsText[i].bounceInx >= _setup.distanceBounce.Length)
                        {
                            creditsText[i].bounceInx = -1;
                        }
                    }
                }
            }
        }

        // Opening: items are shown at zero scale so the block above grows them in once the
        // backdrop is visible.
        if (state == creditState.none)
        {
            creditsBar.enabled = true;
            creditsBar.color = Color.black * 0;

            for (int i = 0; i < creditsText.Count; i++)
            {
                creditsText[i].set(true);
                creditsText[i].transform.localScale = Vector3.zero;
            }

            state = creditState.init;
        }
        else if (state == creditState.init)
        {
            // init lasts exactly one frame before the panel waits for any held touch to be
            // released, so the touch that opened the panel is not read as a choice.
            state = creditState.waitForNoInput;
        }
        else if (state == creditState.waitForNoInput)
        {
            if (!control.isTouching())
            {
                state = creditState.waitForInput;
            }
        }
        else if (state == creditState.waitForInput)
        {
            if (control.isTouching() || control.escaped())
            {
                // The link buttons and the exit are the only hit-test candidates; the credits text
                // itself is never tested.
                GUIItem.touchingItems.Clear();
                GUIItem.touchingItems.Add(www_tyson);
                GUIItem.touchingItems.Add(www_james);
                GUIItem.touchingItems.Add(www_aaron);
                GUIItem.touchingItems.Add(www_meg);
                GUIItem.touchingItems.Add(credits_exit);

                GUIItem item = GUIItem.touchingItem();

                if (item != null)
                {
                    if (item == www_tyson)
                    {
                        // Starts this button's bounce and records its link; the link opens only
                        // after the bounce finishes.
                        www_tyson.bounceInx = 0;
                        playAudio.playGUI(playAudio.thisScript.menu_checkbox);
                        url = "http://www.credits-page.example/php/Credits.php?name=alex";
                        clickedItem = item;
                        state = creditState.waitToOpenWWW;
                    }
                    else if (item == www_james)
                    {
                        www_james.bounceInx = 0;
                        playAudio.playGUI(playAudio.thisScript.menu_checkbox);
                        url = "http://www.credits-page.example/php/Credits.php?name=robin";
                        clickedItem = item;
                        state = creditState.waitToOpenWWW;
                    }
                    else if (item == www_aaron)
                    {
                        www_aaron.bounceInx = 0;
                        playAudio.playGUI(playAudio.thisScript.menu_checkbox);
                        url = "http://www.credits-page.example/php/Credits.php?name=sam";
                        clickedItem = item;
                        state = creditState.waitToOpenWWW;
                    }
                    else if (item == www_meg)
                    {
                        www_meg.bounceInx = 0;
                        playAudio.playGUI(playAudio.thisScript.menu_checkbox);
                        url = "http://www.credits-page.example/php/Credits.php?name=kim";
                        clickedItem = item;
                        state = creditState.waitToOpenWWW;
                    }
                    else if (item == GUIItem.escape || (item == credits_exit))
                    {
                        state = creditState.close;
                        playAudio.playGUI(playAudio.thisScript.menu_close);
                    }
                    else
                    {
                        state = creditState.waitForNoInput;
                    }
                }
                else if (control.touchPosition().y > Screen.height * 0.4f)
                {
                    // A touch that hits no button closes the panel when its y coordinate exceeds
                    // 40% of Screen.height; otherwise it is ignored until the touch lifts.
                    state = creditState.close;
                    playAudio.playGUI(playAudio.thisScript.menu_close);
                }
                else
                {
                    state = creditState.waitForNoInput;
                }                
            }
        }
        else if(state == creditState.waitToOpenWWW)
        {
            // Waits until the clicked item's bounce has run out before opening the link, then
            // waits for a release again.
            if (clickedItem.bounceInx < 0)
            {
                Application.OpenURL(url);

                state = creditState.waitForNoInput;
            }
        }
        else if (state == creditState.close)
        {
            for (int i = 0; i < creditsText.Count; i++)
            {
                creditsText[i].transform.localScale = Vector3.Lerp(creditsText[i].transform.localScale, Vector3.zero, Time.deltaTime * 10);
            }
            creditsBar.color = Color.Lerp(creditsBar.color, Color.black * 0, Time.deltaTime * 10);
            // Scale and color ease toward zero at 10 * deltaTime per frame; at 60 fps alpha falls
            // from 1 below 0.25 after about eight frames, when the panel is hidden and _setup
            // resumes at waitForNoInput.
            if (creditsBar.color.a < 0.25)
            {
                creditsBar.enabled = false;
                for (int i = 0; i < creditsText.Count; i++)
                {
                    creditsText[i].set(false);
                }
                _setup.state = setupState.waitForNoInput;
            }
        }
    }
}
