/*
 * Passes messages to Debug, formatting with string.Format only when arguments are given, so a bare
 * message may contain literal braces.
 */
using UnityEngine;

public static class Log
{
	public static void LogInfo (string format, params object[] args)
	{
		Debug.Log (Format (format, args));
	}

	public static void LogGameState (string format, params object[] args)
	{
		Debug.Log (Format (format, args));
	}

	public static void LogError (string msg)
	{
		Debug.LogError (msg);
	}

	static string Format (string format, object[] args)
	{
		return args.Length == 0 ? format : string.Format (format, args);
	}
}
