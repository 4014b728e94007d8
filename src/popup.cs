/*
 * Animates one message in the shared achievement popup panel, a state machine advanced once per
 * update call; reset returns it to init. init fills the panel and fits its text, parks it at y 0.5
 * and plays a sound; show eases it to y 0 until achievements.activePopup is another popup; close
 * eases it back, then hides it and removes this popup from list.
 */
using UnityEngine;
using System.Collections.Generic;

public class popup
{
	public popupState state;
	public string text;
	public Texture2D img;
	public List<popup> list;
	public int difficultyInx;

	/// <summary>
	/// Static, so every popup shares one clock; real time keeps the slide moving when
	/// Time.timeScale is 0.
	/// </summary>
	public static float lastTime;
	public static float deltaTime = 0;

	public popup(string _text, Texture2D _img, List<popup> _list, int inx)
	{
		text = _text;
		img = _img;
		list = _list;
		difficultyInx = inx;
	}

	public void reset()
	{
		state = popupState.init;
	}

	public void update()
	{
		if (state == popupState.init)
		{
			achievements.achievementPopupObj.go.SetActive(true);
			achievements.achievementPopupText.guiText.text = text;
			achievements.achievementPopupIcon.guiTexture.texture = img;
			achievements.achievementPopupIcon.transform.localScale = Vector3.one * 0.9f;
			achievements.achievementPopupTextParent.transform.localScale = Vector3.one;

			Rect backRect = achievements.achievementPopupBackdrop.hitBox.guiTexture.GetScreenRect();
			Rect textRect = achievements.achievementPopupText.guiText.GetScreenRect();
			// E.g. text 300 px wide on a 240 px backdrop scales the text parent to 0.8.
			if (textRect.width > backRect.width)
			{
				achievements.achievementPopupTextParent.transform.localScale = Vector3.one * (backRect.width / textRect.width);
			}

			Vector3 popupPos = achievements.achievementPopupObj.transform.localPosition;
			popupPos.y = 0.5f;
			achievements.achievementPopupObj.transform.localPosition = popupPos;

			lastTime = Time.realtimeSinceStartup;
			deltaTime = 0f;

			playAudio.playGUI(playAudio.thisScript.slide_down_small, 0.85f);
			state = popupState.show;
		}
		else if (state == popupState.show)
		{
			Vector3 popupPos = achievements.achievementPopupObj.transform.localPosition;
			popupPos.y = 0f;
			// Each frame closes deltaTime * 5 of the remaining gap, so the panel slows near the
			// target and never exactly reaches it; close therefore finishes at 0.45, not 0.5.
			achievements.achievementPopupObj.transform.localPosition = Vector3.Lerp(
				achievements.achievementPopupObj.transform.localPosition, popupPos, deltaTime * 5f);

			if (achievements.activePopup != this)
			{
				state = popupState.close;
				playAudio.playGUI(playAudio.thisScript.slide_up_small, 0.85f);
			}
		}
		else if (state == popupState.close)
		{
			Vector3 popupPos = achievements.achievementPopupObj.transform.localPosition;
			popupPos.y = 0.5f;
			achievements.achievementPopupObj.transform.localPosition = Vector3.Lerp(
				achievements.achievementPopupObj.transform.localPosition, popupPos, deltaTime * 5f);

			if (achievements.achievementPopupObj.transform.localPosition.y >= 0.45f)
			{
				achievements.achievementPopupObj.go.SetActive(false);
				list.Remove(this);
			}
		}

		// Measured last, so each step uses the previous call's gap; init resets lastTime so time
		// before the popup started is not counted.
		deltaTime = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
	}
}
