/*
 * Shared palette of static Colors built from 0–255 channel values divided by 255; for example,
 * red's red channel is 227/255 ≈ 0.89.
 */
using UnityEngine;

public class colors{
	public static Color red = new Color(227f/255f, 68f/255f, 70f/255f);
	public static Color blue = new Color(0f, 176f/255f, 193f/255f);
	public static Color green = new Color(0f, 138f/255f, 118f/255f);
	public static Color lightGreen = new Color(182f/255f, 234f/255f, 98f/255f);
	public static Color yellow = new Color(244f/255f, 209f/255f, 47f/255f);
	public static Color dullBlue = new Color(120f/255f, 170f/255f, 170f/255f);
}
