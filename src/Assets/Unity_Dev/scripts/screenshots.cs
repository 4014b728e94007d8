/*
 * Each F12 press saves a PNG named by a three-digit counter; setup restarts numbering at 001.
 */
using UnityEngine;

public class screenshots
{
	public static int count;
	
	public static void setup()
	{
		count = 0;
	}
	
	public static void update()
	{
		if ( Input.GetKeyDown(KeyCode.F12) )
		{
			count++;
			Application.CaptureScreenshot("screenshot_" + count.ToString("D3") + ".png");
		}
	}
}
