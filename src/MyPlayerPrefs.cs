/*
 * Saves each string preference right after setting it.
 */
using UnityEngine;

public static class MyPlayerPrefs
{
	public static void SetString (string key, string value)
	{
		PlayerPrefs.SetString (key, value);
		PlayerPrefs.Save ();
	}
}
