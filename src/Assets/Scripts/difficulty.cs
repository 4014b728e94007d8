/*
 * Drives the hat selection screen: a horizontally scrolling strip of hat images that the player
 * drags or flicks, where the image nearest the screen centre becomes the selection. update runs a
 * static state machine each frame, and moveBar calls setDifficulty whenever the centred image
 * changes. setDifficulty reads the saved unlock bitmask to either equip the hat or show it as
 * locked with an optional buy button. Purchases go to iaps, popups for the next unlock are queued
 * through achievements, and closing returns control to _setup. difficultyInx tracks the centred
 * image, currentHatInx the last owned hat equipped.
 */
using UnityEngine;
using System.Collections.Generic;

public enum diffState { none, waitForNoInput, init, waitForInput, buyHat, slideBar, tossBar, close };

public class difficulty : MonoBehaviour
{
    /// <summary>
    /// Indexed in step with hats.hatList: image i shows hat i, and difficultyInx indexes both
    /// lists.
    /// </summary>
    public static List<GUIItem> difficultyImgs = new List<GUIItem>();
    public static Transform difficultyImgsRoot;
    public static int difficultyInx = 0;
    public static int currentHatInx = 0;
    public static GUITexture difficultyBar;
    /// <summary>
    /// Everything that grows in on open and shrinks out on close; the buy button is handled
    /// separately.
    /// </summary>
    public static List<GUIItem> elementArr = new List<GUIItem>();
    public static GUIItem difficultyText;
    public static GUIItem difficultyName;
    public static GUIItem fruitCountText;
    public static GUIItem difficultyBuy;
    public static GUIItem difficultyBuyWait;

    public static bool initSound = false;
    public static float initSoundTime = 0;
    public static diffState state = diffState.none;
    public static GUIItem difficulty_exit;

    public static bool canUnlock = false;

    /// <summary>
    /// Returns the last owned hat that setDifficulty equipped, not the centred one, which may be
    /// locked.
    /// </summary>
    public static int getDifficultyInx()
    {                
        return currentHatInx;
    }

    /// <summary>
    /// Maps each hat type to its description; any type not listed gives an empty string.
    /// </summary>
    public static string difficultyStrings(hatType t)
    {
        if(t == hatType.practice)  
        {
            return "use this hat to practice and improve your skills!";
        }

        if (t == hatType.big)       
        {
            return "big pointy antlers. easy to hit.";
        }

        if (t == hatType.med)       
        {
            return "medium antlers. harder to hit.";
        }

        if (t == hatType.small)     
        {
            return "small antlers. difficult to hit.";
        }

        if (t == hatType.magnet)    
        {
            return "big magnets attract bigger problems.";
        }

        if (t == hatType.clock)     
        {
            return "fish love loud noises. try not to make any.";
        }

        if (t == hatType.heli)      
        {
            return "spinning blades can cause severe injury.";
        }

        if (t == hatType.time)      
        {
            return "hypnotism is fun for the whole family.";
        }

        if (t == hatType.turret)    
        {
            return "always practice gun safety. except around fish.";
        }
        if(t == hatType.rivergod)
        {
            return "something deep underwater has been disturbed...";
        }
        return string.Empty;

    }

    public static string nameStrings(hatType t)
    {
        if (t == hatType.practice)
        {
            return "Practice hat";
        }

        if (t == hatType.big)        
        {
            return "Poppa Moose";
        }

        if (t == hatType.med)       
        {
            return "Momma Moose";
        }

        if (t == hatType.small)       
        {
            return "Baby moose";
        }

        if (t == hatType.magnet)      
        {
            return "Mag-neato";
        }

        if (t == hatType.clock)     
        {
            return "Ticker";
        }

        if (t == hatType.heli)        
        {
            return "Chopper";
        }

        if (t == hatType.time)      
        {
            return "Moosemerizer";
        }

        if (t == hatType.turret)      
        {
            return "Lil' Bertha";
        }

        if (t == hatType.rivergod)
        {
            return "Dagon's curse";
        }

        return string.Empty;

    }

    public static void setup()
    {
        difficultyBar = GameObject.Find("_GUI_difficulty_backdrop").guiTexture;

        difficultyText = new GUIItem(GameObject.Find("_GUI_difficulty_list_text"));
        difficultyName = new GUIItem(GameObject.Find("_GUI_difficulty_list_name"));
        fruitCountText = new GUIItem(GameObject.Find("_GUI_difficulty_list_counttext"));
        difficultyBuy = new GUIItem(GameObject.Find("_GUI_difficulty_list_buy"));
        difficultyBuy.transform.localScale = Vector3.zero;
        difficultyBuyWait = new GUIItem(GameObject.Find("_GUI_difficulty_list_buyWait"));
        difficultyImgsRoot = GameObject.Find("_GUI_difficulty_list").transform;

        difficultyBar.enabled = false;

        difficulty_exit = new GUIItem(GameObject.Find("_GUI_difficulty_exit"));

        // elementArr gets whatever difficultyImgs holds when setup runs, followed by the name,
        // description and exit items.
        for (int i = 0; i < difficultyImgs.Count; i++)
        {
            elementArr.Add(difficultyImgs[i]);
        }
        elementArr.Add(difficultyName);
        elementArr.Add(difficultyText);
        elementArr.Add(difficulty_exit);
    }

    public static string fruitText;
    public static void setDifficulty()
    {
        setDifficulty(false);
    }
    public static void setDifficulty(bool playSound)
    {
        // The cantaloupe case moves the fruit name onto its own line.
        fruitText = "Get the " + hats.hatList[difficultyInx].fruitName + "\nto unlock the\nnext hat!\n";
        if(hats.hatList[difficultyInx].fruitName == "cantaloupe")
        {
            fruitText = "Get the\n" + hats.hatList[difficultyInx].fruitName + "\nto unlock the\nnext hat!\n";
        }

        // hatsUnlocked is a bitmask and each hat type value is a flag in it; a nonzero AND means
        // the hat is owned.
        if (((int)(saveData.data.hatsUnlocked) & (int)(hats.hatList[difficultyInx].type)) > 0)
        { 
            // Owned: every other hat in hatList gets removeHat before this one gets setHat, then
            // the texts are zeroed in scale so update grows them back in.
            currentHatInx = difficultyInx;

            for (int i = 0; i < hats.hatList.Count; i++)
            {
                if (i != difficultyInx)
                {
                    hats.hatList[i].removeHat();
                }
            }

            hats.hatList[difficultyInx].setHat();

            difficultyName.guiText.text = nameStrings(hats.hatList[difficultyInx].type);
            difficultyName.guiText.color = new Color(255.0f / 255.0f, 200.0f / 255.0f, 50.0f / 255.0f, 255.0f / 255.0f);

            difficultyText.set(true);
            difficultyBuy.set(false);
            difficultyText.guiText.text = difficultyStrings(hats.hatList[difficultyInx].type);
            difficultyText.guiText.color = Color.white;

            hats.setActiveHat(hats.hatList[difficultyInx]);
            
            canUnlock = false;

            difficultyText.transform.localScale = Vector3.zero;
            difficultyName.transform.localScale = Vector3.zero;

            // Selecting any non-practice hat while a practice-mode achievement popup is first in
            // the queue sets that popup's elapsed time to 10000.
            if(hats.hatList[difficultyInx].type != hatType.practice 
                && achievements.achievementPopups.Count > 0 
                && achievements.achievementPopups[0].ach.type2 == achievementType2.practice_mode)
            {
                achievements.achievementPopups[0].ach.timeElapsed = 10000f;
            }

            if (playSound)
            {
                playAudio.playGUI(playAudio.thisScript.hat_unlocked);
            }
        }
        else
        {
            // Locked: the name gets a bullet suffix and red color and the description is hidden;
            // the buy button appears only when iaps reports purchasing is possible.
            difficultyName.guiText.text = nameStrings(hats.hatList[difficultyInx].type) + " •";
            difficultyName.guiText.color = new Color(255.0f / 255.0f, 70.0f / 255.0f, 70.0f / 255.0f, 255.0f / 255.0f);

            canUnlock = true;
            difficultyText.set(false);
            if (iaps.canPurchase)
            {
                difficultyBuy.set(true);
                difficultyBuy.transform.localScale = Vector3.zero;
            }
            difficultyText.guiText.color = new Color(240.0f / 255.0f, 70.0f / 255.0f, 70.0f / 255.0f, 255.0f / 255.0f);

            difficultyName.transform.localScale = Vector3.zero;

            if (playSound)
            {
                playAudio.playGUI(playAudio.thisScript.hat_locked);
            }

            //river god
            if (hats.hatList[difficultyInx].type == hatType.rivergod)
            {
                // This hat cannot be bought, so the buy button is replaced by a description
                // stating its unlock rule.
                canUnlock = false;
                difficultyBuy.set(false);
                difficultyText.set(true);
                difficultyText.guiText.text = "To unlock this hat you must first unlock every other hat!";
                difficultyText.guiText.color = new Color(255.0f / 255.0f, 70.0f / 255.0f, 70.0f / 255.0f, 255.0f / 255.0f);
            }
        }
    }

    public static void showFruitCount()
    {
    }

    public static void hideFruitCount()
    {
    }

    public static float xVal = 0;
    public static Vector3 diffStartPos;
    public static Vector2 touchVec = Vector2.zero;
    public static float touchVecX = 0.0f;
    public static Vector2 touchVecStart;
    /// <summary>
    /// Applies one frame of drag or toss motion. The image whose world x is nearest 0.5, the
    /// horizontal centre in viewport coordinates, becomes the candidate, and a change calls
    /// setDifficulty with sound. The strip is placed at diffStartPos.x + xVal * (1 - lossyScale.x /
    /// 2): with lossyScale.x 0.5 and xVal 0.2 it sits 0.15 from where the slide began.
    /// </summary>
    public static void moveBar()
    {
        xVal += touchVecX;

        float closest = 10000;
        int newInx = difficultyInx;
        for (int i = 0; i < difficultyImgs.Count; i++)
        {
            float val = difficultyImgs[i].transform.position.x;
            val -= 0.5f;
            if(Mathf.Abs(val) < closest)
            {
                closest = Mathf.Abs(val);
                newInx = i;
            }
        }
        int nextInx = Mathf.Max(0, Mathf.Min(difficultyImgs.Count - 1, newInx));
        if (difficultyInx != nextInx)
        {
            difficultyInx = nextInx;
            setDifficulty(true);
        }

        Vector3 newVal = difficultyImgsRoot.localPosition;
        newVal.x = diffStartPos.x + xVal * (1 - difficultyImgsRoot.lossyScale.x / 2);

        difficultyImgsRoot.localPosition = newVal;
    }

    /// <summary>
    /// True only when a next image exists, the current hat is owned, the next is not, and the next
    /// is not the river god hat; update uses this to queue the unlock popup for the current index.
    /// </summary>
    public static bool canUnlockNextHat()
    {
        bool can = false;
        if (difficultyInx + 1 < difficultyImgs.Count
            && ((int)saveData.data.hatsUnlocked & (int)hats.hatList[difficultyInx].type) > 0
            && ((int)saveData.data.hatsUnlocked & (int)hats.hatList[difficultyInx + 1].type) <= 0
            && hats.hatList[difficultyInx + 1].type != hatType.rivergod)
        {
            can = true;
        }
        return can;
    }

    public static void update()
    {
        if (state != diffState.close)
        {
            // Plays the unlock sound once, just over 0.05 seconds after opening, in place of the
            // silent setDifficulty call in the none state.
            if (initSoundTime > 0.05 && initSound)
            {
                playAudio.playGUI(playAudio.thisScript.hat_unlocked);
                initSound = false;
            }
            initSoundTime += Time.deltaTime;

            if (!control.isTouching())
            {
                // While no finger is down the strip eases so the selected image sits at the root's
                // origin: with an image local x of 2 and root scale 0.3 the target x is -0.6,
                // approached at 5 * deltaTime per frame.
                Vector3 newVal = difficultyImgsRoot.localPosition;
                newVal.x = -(difficultyImgs[difficultyInx].transform.localPosition.x * difficultyImgsRoot.localScale.x);
                difficultyImgsRoot.localPosition = Vector3.Lerp(difficultyImgsRoot.localPosition, newVal, Time.deltaTime * 5);
            }

            if (canUnlock)
            {
                // The buy button pulses between 0.95 and 1.05 of its original scale as sin(10t)
                // runs from -1 to 1.
                difficultyBuy.transform.localScale = Vector3.Lerp(difficultyBuy.transform.localScale, difficultyBuy.origScale * (0.95f + (Mathf.Sin(Time.time*10)+1)*0.05f), Time.deltaTime * 15);
            }
            else
            {
                difficultyText.transform.localScale = Vector3.Lerp(difficultyText.transform.localScale, difficultyText.origScale, Time.deltaTime * 15);
            }
            difficultyName.transform.localScale = Vector3.Lerp(difficultyName.transform.localScale, difficultyName.origScale, Time.deltaTime * 15);

            // Tints each image by whether it is selected and whether its hat is owned, easing the
            // color at 10 * deltaTime per frame.
            for (int i = 0; i < difficultyImgs.Count; i++)
            {
                if (i == difficultyInx)
                {

                    if (((int)(saveData.data.hatsUnlocked) & (int)(hats.hatList[i].type)) > 0)
                    {
                        difficultyImgs[i].guiTexture.color = Color.Lerp(difficultyImgs[i].guiTexture.color, Color.white * 0.5f, Time.deltaTime * 10);
                    }
                    else
                    {
                        difficultyImgs[i].guiTexture.color = Color.Lerp(difficultyImgs[i].guiTexture.color, new Color(100.0f / 255.0f, 25.0f / 255.0f, 25.0f / 255.0f, 115.0f / 255.0f), Time.deltaTime * 10);
                    }
                }
                else
                {
                    if (((int)(saveData.data.hatsUnlocked) & (int)(hats.hatList[i].type)) > 0)
                    {
                        difficultyImgs[i].guiTexture.color = Color.Lerp(difficultyImgs[i].guiTexture.color, new Color(75.0f / 255.0f, 75.0f / 255.0f, 75.0f / 255.0f, 50.0f / 255.0f), Time.deltaTime * 10);
                    }
                    else
                    {
                        difficultyImgs[i].guiTexture.color = Color.Lerp(difficultyImgs[i].guiTexture.color, new Color(0.0f, 0.0f, 0.0f, 50.0f / 255.0f), Time.deltaTime * 10);
                    }
                }
            }

            difficultyBar.color = Color.Lerp(difficultyBar.color, new Color(8.0f / 255.0f, 30.0f / 255.0f, 45.0f / 255.0f, 255.0f / 255.0f), Time.deltaTime * 10);
            if (difficultyBar.color.a > (80.0f / 255.0f))
            {
                for (int i = 0; i < elementArr.Count; i++)
                {
                    elementArr[i].transform.localScale = Vector3.Lerp(elementArr[i].transform.localScale, elementArr[i].origScale, Time.deltaTime * 15);
                }
            }

            //transitions
            if(canUnlockNextHat())
            {
                // The popup at the current index in popupList is reset and added only if
                // difficultyPopups holds none for this index yet; when no next hat can be unlocked
                // there is no active popup.
                int foundInx = -1;
                for (int i = 0; i < achievements.difficultyPopups.Count; i++)
                {
                    if(achievements.difficultyPopups[i].difficultyInx == difficultyInx)
                    {
                        foundInx = i;
                        break;
                    }
                }
                if(foundInx < 0)
                {
                    achievements.activePopup = achievements.popupList[difficultyInx];
                    achievements.activePopup.reset();
                    achievements.difficultyPopups.Add(achievements.activePopup);
                }
            }
            else
            {
                achievements.activePopup = null;
            }
        }
        else
        {
            achievements.activePopup = null;
        }

        if (state == diffState.none)
        {
            // Opening centres the strip on the hat the moose currently wears; if none matches,
            // difficultyInx keeps its previous value.
            for (int i = 0; i < hats.hatList.Count; i++)
            {
                if (moose.currentHat == hats.hatList[i])
                {
                    difficultyInx = i;
                    break;
                }
            }
            setDifficulty();

            difficultyBar.enabled = true;
            difficultyBar.color = Color.black * 0;

            for (int i = 0; i < elementArr.Count; i++)
            {
                elementArr[i].set(true);
                elementArr[i].transform.localScale = Vector3.zero;
            }
            state = diffState.init;

            initSound = true;
            initSoundTime = 0;

            // The strip is placed directly on its target here rather than eased, so it opens
            // already centred.
            Vector3 newVal = difficultyImgsRoot.localPosition;
            newVal.x = -(difficultyImgs[difficultyInx].transform.localPosition.x * difficultyImgsRoot.localScale.x);
            difficultyImgsRoot.localPosition = newVal;
        }
        else if (state == diffState.init)
        {
            // init lasts one frame, then the screen waits for any held touch to lift, so the
            // opening touch is not read as input.
            state = diffState.waitForNoInput;
        }
        else if (state == diffState.waitForNoInput)
        {
            if (!control.isTouching())
            {
                state = diffState.waitForInput;
            }
        }
        else if (state == diffState.waitForInput)
        {
            if (control.isTouching() || control.escaped())
            {
                GUIItem.touchingItems.Clear();
                GUIItem.touchingItems.Add(difficulty_exit);
                GUIItem item = GUIItem.touchingItem();

                // Escape, the exit button, or any touch whose y exceeds 40% of Screen.height
                // closes; this test runs before the buy and slide cases.
                if (item == GUIItem.escape || item == difficulty_exit || control.touchPosition().y > (Screen.height * 0.4f))
                {
                    state = diffState.close;
                    playAudio.playGUI(playAudio.thisScript.menu_close);
                }
                else if (canUnlock && iaps.canPurchase && difficultyBuy.isEnabled && difficultyBuy.clicked())
                {
                    // A purchase starts only for a locked, purchasable hat whose visible buy
                    // button contains the touch; iaps.init receives that hat's sku.
                    state = diffState.buyHat;
                    iaps.init(hats.hatList[difficultyInx].sku);
                }
                else
                {
                    // Any other touch starts a slide: start point, accumulated offset, speed and
                    // strip position are reset so moveBar measures from here.
                    touchVecStart = control.touchPosition();
                    state = diffState.slideBar;
                    xVal = 0;
                    touchVecX = 0.0f;
                    diffStartPos = difficultyImgsRoot.localPosition;
                }
            }
        }
        else if (state == diffState.buyHat)
        {
            // Stays here until iaps.updateHatBuy returns true, then waits for the touch to lift.
            if (iaps.updateHatBuy())
            {
                state = diffState.waitForNoInput;
            }
        }
        else if(state == diffState.tossBar)
        {
            // The toss speed decays by 2.5% per frame, so from the 0.075 cap it drops below 0.001
            // after about 171 frames; a new touch, that threshold, or moving further outward at
            // either end of the strip stops it.
            touchVecX *= 0.975f;
            if(control.isTouching() || Mathf.Abs(touchVecX) < (0.001) || (difficultyInx <= 0 && touchVecX > 0) || 
                (difficultyInx >= difficultyImgs.Count-1 && touchVecX < 0))
            {
                state = diffState.waitForInput;
            _debug.clear();
                return;
            }

            moveBar();
        }
        else if (state == diffState.slideBar)
        {
            if (!control.isTouching())
            {
                // On release a moving strip is tossed with its speed clamped to ±0.075 screen
                // widths per frame; a near-still release just ends the slide.
                if (Mathf.Abs(touchVecX) > (0.001))
                {
                    touchVecX = Mathf.Clamp(touchVecX, -0.075f, 0.075f);
                    state = diffState.tossBar;
                }
                else
                {
                    state = diffState.waitForInput;
                }
            }
            else
            {
                if (control.touchPhase() != TouchPhase.Ended)
                {
                    // Drag speed is this frame's horizontal touch delta as a fraction of
                    // Screen.width, smoothed with weight 25 * deltaTime (about 0.42 at 60 fps);
                    // the delta is skipped in the Ended phase but the bar still moves.
                    touchVec = control.touchPosition() - touchVecStart;
                    touchVecStart = control.touchPosition();
                    touchVecX = Mathf.Lerp(touchVecX, touchVec.x / Screen.width, Time.deltaTime * 25.0f);
                }
                moveBar();
            }
        }
        else if (state == diffState.close)
        {
            // Shrinks and fades like the credits panel, then hides everything, including the buy
            // button that elementArr omits, and returns _setup to waitForNoInput once alpha is
            // below 0.25.
            for (int i = 0; i < elementArr.Count; i++)
            {
                elementArr[i].transform.localScale = Vector3.Lerp(elementArr[i].transform.localScale, Vector3.zero, Time.deltaTime * 10);
            }
            difficultyBar.color = Color.Lerp(difficultyBar.color, Color.black * 0, Time.deltaTime * 10);
            if (difficultyBar.color.a < 0.25)
            {
                difficultyBar.enabled = false;
                for (int i = 0; i < elementArr.Count; i++)
                {
                    elementArr[i].set(false);
                }
                difficultyBuy.set(false);
                _setup.state = setupState.waitForNoInput;
            }
        }
    }
}
