/*
 * Keeps per-run counters for the game, turns them into saved achievement unlocks, queues popups
 * that announce unlocks, and runs a swipeable achievements menu. Gameplay calls resetGame and then
 * the register methods, and each register method calls achievementCheck. achievementCheck calls
 * saveData.unlockAchievement and, when a hat is unlocked, adds achievementEarned entries to the
 * achievementPopups queue. updatePopup advances only the front entry of that queue each frame, and
 * the entry removes itself once it has slid out. The menu's static update is a state machine that
 * returns control to _setup when it closes. setup must run first, because it fills both catalogs
 * and looks up every GUI object the other code uses.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Phases of one achievementEarned popup as achievementEarned.update walks them: init configures
/// the popup once, show slides it in and counts time, and close slides it out and removes it from
/// the queue.
/// </summary>
public enum popupState { 
    none,
    init,
    show,
    close
}


/// <summary>
/// One queued popup announcement. It pairs its own phase with a catalog entry found by type in one
/// of the two static lists on achievements.
/// </summary>
public class achievementEarned
{
    public popupState state;
    /// <summary>
    /// This is a reference taken from the catalog list, not a copy built here, so update writes
    /// timeElapsed on that catalog entry. If the lookup finds no match it stays null and the
    /// constructor only logs.
    /// </summary>
    public achievement ach;

    /// <summary>
    /// Overload for miscellaneous popups such as hat unlocks. It scans miscAchievementList in order
    /// and keeps the first entry whose type2 matches, so setup must have filled the list before any
    /// popup is created.
    /// </summary>
    public achievementEarned(achievementType2 t)
    {
        state = popupState.init;
        for (int i = 0; i < achievements.miscAchievementList.Count; i++)
        {
            if (achievements.miscAchievementList[i].type2 == t)
            {
                ach = achievements.miscAchievementList[i];
                break;
            }
        }

        if (ach == null)
        {
            Debug.Log("ACHIEVEMENT NOT FOUND!");
            Debug.Log(t);
        }
    }


    /// <summary>
    /// Overload for regular achievements. It scans achievementList for the first entry whose type
    /// matches, in the same way the achievementType2 constructor scans the misc list.
    /// </summary>
    public achievementEarned(achievementType t)
    {
        state = popupState.init;
        for (int i = 0; i < achievements.achievementList.Count; i++)
        { 
            if(achievements.achievementList[i].type == t)
            {
                ach = achievements.achievementList[i];
                break;
            }
        }

        if (ach == null)
        {
            Debug.Log("ACHIEVEMENT NOT FOUND!");
            Debug.Log(t);
        }
    }

    /// <summary>
    /// Timing is static and shared by all popups. It is measured with Time.realtimeSinceStartup, so
    /// the animation keeps moving when Time.timeScale is zero, for example while the game is
    /// paused.
    /// </summary>
    public static float lastTime;
    public static float deltaTime = 0;
    /// <summary>
    /// Gates backdrop taps: 0 waits for the finger to lift, and 1 accepts a tap.
    /// </summary>
    public static int subState;
    /// <summary>
    /// Called once per frame by achievements.updatePopup, and only for the front entry of the
    /// queue. Each call runs one phase branch and then measures the frame time that the next call
    /// will use.
    /// </summary>
    public void update()
    {
        if (state == popupState.init)
        {
            achievements.achievementPopupObj.go.SetActive(true);
            achievements.achievementPopupText.guiText.text = ach.popuptext;
            achievements.achievementPopupIcon.guiTexture.texture = ach.img.guiTexture.texture;
            achievements.achievementPopupTextParent.transform.localScale = Vector3.one;

            // Text wider than the backdrop is shrunk uniformly so it fits. For example, a
            // 300-pixel backdrop with 400-pixel text gives a parent scale of 0.75.
            Rect backRect = achievements.achievementPopupBackdrop.hitBox.guiTexture.GetScreenRect();
            Rect textRect = achievements.achievementPopupText.guiText.GetScreenRect();
            if (textRect.width > backRect.width)
            {
                achievements.achievementPopupTextParent.transform.localScale = Vector3.one * (backRect.width / textRect.width);
            }

            // The popup starts at local y 0.5, and show lerps it down toward 0.
            state = popupState.show;
            Vector3 popupPos = achievements.achievementPopupObj.transform.localPosition;
            popupPos.y = 0.5f;
            achievements.achievementPopupObj.transform.localPosition = popupPos;
            
            // Resets the clock so the gap since the previous popup is not treated as one long
            // frame on the first show update.
            lastTime = Time.realtimeSinceStartup;
            deltaTime = 0f;

            ach.timeElapsed = 0f;
            

            //play sound
            playAudio.playGUI(playAudio.thisScript.slide_down_small, 0.85f);

            // These informational types get only the slide sound. Every other popup also plays the
            // unlock jingle.
            if (ach.type2 != achievementType2.practice_mode_alert &&
                ach.type2 != achievementType2.practice_greeting &&
                ach.type2 != achievementType2.finger_tutorial &&
                ach.type2 != achievementType2.practice_mode &&
                ach.type2 != achievementType2.change_name
                )
            {
                playAudio.playGUI(playAudio.thisScript.achievement_unlock);
            }

           

            // The default icon scale is 0.9. The branches below replace it for specific hat icons
            // so those icons show at a larger size.
            achievements.achievementPopupIcon.transform.localScale = Vector3.one * 0.9f;

            if (ach.type2 == achievementType2.hat_clock_unlocked)
            {
                achievements.achievementPopupIcon.transform.localScale = Vector3.one * 1.3f;
            }
            else if (ach.type2 == achievementType2.hat_magnet_unlocked)
            {
                achievements.achievementPopupIcon.transform.localScale = Vector3.one * 1.05f;
            }
            else if (ach.type2 == achievementType2.hat_time_unlocked)
            {
                achievements.achievementPopupIcon.transform.localScale = Vector3.one * 1.3f;
            }
            else if (ach.type2 == achievementType2.hat_med_unlocked)
            {
                achievements.achievementPopupIcon.transform.localScale = Vector3.one * 1.3f;
            }
            else if (ach.type2 == achievementType2.hat_small_unlocked)
            {
                achievements.achievementPopupIcon.transform.localScale = Vector3.one * 1.65f;
            }
            else if (ach.type2 == achievementType2.hat_turret_unlocked)
            {
                achievements.achievementPopupIcon.transform.localScale = Vector3.one * 1.65f;
            }
            else if (ach.type2 == achievementType2.hat_heli_unlocked)
            {
                achievements.achievementPopupIcon.transform.localScale = Vector3.one * 1.65f;
            }
            else if (ach.type2 == achievementType2.hat_rivergod_unlocked)
            {
                achievements.achievementPopupIcon.transform.localScale = Vector3.one * 1.65f;
            }

            // Restarting at 0 makes show wait for the finger to lift, so a touch still held from
            // gameplay cannot count as a tap on the new popup.
            subState = 0;
        }
        else if (state == popupState.show)
        {
            if (subState == 0)
            {
                if (!control.isTouching())
                {
                    subState = 1;
                }
            }
            else if(subState == 1)
            {
                // Only the newVersion popup reacts to a tap, by opening the link below. Setting
                // subState back to 0 requires a release before the link can be opened again, so
                // one press opens it once.
                if (achievements.achievementPopupBackdrop.clicked())
                {
                    if (ach.type2 == achievementType2.newVersion)
                    {
                        string url = "https://play.google.com/store/apps/details?id=com.quanolix.junglemoose";
                        Application.OpenURL(url);
                        subState = 0;
                    }
                }
            }


            Vector3 popupPos = achievements.achievementPopupObj.transform.localPosition;
            popupPos.y = 0f;
            // Moves a deltaTime*5 fraction of the remaining distance each frame, which at 60 fps
            // is about 8 percent. Vector3.Lerp clamps t to 1, so a long frame just snaps the popup
            // into place.
            achievements.achievementPopupObj.transform.localPosition = Vector3.Lerp(
                achievements.achievementPopupObj.transform.localPosition, popupPos, deltaTime * 5f);

            // The check runs before the increment, so the popup closes on the first frame after
            // the accumulated time exceeds waitTime.
            if (ach.timeElapsed > ach.waitTime)
            {
                state = popupState.close;

                playAudio.playGUI(playAudio.thisScript.slide_up_small, 0.85f);
            }

            ach.timeElapsed += deltaTime;
        }
        else if (state == popupState.close)
        {
            Vector3 popupPos = achievements.achievementPopupObj.transform.localPosition;
            popupPos.y = 0.5f;
            achievements.achievementPopupObj.transform.localPosition = Vector3.Lerp(
                achievements.achievementPopupObj.transform.localPosition, popupPos, deltaTime * 5f);

            // The lerp only approaches 0.5 and never reaches it exactly, so 0.45 counts as
            // off-screen. RemoveAt(0) assumes this entry is the front of the queue, which holds
            // because updatePopup updates only index 0.
            if (achievements.achievementPopupObj.transform.localPosition.y >= 0.45f)
            {
                achievements.achievementPopupObj.go.SetActive(false);
                achievements.achievementPopups.RemoveAt(0);
            }
        }


        // Measured at the end of the call, so each branch above uses the previous frame's
        // duration.
        deltaTime = Time.realtimeSinceStartup - lastTime;
        lastTime = Time.realtimeSinceStartup;
        
    }
}


/// <summary>
/// Static home for the achievement catalogs, the per-run counters, the popup queues and the
/// achievements menu. Almost everything is static, and only thisScript is tied to a scene instance
/// through Awake.
/// </summary>
public class achievements : MonoBehaviour
{
    //common
    public Texture2D[] difficultyPopupImgs;
    public static achievements thisScript;
    /// <summary>
    /// Order of entries here is the menu order, and achievementsInx indexes into this list.
    /// </summary>
    public static List<achievement> achievementList = new List<achievement>();
    /// <summary>
    /// Entries shown only as popups. They are created with type none, so the bit-mask checks and
    /// isShowingAchievement ignore them.
    /// </summary>
    public static List<achievement> miscAchievementList = new List<achievement>();

    public static List<popup> popupList = new List<popup>();
    /// <summary>
    /// First-in, first-out queue. Only index 0 is animated, and each entry removes itself when its
    /// close phase finishes.
    /// </summary>
    public static List<achievementEarned> achievementPopups = new List<achievementEarned>();
    /// <summary>
    /// Served only while the achievement queue is empty, so achievement popups take priority.
    /// </summary>
    public static List<popup> difficultyPopups = new List<popup>();
    public static Transform achievementsImgsRoot;
    public static GUITexture difficultyBar;
    public static GUIItem difficultyText;
    public static GUIItem difficultyName;
    public static GUIItem achievements_exit;
    public static popup activePopup;

    public static GUIItem achievementPopupObj;
    public static GUIItem achievementPopupIcon;
    public static GUIItem achievementPopupText;
    public static GUIItem achievementPopupTextParent;
    public static GUIItem achievementPopupBackdrop;

    /// <summary>
    /// xVal is the drag offset accumulated since the current drag started. touchVecX is the
    /// per-frame horizontal velocity as a fraction of screen width.
    /// </summary>
    public static float xVal;
    /// <summary>
    /// Root position captured at the start of a drag. moveBar offsets from this position instead of
    /// from the current one, so the drag does not compound.
    /// </summary>
    public static Vector3 achievementsStartPos;
    public static Vector2 touchVec;
    public static float touchVecX;
    
    /// <summary>
    /// Counters for the current run. resetGame clears them, and the register methods update them.
    /// </summary>
    public static int comboCount;
    public static int missCount;
    public static int biteCount;
    public static int hitCount;
    public static int streakCount;
    public static bool frenzy;
    public static int frenzyHitCount;
    public static bool finished;
    public static bool gameOver;

    //options
    public static int achievementsInx = 0;
    /// <summary>
    /// Filled by setup with every achievement image followed by the name text, the description text
    /// and the exit button. The menu scales these items in and out together.
    /// </summary>
    public static List<GUIItem> elementArr = new List<GUIItem>();
    
    /// <summary>
    /// These thresholds serve both the checks in achievementCheck and the description strings built
    /// in setup. Changing one here changes both, provided the change happens before setup runs.
    /// </summary>
    public static int total_kills_tier1 = 1000;
    public static int total_kills_tier2 = 5000;
    public static int total_kills_tier3 = 25000;
    public static int score_tier1 = 1000000;
    public static int score_tier2 = 5000000;
    public static int score_tier3 = 10000000;
    public static int score_tier4 = 25000000;
    public static int score_tier5 = 50000000;
    public static int kill_streak1 = 5;
    public static int kill_streak2 = 10;
    public static int kill_streak3 = 15;
    public static int kill_streak4 = 20;
    public static int kill_streak5 = 30;
    public static Vector2 touchVecStart;

    /// <summary>
    /// Returns true while any queued popup comes from achievementList. Hat-unlock and other misc
    /// popups have type none, so they do not count.
    /// </summary>
    public static bool isShowingAchievement()
    {
        for(int i=0; i<achievementPopups.Count; i++)
        {
            if (achievementPopups[i].ach.type != achievementType.none)
            {
                return true;
            }
        }
        return false;
    }

    public void Awake()
    {
        thisScript = this;
    }

    /// <summary>
    /// The "n0" format adds group separators and no decimals, for example 1000000 becomes 1,000,000
    /// under a culture that groups with commas. The separator follows the current culture.
    /// </summary>
    public static string addCommas(int val)
    {
        return val.ToString("n0");
    }


    /// <summary>
    /// Builds both catalogs and looks up the GUI objects. It must be called once before any check,
    /// popup or menu code runs, and calling it again would add every entry a second time.
    /// </summary>
    public static void setup()
    {
        achievementList.Add(new achievement("Beginner's Luck", "Get the apple", achievementType.hat_big,  achievementType2.none, "_GUI_achieve_apple"));
        achievementList.Add(new achievement("Minesweeper", "Get the mango", achievementType.hat_magnet, achievementType2.none, "_GUI_achieve_mango"));
        achievementList.Add(new achievement("Freshly Squeezed", "Get the orange", achievementType.hat_med, achievementType2.none, "_GUI_achieve_orange"));
        achievementList.Add(new achievement("Time Keeper", "Get the pear", achievementType.hat_clock, achievementType2.none, "_GUI_achieve_pear"));
        achievementList.Add(new achievement("Heavy Lifter", "Get the melon", achievementType.hat_time, achievementType2.none, "_GUI_achieve_melon"));
        achievementList.Add(new achievement("Sour Power", "Get the lemon", achievementType.hat_small, achievementType2.none, "_GUI_achieve_lemon"));
        achievementList.Add(new achievement("Slice n' Dice", "Get the kiwi", achievementType.hat_heli, achievementType2.none,"_GUI_achieve_kiwi"));
        achievementList.Add(new achievement("Sharp Shooter", "Get the cantaloupe", achievementType.hat_turret, achievementType2.none,"_GUI_achieve_cantaloupe"));
        achievementList.Add(new achievement("God of the River", "Get the durian", achievementType.hat_rivergod, achievementType2.none,"_GUI_achieve_durian"));

        achievementList.Add(new achievement("You want fries with that?", "Get 5 combos before being bitten", achievementType.five_combos, achievementType2.none, "_GUI_achieve_combos"));
        achievementList.Add(new achievement("Two for one",     "Cross the river with 20+ combos", achievementType.more_than_20_combos, achievementType2.none, "_GUI_achieve_two_for_one"));
        achievementList.Add(new achievement("Safe swim",       "Cross the river with no bites", achievementType.no_bites, achievementType2.none, "_GUI_achieve_safe_swim"));
        achievementList.Add(new achievement("Maniac",          "Cross the river with 200+ hits", achievementType.more_than_200_kills, achievementType2.none, "_GUI_achieve_maniac"));
        achievementList.Add(new achievement("Under budget",    "Cross the river with less than 40 hits", achievementType.less_than_40_kills, achievementType2.none, "_GUI_achieve_under_budget"));
        achievementList.Add(new achievement("Trigger finger",  "Get 25+ hits after a frenzy begins", achievementType.frenzy_25_hits, achievementType2.none, "_GUI_achieve_trigger_finger"));
        achievementList.Add(new achievement("Crime scene",     "Get a total of " + addCommas(total_kills_tier1) + "+ kills for any hat", achievementType.total_kills_tier1, achievementType2.none, "_GUI_achieve_total_kills_tier1"));
        achievementList.Add(new achievement("Massacre",        "Get a total of " + addCommas(total_kills_tier2) + "+ kills for any hat", achievementType.total_kills_tier2, achievementType2.none, "_GUI_achieve_total_kills_tier2"));
        achievementList.Add(new achievement("Genocide",        "Get a total of " + addCommas(total_kills_tier3) + "+ kills for any hat", achievementType.total_kills_tier3, achievementType2.none, "_GUI_achieve_total_kills_tier3"));
        achievementList.Add(new achievement("Fish Kabob",      "Get a " + kill_streak1.ToString() + " kill streak without being bitten", achievementType.kill_streak1, achievementType2.none, "_GUI_achieve_kill_streak1"));
        achievementList.Add(new achievement("Lucky shots",     "Get a " + kill_streak2.ToString() + " kill streak without being bitten", achievementType.kill_streak2, achievementType2.none, "_GUI_achieve_kill_streak2"));
        achievementList.Add(new achievement("Advanced ballistics", "Get a " + kill_streak3.ToString() + " kill streak without being bitten", achievementType.kill_streak3, achievementType2.none, "_GUI_achieve_kill_streak3"));
        achievementList.Add(new achievement("Cheat code",      "Get a " + kill_streak4.ToString() + " kill streak without being bitten", achievementType.kill_streak4, achievementType2.none, "_GUI_achieve_kill_streak4"));
        achievementList.Add(new achievement("Aim bot",         "Get a " + kill_streak5.ToString() + " kill streak without being bitten", achievementType.kill_streak5, achievementType2.none, "_GUI_achieve_kill_streak5"));
        achievementList.Add(new achievement("Divine Powers",   "Cross the river with no misses", achievementType.no_misses, achievementType2.none, "_GUI_achieve_divine_powers"));
        
        achievementList.Add(new achievement("Thumbs Up", "Get a score of " + addCommas(score_tier1) + " or more", achievementType.score_tier1, achievementType2.none, "_GUI_achieve_score_tier1"));
        achievementList.Add(new achievement("Gold Star", "Get a score of " + addCommas(score_tier2) + " or more", achievementType.score_tier2, achievementType2.none, "_GUI_achieve_score_tier2"));
        achievementList.Add(new achievement("Prize Winner", "Get a score of " + addCommas(score_tier3) + " or more", achievementType.score_tier3, achievementType2.none, "_GUI_achieve_score_tier3"));
        achievementList.Add(new achievement("Fish Fiend", "Get a score of " + addCommas(score_tier4) + " or more", achievementType.score_tier4, achievementType2.none, "_GUI_achieve_score_tier4"));
        achievementList.Add(new achievement("Moose Master", "Get a score of " + addCommas(score_tier5) + " or more", achievementType.score_tier5, achievementType2.none, "_GUI_achieve_score_tier5"));
        
        // Hat names come from difficulty.nameStrings and fill the name slot. The shared "New hat
        // unlocked:" text goes in the description slot.
        miscAchievementList.Add(new achievement(difficulty.nameStrings(hatType.magnet), "New hat unlocked:", achievementType.none, achievementType2.hat_magnet_unlocked, "_GUI_hat_magnet"));
        miscAchievementList.Add(new achievement(difficulty.nameStrings(hatType.clock), "New hat unlocked:", achievementType.none, achievementType2.hat_clock_unlocked, "_GUI_hat_clock"));
        miscAchievementList.Add(new achievement(difficulty.nameStrings(hatType.time), "New hat unlocked:", achievementType.none, achievementType2.hat_time_unlocked, "_GUI_hat_time"));
        miscAchievementList.Add(new achievement(difficulty.nameStrings(hatType.med), "New hat unlocked:", achievementType.none, achievementType2.hat_med_unlocked, "_GUI_hat_med"));
        miscAchievementList.Add(new achievement(difficulty.nameStrings(hatType.small), "New hat unlocked:", achievementType.none, achievementType2.hat_small_unlocked, "_GUI_hat_sm"));
        miscAchievementList.Add(new achievement(difficulty.nameStrings(hatType.heli), "New hat unlocked:", achievementType.none, achievementType2.hat_heli_unlocked, "_GUI_hat_heli"));
        miscAchievementList.Add(new achievement(difficulty.nameStrings(hatType.turret), "New hat unlocked:", achievementType.none, achievementType2.hat_turret_unlocked, "_GUI_hat_turret"));
        miscAchievementList.Add(new achievement(difficulty.nameStrings(hatType.rivergod), "New hat unlocked:", achievementType.none, achievementType2.hat_rivergod_unlocked, "_GUI_hat_rivergod"));
        
        // GameObject.Find returns only active objects, so these objects must be active when setup
        // runs. That is also why the popup is deactivated only after all the lookups.
        achievementPopupObj = new GUIItem(GameObject.Find("_GUI_achievements_popup"));
        achievementPopupIcon = new GUIItem(GameObject.Find("_GUI_achievements_popup_icon"));
        achievementPopupText = new GUIItem(GameObject.Find("_GUI_achievements_popup_name"));
        achievementPopupTextParent = new GUIItem(GameObject.Find("_GUI_achievements_popup_nameparent"));
        achievementPopupBackdrop = new GUIItem(GameObject.Find("_GUI_achievements_popup_backdrop"));
        achievementPopupObj.setChildren(true);
        achievementPopupObj.go.SetActive(false);

        difficultyBar = GameObject.Find("_GUI_difficulty_backdrop").guiTexture;
        difficultyText = new GUIItem(GameObject.Find("_GUI_difficulty_list_text"));
        difficultyName = new GUIItem(GameObject.Find("_GUI_difficulty_list_name"));
        achievements_exit = new GUIItem(GameObject.Find("_GUI_difficulty_exit"));
        achievementsImgsRoot = GameObject.Find("_GUI_achievements_list").transform;
        // The menu backdrop starts hidden, and the menu's none state enables it.
        difficultyBar.enabled = false;

        // Images are added first, so elementArr indexes 0 to achievementList.Count-1 line up with
        // achievementList.
        for (int i = 0; i < achievementList.Count; i++)
        {
            elementArr.Add(achievementList[i].img);
        }
        elementArr.Add(difficultyName);
        elementArr.Add(difficultyText);
        elementArr.Add(achievements_exit);

    }


    //main game registration functions that increment achievement counters...
    public static void resetGame()
    {
        comboCount = 0;
        missCount = 0;
        biteCount = 0;
        hitCount = 0;
        frenzyHitCount = 0;
        streakCount = 0;
        frenzy = false;
        finished = false;
        gameOver = false;
    }
    /// <summary>
    /// Every hit extends the streak, and hits count toward frenzyHitCount only after registerFrenzy
    /// in this run. Each register method checks immediately, so unlocks can happen mid-run.
    /// </summary>
    public static void registerHit()
    {
        hitCount++;
        streakCount++;
        if(frenzy)
        {
            frenzyHitCount++;
        }
        achievementCheck();
    }
    public static void registerCombo()
    {
        comboCount++;
        achievementCheck();
    }
    /// <summary>
    /// A bite ends the kill streak. The bite count also blocks the five-combo and no-bite
    /// achievements.
    /// </summary>
    public static void registerBite()
    {
        biteCount++;
        streakCount = 0;
        achievementCheck();
    }
    /// <summary>
    /// A miss ends the kill streak and blocks the no-miss achievement.
    /// </summary>
    public static void registerMiss()
    {
        missCount++;
        streakCount = 0;
        achievementCheck();
    }
    /// <summary>
    /// Sets gameOver only, so the finish-only block in achievementCheck is skipped.
    /// </summary>
    public static void registerLoss()
    {
        gameOver = true;
        achievementCheck();
    }
    /// <summary>
    /// Both flags must be set for the finish block to run. That block clears them again afterwards.
    /// </summary>
    public static void registerFinish()
    {
        finished = true;
        gameOver = true;
        achievementCheck();
    }
    public static void registerFrenzy()
    {
        frenzy = true;
        achievementCheck();
    }
    /// <summary>
    /// Re-evaluates every condition on each call, so the same unlock call can repeat across many
    /// hits. Runs with the practice hat are excluded entirely.
    /// </summary>
    public static void achievementCheck()
    {
        if (moose.currentHat.type == hatType.practice) return;

        //check for achievements! 
        if (biteCount <= 0 && comboCount >= 5)
        {
            saveData.unlockAchievement(achievementType.five_combos);
        }

        if (frenzyHitCount >= 25)
        {
            saveData.unlockAchievement(achievementType.frenzy_25_hits);
        }

        // Reads the saved kill total for the current difficulty's hat slot. The tiers are nested,
        // so a total of 6000 unlocks tier 1 and tier 2 in the same call.
        int total = saveData.data.hatScores[saveData.getArrInx(difficulty.getDifficultyInx())].totalKills;
        if (total >= total_kills_tier1)
        {
            saveData.unlockAchievement(achievementType.total_kills_tier1);
            if (total >= total_kills_tier2)
            {
                saveData.unlockAchievement(achievementType.total_kills_tier2);
                if (total >= total_kills_tier3)
                {
                    saveData.unlockAchievement(achievementType.total_kills_tier3);
                }
            }
        }

        // Streak achievements are checked only before a frenzy starts, and the frenzy flag stays
        // set until resetGame. For example, a streak of 12 unlocks kill_streak1 and kill_streak2.
        if (!frenzy)
        {
            if (streakCount >= kill_streak1)
            {
                saveData.unlockAchievement(achievementType.kill_streak1);
                if (streakCount >= kill_streak2)
                {
                    saveData.unlockAchievement(achievementType.kill_streak2);
                    if (streakCount >= kill_streak3)
                    {
                        saveData.unlockAchievement(achievementType.kill_streak3);
                        if (streakCount >= kill_streak4)
                        {
                            saveData.unlockAchievement(achievementType.kill_streak4);
                            if (streakCount >= kill_streak5)
                            {
                                saveData.unlockAchievement(achievementType.kill_streak5);
                            }
                        }
                    }
                }
            }
        }

        // Runs once per finish, because both flags are cleared at the end of the block.
        if(gameOver && finished)
        {
            //finished the game! Unlock the next hat.
            hatType h = hatType.big;
            // A hat is unlocked only when the current difficulty index is below
            // difficultyImgs.Count - 2. The unlocked hat is the hats.hatList entry one index
            // higher.
            if (difficulty.getDifficultyInx() < difficulty.difficultyImgs.Count - 2)
            {
                saveData.unlockHat(hats.hatList[difficulty.getDifficultyInx() + 1].type, ref h);
            }

            //unlock hat achievements
            if ((h & hatType.magnet) > 0)
            {
                achievementPopup(achievementType2.hat_magnet_unlocked);
            }
            if ((h & hatType.clock) > 0)
            {
                achievementPopup(achievementType2.hat_clock_unlocked);
            }
            if ((h & hatType.time) > 0)
            {
                achievementPopup(achievementType2.hat_time_unlocked);
            }
            if ((h & hatType.med) > 0)
            {
                achievementPopup(achievementType2.hat_med_unlocked);
            }
            if ((h & hatType.small) > 0)
            {
                achievementPopup(achievementType2.hat_small_unlocked);
            }
            if ((h & hatType.heli) > 0)
            {
                achievementPopup(achievementType2.hat_heli_unlocked);
            }
            if ((h & hatType.turret) > 0)
            {
                achievementPopup(achievementType2.hat_turret_unlocked);
            }
            if ((h & hatType.rivergod) > 0)
            {
                achievementPopup(achievementType2.hat_rivergod_unlocked);
            }



            //unlock specific achievements for winning with hats....
            if (moose.currentHat.type == hatType.big)
            {
                saveData.unlockAchievement(achievementType.hat_big);
            }
            else if (moose.currentHat.type == hatType.magnet)
            {
                saveData.unlockAchievement(achievementType.hat_magnet);
            }
            else if (moose.currentHat.type == hatType.med)
            {
                saveData.unlockAchievement(achievementType.hat_med);
            }
            else if (moose.currentHat.type == hatType.clock)
            {
                saveData.unlockAchievement(achievementType.hat_clock);
            }
            else if (moose.currentHat.type == hatType.time)
            {
                saveData.unlockAchievement(achievementType.hat_time);
            }
            else if (moose.currentHat.type == hatType.small)
            {
                saveData.unlockAchievement(achievementType.hat_small);
            }
            else if (moose.currentHat.type == hatType.heli)
            {
                saveData.unlockAchievement(achievementType.hat_heli);
            }
            else if (moose.currentHat.type == hatType.turret)
            {
                saveData.unlockAchievement(achievementType.hat_turret);
            } 
            else if(moose.currentHat.type == hatType.rivergod)
            {
                saveData.unlockAchievement(achievementType.hat_rivergod);
            }



            // These two are exclusive because of the else-if. For example, 150 hits earns neither,
            // 30 hits earns under budget, and 200 or more earns maniac.
            if (hitCount >= 200)
            {
                saveData.unlockAchievement(achievementType.more_than_200_kills);
            }
            else if (hitCount < 40)
            {
                saveData.unlockAchievement(achievementType.less_than_40_kills);
            }


            if (missCount <= 0)
            {
                saveData.unlockAchievement(achievementType.no_misses);
            }


            if (biteCount <= 0)
            {
                saveData.unlockAchievement(achievementType.no_bites);
            }


            if (comboCount >= 20)
            {
                saveData.unlockAchievement(achievementType.more_than_20_combos);
            }

            // Clearing both flags stops later checks in the same run from granting the finish
            // achievements or hat unlocks again.
            finished = false;
            gameOver = false;
        }
        

        
        
        // Score is recomputed on every check, including mid-run, and the tiers are nested in the
        // same way as the kill tiers.
        int score = scoreCounter.calcScore();
        if (score >= score_tier1)
        {
            saveData.unlockAchievement(achievementType.score_tier1);
            if (score >= score_tier2)
            {
                saveData.unlockAchievement(achievementType.score_tier2);
                if (score >= score_tier3)
                {
                    saveData.unlockAchievement(achievementType.score_tier3);
                    if (score >= score_tier4)
                    {
                        saveData.unlockAchievement(achievementType.score_tier4);
                        if (score >= score_tier5)
                        {
                            saveData.unlockAchievement(achievementType.score_tier5);
                        }
                    }
                }
            }
        }
        
        
        
    }


    /// <summary>
    /// Called each frame. At most one popup animates at a time: the front achievement popup if
    /// there is one, otherwise the front difficulty popup.
    /// </summary>
    public static void updatePopup()
    {
        if (achievementPopups.Count > 0)
        {
            achievementPopups[0].update();
        }
        else if (difficultyPopups.Count > 0)
        {
            difficultyPopups[0].update();
        }
    }
    /// <summary>
    /// Only queues the entry. Nothing is shown until updatePopup reaches it at the front of the
    /// queue.
    /// </summary>
    public static void achievementPopup(achievementType t)
    {
        achievementPopups.Add(new achievementEarned(t));
    }
    public static void achievementPopup(achievementType2 t)
    {
        achievementPopups.Add(new achievementEarned(t));
    }




    /// <summary>
    /// Menu state machine read by update. Setting it back to none before the next opening reruns
    /// the opening setup.
    /// </summary>
    public static achievementState state = achievementState.none;
    /// <summary>
    /// initSound arms a single delayed sound when the menu opens, and initSoundTime counts the time
    /// since opening.
    /// </summary>
    public static float initSoundTime = 0f;
    public static bool initSound = false;
    /// <summary>
    /// Fills the name and description texts for achievementsInx. An entry counts as unlocked when
    /// its type's bits are set in saveData.data.achievementsUnlocked, so achievementType values act
    /// as bit flags. Locked entries get a trailing marker and different colors. Both texts are set
    /// to scale zero so that update grows them back to origScale.
    /// </summary>
    public static void showAchievement(bool playSound)
    {
        //did I unlock this one yet???
        if ((saveData.data.achievementsUnlocked & achievementList[achievementsInx].type) > 0)
        {
            difficultyName.guiText.text = achievementList[achievementsInx].name;
            difficultyName.guiText.color = new Color(1f, 0.78431373f, 0.19607843f, 1f);

            difficultyText.guiText.text = achievementList[achievementsInx].desc;
            difficultyText.guiText.color = Color.white;

            difficultyText.transform.localScale = Vector3.zero;
            difficultyName.transform.localScale = Vector3.zero;
            if (playSound)
            {
                playAudio.playGUI(playAudio.thisScript.hat_unlocked);
            }
        }
        else
        {
            difficultyName.guiText.text = achievementList[achievementsInx].name + "  •";
            difficultyName.guiText.color = new Color(1f, 0.2745098f, 0.2745098f, 1f);

            difficultyText.guiText.text = achievementList[achievementsInx].desc;
            difficultyText.guiText.color = new Color(0.9411765f, 0.2745098f, 0.2745098f, 1f);

            difficultyText.transform.localScale = Vector3.zero;
            difficultyName.transform.localScale = Vector3.zero;
            if (playSound)
            {
                playAudio.playGUI(playAudio.thisScript.hat_locked);
            }
        }
    }
    /// <summary>
    /// Adds the current velocity to the drag offset, selects the image nearest the horizontal
    /// center, and moves the list root. The nearest image is measured from positions before this
    /// frame's move, so the selection lags the move by one frame.
    /// </summary>
    public static void moveBar()
    {
        xVal += touchVecX;

        float closestDist = 10000f;
        int newInx = achievementsInx;
        for (int i = 0; i < achievementList.Count; i++)
        {
            // Measures each image's world x from 0.5, the horizontal middle when GUI positions are
            // in 0 to 1 viewport units.
            float localDist = achievementList[i].img.transform.position.x;
            localDist -= 0.5f;

            if(Mathf.Abs(localDist) < closestDist)
            {
                closestDist = Mathf.Abs(localDist);
                newInx = i;
            }
        }
        int correctedNewInx = Mathf.Max(0, Mathf.Min(achievementList.Count - 1, newInx));
        // Text refresh and the click sound happen only when the selection actually changes, not on
        // every frame of a drag.
        if (achievementsInx != correctedNewInx)
        {
            achievementsInx = correctedNewInx;
            showAchievement(true);
        }

        Vector3 pos = achievementsImgsRoot.localPosition;

        // Scales the drag by 1 minus half the root's world scale. For example, a lossyScale.x of
        // 0.5 gives 0.75, so an xVal of 0.2 moves the root 0.15.
        pos.x = achievementsStartPos.x + (xVal * (1f - achievementsImgsRoot.lossyScale.x / 2f));
        achievementsImgsRoot.localPosition = pos;
    }


    /// <summary>
    /// Called each frame while the menu is open. The shared tweens run in every state except close,
    /// and then one state branch runs.
    /// </summary>
    public static void update()
    {
        if (state != achievementState.close)
        {
            // Plays the opening sound once, about 0.05 seconds after the none state arms it.
            if (initSoundTime > 0.05 && initSound == true)
            {
                playAudio.playGUI(playAudio.thisScript.hat_unlocked);
                initSound = false;
            }
            initSoundTime += Time.deltaTime;

            //if I'm not holding the image, tween into the achievement I selected...
            if (!control.isTouching())
            {
                Vector3 pos = achievementsImgsRoot.localPosition;
                pos.x = -achievementList[achievementsInx].img.transform.localPosition.x * achievementsImgsRoot.localScale.x;
                achievementsImgsRoot.localPosition = Vector3.Lerp(achievementsImgsRoot.localPosition, pos, Time.deltaTime * 5f);
            }

            //tween text into place....
            difficultyText.transform.localScale = Vector3.Lerp(difficultyText.transform.localScale, difficultyText.origScale, Time.deltaTime * 15f);
            difficultyName.transform.localScale = Vector3.Lerp(difficultyName.transform.localScale, difficultyName.origScale, Time.deltaTime * 15f);

            //grab all the colors and tween into place... 
            for (int i = 0; i < achievementList.Count; i++)
            {
                if (i == achievementsInx)
                {
                    if ((saveData.data.achievementsUnlocked & achievementList[i].type) > 0)
                    {
                        achievementList[i].img.guiTexture.color = Color.Lerp(achievementList[i].img.guiTexture.color, Color.white * 0.5f, Time.deltaTime * 10f);
                    }
                    else
                    {
                        achievementList[i].img.guiTexture.color = Color.Lerp(achievementList[i].img.guiTexture.color, new Color(0.39215687f, 0.09803922f, 0.09803922f, 0.4509804f), Time.deltaTime * 10f);
                    }
                }
                else
                {
                    if ((saveData.data.achievementsUnlocked & achievementList[i].type) > 0)
                    {
                        achievementList[i].img.guiTexture.color = Color.Lerp(achievementList[i].img.guiTexture.color, new Color(0.29411766f, 0.29411766f, 0.29411766f, 0.19607843f), Time.deltaTime * 10f);
                    }
                    else
                    {
                        achievementList[i].img.guiTexture.color = Color.Lerp(achievementList[i].img.guiTexture.color, new Color(0f, 0f, 0f, 0.19607843f), Time.deltaTime * 10f);
                    }
                }
            }
            difficultyBar.color = Color.Lerp(difficultyBar.color, new Color(0.03137255f, 0.11764706f, 0.1764706f, 1f), Time.deltaTime * 10f);

            // Elements start growing only after the backdrop's alpha passes this threshold, so the
            // bar fades in before its contents appear.
            if (difficultyBar.color.a > 0.31372549f)
            {
                //tween the scale in....
                for (int i = 0; i < elementArr.Count; i++)
                {
                    elementArr[i].transform.localScale = Vector3.Lerp(elementArr[i].transform.localScale, elementArr[i].origScale, Time.deltaTime * 15f);
                }
            }
        }
        
        // Opening setup: shows the transparent backdrop, sets every element active at scale zero,
        // fills the texts without a sound, and arms the delayed opening sound.
        if (state == achievementState.none)
        {
            difficultyBar.enabled = true;
            difficultyBar.color = Color.black * 0f;

            for (int i = 0; i < elementArr.Count; i++)
            {
                elementArr[i].set(true);
                elementArr[i].transform.localScale = Vector3.zero;
            }
            showAchievement(false);
            state = achievementState.init;

            initSound = true;
            initSoundTime = 0f;
        }
        else if (state == achievementState.init)
        {
            // Moves on after one frame, so the shared tweens run once before input handling
            // begins.
            state = achievementState.waitForNoInput;
        }

        else if (state == achievementState.waitForNoInput)
        {
            if (!control.isTouching())
            {
                state = achievementState.waitForInput;
            }
        }
        else if (state == achievementState.waitForInput)
        {
            // The touchingItems list is cleared and given only the exit button, so the hit test
            // can report escape or exit. A touch above 40 percent of Screen.height also closes the
            // menu. Any other touch starts a drag from the current root position, with the offset
            // and velocity reset to zero.
            if (control.isTouching() || control.escaped())
            {
                //close
                GUIItem.touchingItems.Clear();
                GUIItem.touchingItems.Add(achievements_exit);
                GUIItem item = GUIItem.touchingItem();
                if(item == GUIItem.escape || item == achievements_exit || control.touchPosition().y > Screen.height * 0.4f)
                {
                    state = achievementState.close;
                    playAudio.playGUI(playAudio.thisScript.menu_close);
                }
                else
                {
                    touchVecStart = control.touchPosition();
                    state = achievementState.slideBar;

                    xVal = 0f;
                    touchVecX = 0f;
                    achievementsStartPos = achievementsImgsRoot.localPosition;
                }
            }
        }
        else if (state == achievementState.tossBar)
        {
            touchVecX *= 0.975f;

            if (control.isTouching() || Mathf.Abs(touchVecX) < 0.001f || (achievementsInx <= 0 && touchVecX > 0) || (achievementsInx >= achievementList.Count - 1 && touchVecX < 0))
            {
                state = achievementState.waitForInput;
            }
            else
            {
                moveBar();
            }
        }
        else if (state == achievementState.slideBar)
        {
            // On release, a nonzero velocity is clamped to plus or minus 0.075 and continues as a
            // toss, and otherwise the menu returns to waiting.
            if (!control.isTouching())
            {
                if (Mathf.Abs(touchVecX) > 0.001f)
                {
                    touchVecX = Mathf.Clamp(touchVecX, -0.075f, 0.075f);
                    state = achievementState.tossBar;
                }
                else
                {
                    state = achievementState.waitForInput;
                }
            }
            else
            {
                // The drag delta is taken per frame and divided by Screen.width. It is then
                // smoothed into touchVecX at a rate of 25 per second, which keeps jitter out of
                // the toss speed.
                if (control.touchPhase() != TouchPhase.Ended)
                {
                    touchVec = control.touchPosition() - touchVecStart;
                    touchVecStart = control.touchPosition();

                    touchVecX = Mathf.Lerp(touchVecX, touchVec.x / Screen.width, Time.deltaTime * 25f);
                }
                moveBar();
            }
        }
        else if (state == achievementState.close)
        {
            //close bar...
            for (int i = 0; i < elementArr.Count; i++)
            {
                elementArr[i].transform.localScale = Vector3.Lerp(elementArr[i].transform.localScale, Vector3.zero, Time.deltaTime * 10f);
            }
            difficultyBar.color = Color.Lerp(difficultyBar.color, Color.black * 0f, Time.deltaTime * 10f);

            if (difficultyBar.color.a < 0.25)
            {
                difficultyBar.enabled = false;
                for (int i = 0; i < elementArr.Count; i++)
                {
                    elementArr[i].set(false);
                }
                _setup.state = setupState.waitForNoInput;
            }
        }
    }
}
