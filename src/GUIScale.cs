/*
 * Scales sizes designed for height 640 to the screen height; at height 960, Scale (50) gives 75.
 */
using UnityEngine;

// 按屏幕高度缩放, 设计高度为 640
public static class GUIScale
{
	public static int Scale (int v)
	{
		return Mathf.RoundToInt (v * Screen.height / 640f);
	}

	public static Rect Scale (Rect rc)
	{
		float s = Screen.height / 640f;
		return new Rect (rc.x * s, rc.y * s, rc.width * s, rc.height * s);
	}
}
