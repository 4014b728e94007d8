/*
 * Runs the settings panel as a per-frame state machine over static state: setup finds its GUI
 * items once and hides them, and update, called each frame, moves state from none (lay out and
 * fade in) through init and waitForNoInput to waitForInput. A tap there flips a saved sound,
 * music, analytics or no-ads flag and mirrors it into the item's check mark, starts a no-ads
 * purchase or restore and waits in waitForStore, or closes the panel. Closing shrinks and fades
 * everything, hides it and hands control back by setting _setup.state to waitForNoInput. Only the
 * none state lays the panel out, so each opening needs state set to none.
 */
using UnityEngine;
using System.Collections.Generic;

public enum settingsState { none, waitForNoInput, init, waitForInput, waitForStore, close };

public class settings : MonoBehaviour
{
    /// <summary>
    /// Every item the panel animates and hides, in the order setup adds them; the exit button is
    /// the _GUI_difficulty_exit object.
    /// </summary>
    public static List<GUIItem> settingsText = new List<GUIItem>();

    /// <summary>
    /// The _GUI_difficulty_backdrop texture; its alpha decides when items start to grow and when
    /// closing ends.
    /// </summary>
    public static GUITexture settingsBar;

    public static settingsState state = settingsState.none;

    public static GUIItem settings_exit, settings_sound, settings_music, settings_analytics, settings_ads, settings_ads_buyButton, settings_ads_buyWait, settings_restore;

    public static void setup()
    {
        // Find returns null for a missing object and the member access then throws, so the GUI
        // objects must exist before setup runs.
        settingsBar = GameObject.Find("_GUI_difficulty_backdrop").guiTexture;

        settings_sound = new GUIItem(GameObject.Find("_GUI_settings_sound"));
        settings_music = new GUIItem(GameObject.Find("_GUI_settings_music"));
        settings_analytics = new GUIItem(GameObject.Find("_GUI_settings_analytics"));
        settings_ads = new GUIItem(GameObject.Find("_GUI_settings_ads"));
        settings_ads_buyButton = new GUIItem(GameObject.Find("_GUI_settings_ads_buy"));
        settings_ads_buyWait = new GUIItem(GameObject.Find("_GUI_settings_ads_buyWait"));
        settings_restore = new GUIItem(GameObject.Find("_GUI_settings_restore"));

        settingsText.Add(settings_sound);
        settingsText.Add(settings_music);
        settingsText.Add(settings_analytics);
        settingsText.Add(settings_ads);
        settingsText.Add(settings_ads_buyButton);
        settingsText.Add(settings_ads_buyWait);
        settingsText.Add(settings_restore);

        settings_exit = new GUIItem(GameObject.Find("_GUI_difficulty_exit"));
        settingsText.Add(settings_exit);

        // All items start hidden.
        for (int i = 0; i < settingsText.Count; i++)
        {
            show(settingsText[i], false);
        }
    }

    /// <summary>
    /// Sets the item and its children alike, such as a button's check mark and hit box.
    /// </summary>
    static void show(GUIItem item, bool val)
    {
        item.set(val);
        item.setChildren(val);
    }

    /// <summary>
    /// Shows either the NO ADS toggle, once unlocked, or the buy button, not both, and always hides
    /// the purchase spinner; the check is on only when unlocked and ads are off.
    /// </summary>
    public static void setAds()
    {
        bool unlocked = saveData.data.adsDisabledUnlocked;

        settings_ads_buyWait.set(false);
        show(settings_ads, unlocked);
        settings_ads.check.set(unlocked && saveData.data.adsDisabled);
        show(settings_ads_buyButton, !unlocked);
    }

    public static void update()
    {
        // Fading in runs in every state but close, waitForStore included; each frame covers
        // deltaTime times 10 of the remaining way, about a sixth at 60 fps.
        if (state != settingsState.close)
        {
            settingsBar.color = Color.Lerp(settingsBar.color, new Color(8.0f / 255.0f, 30.0f / 255.0f, 45.0f / 255.0f, 255.0f / 255.0f), Time.deltaTime * 10);
            for (int i = 0; i < settingsText.Count; i++)
            {
                // Items grow only once the bar's alpha passes 80/255, about 0.31.
                if (settingsBar.color.a > (80.0f / 255.0f))
                {
                    // A negative bounceInx means no bounce is running, so the item eases toward
                    // its original scale.
                    if (settingsText[i].bounceInx < 0)
                    {
                        settingsText[i].transform.localScale = Vector3.Lerp(settingsText[i].transform.localScale, settingsText[i].origScale, Time.deltaTime * 15);
                    }
                    else
                    {
                        // Plays the _setup.distanceBounce table at 40 entries a second, about two
                        // thirds of an entry a frame at 60 fps, then ends the bounce with -1.
                        settingsText[i].transform.localScale = settingsText[i].origScale * _setup.distanceBounce[(int)settingsText[i].bounceInx];
                        settingsText[i].bounceInx += Time.deltaTime * 40;
                        if ((int)settingsText[i].bounceInx >= _setup.distanceBounce.Length)
                        {
                            settingsText[i].bounceInx = -1;
                        }
                    }
                }
            }
        }

        if (state == settingsState.none)
        {
            settingsBar.enabled = true;
            // Restarts from a transparent bar and zero scales so the panel grows in; the check
            // marks come from saved data.
            settingsBar.color = Color.black * 0;

            for (int i = 0; i < settingsText.Count; i++)
            {
                settingsText[i].transform.localScale = Vector3.zero;
            }
            show(settings_sound, true);
            show(settings_music, true);
            show(settings_analytics, true);
            show(settings_restore, true);
            show(settings_exit, true);
            settings_sound.check.set(saveData.data.enable_sound);
            settings_music.check.set(saveData.data.enable_music);
            settings_analytics.check.set(saveData.data.enable_analytics);
            setAds();

            state = settingsState.init;
        }
        else if (state == settingsState.init)
        {
            // init lasts exactly one frame before waiting for release.
            state = settingsState.waitForNoInput;
        }
        else if (state == settingsState.waitForNoInput)
        {
            // Waits for the finger to lift, so the touch that opened the panel or the last tap is
            // not read as a new one.
            if (!control.isTouching())
            {
                state = settingsState.waitForInput;
            }
        }
        else if (state == settingsState.waitForInput)
        {
            if (control.isTouching() || control.escaped())
            {
                // Rebuilt on each touch so only the live one of the ads toggle and the buy button
                // can be hit.
                GUIItem.touchingItems.Clear();
                GUIItem.touchingItems.Add(settings_sound);
                GUIItem.touchingItems.Add(settings_music);
                GUIItem.touchingItems.Add(settings_analytics);
                GUIItem.touchingItems.Add(settings_ads.isEnabled ? settings_ads : settings_ads_buyButton);
                GUIItem.touchingItems.Add(settings_restore);
                GUIItem.touchingItems.Add(settings_exit);

                GUIItem item = GUIItem.touchingItem();

                // The escape result closes the panel just like the exit button.
                if (item == GUIItem.escape || item == settings_exit)
                {
                    state = settingsState.close;
                    playAudio.playGUI(playAudio.thisScript.menu_close);
                }
                else if (item != null)
                {
                    // After any item, wait for release so one touch acts only once.
                    state = settingsState.waitForNoInput;

                    if (item == settings_sound)
                    {
                        // Flip the saved flag, then read it back into the check mark.
                        saveData.setSound(!saveData.data.enable_sound);
                        settings_sound.check.set(saveData.data.enable_sound);
                    }
                    else if (item == settings_music)
                    {
                        saveData.setMusic(!saveData.data.enable_music);
                        settings_music.check.set(saveData.data.enable_music);
                    }
                    else if (item == settings_analytics)
                    {
                        saveData.setAnalytics(!saveData.data.enable_analytics);
                        settings_analytics.check.set(saveData.data.enable_analytics);
                    }
                    else if (item == settings_ads)
                    {
                        saveData.setAds(!saveData.data.adsDisabled);
                        setAds();
                    }
                    else if (item == settings_ads_buyButton)
                    {
                        iaps.init("disable_all_ads");
                        // Stays in waitForStore until iaps.updateDisableAds reports done, then
                        // waits for release.
                        state = settingsState.waitForStore;
                    }
                    else if (item == settings_restore)
                    {
                        // The purchase state is set before the restore call.
                        iaps.state = purchaseState.waitForResponse;
                        iaps.restorePurchases();
                        state = settingsState.waitForStore;
                    }

                    // Restarts the touched item's bounce from the start of the table.
                    item.bounceInx = 0;
                    playAudio.playGUI(playAudio.thisScript.menu_checkbox);
                }
                else if (control.touchPosition().y > Screen.height * 0.4f)
                {
                    state = settingsState.close;
                    playAudio.playGUI(playAudio.thisScript.menu_close);
                }
                else
                {
                    state = settingsState.waitForNoInput;
                }
            }
        }
        else if (state == settingsState.waitForStore)
        {
            if (iaps.updateDisableAds())
            {
                state = settingsState.waitForNoInput;
            }
        }
        else if (state == settingsState.close)
        {
            for (int i = 0; i < settingsText.Count; i++)
            {
                // Shrinks and fades at the same rate as the fade-in; from alpha 1 at 60 fps the
                // alpha falls under .25 after about eight frames, then every item is hidden and
                // _setup waits for no input.
                settingsText[i].transform.localScale = Vector3.Lerp(settingsText[i].transform.localScale, Vector3.zero, Time.deltaTime * 10);
            }
            settingsBar.color = Color.Lerp(settingsBar.color, Color.black * 0, Time.deltaTime * 10);
            if (settingsBar.color.a < 0.25)
            {
                settingsBar.enabled = false;
                for (int i = 0; i < settingsText.Count; i++)
                {
                    show(settingsText[i], false);
                }
                _setup.state = setupState.waitForNoInput;
            }
        }
    }
}
