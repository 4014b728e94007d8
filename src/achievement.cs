/*
 * Data for one achievement: its two type values, an icon wrapped from the scene object named
 * imgName, and popup text with the description above the name.
 */
using UnityEngine;

public class achievement
{
	public string name;
	public string desc;
	public achievementType type;
	public achievementType2 type2;
	public GUIItem img;
	public string popuptext;
	public float waitTime = 3f;
	public float timeElapsed;

	public achievement(string _name, string _desc, achievementType t, achievementType2 t2, string imgName)
	{
		name = _name;
		desc = _desc;
		type = t;
		type2 = t2;
		img = new GUIItem(GameObject.Find(imgName));
		popuptext = desc + "\n" + name;
	}
}
