// Stand-in for the Unity engine's immediate-mode GUI. Input is a label that the host sets in
// GUI.click: a Button with that text returns true once, a Toggle with it flips.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIContent
	{
		public static GUIContent none = new GUIContent();
	}

	public static class GUI
	{
		public static string click;
		// The texts drawn in the last OnGUI pass.
		public static List<string> drawn = new List<string>();

		static bool Draw(string text)
		{
			drawn.Add(text);
			if (text != click)
				return false;
			click = null;
			return true;
		}

		public static void Box(Rect position, GUIContent content) { }
		public static void Label(Rect position, string text) => drawn.Add(text);
		public static bool Button(Rect position, string text) => Draw(text);
		public static bool Toggle(Rect position, bool value, string text) => Draw(text) != value;
	}
}
