/*
 * Draws rows of immediate-mode buttons or toggles. RowRect sizes a row from the count, width and
 * gap and places it in border through AlignRect, and each control then sits width + gap further
 * right.
 */
using UnityEngine;

public partial class GameLoaderControl
{
	// 居中画一行按钮, 返回点击的序号, 没有点击返回 -1
	static int DrawButtonList (Rect border, float y, string[] names, int width, int height, int gap, out Rect rc)
	{
		rc = RowRect (border, y, names.Length, width, height, gap);
		int index = -1;
		for (int i = 0; i < names.Length; i++) {
			if (GUI.Button (new Rect (rc.x + i * (width + gap), y, width, height), names [i])) {
				index = i;
			}
		}
		return index;
	}

	// 居中画一行单选框, 返回选中的序号
	static int DrawToggleList (Rect border, float y, int sel, string[] names, int width, int height, int gap, out Rect rc)
	{
		rc = RowRect (border, y, names.Length, width, height, gap);
		int new_sel = sel;
		for (int i = 0; i < names.Length; i++) {
			// A toggle counts only when it turns on an item other than sel, so clicking the
			// selected item keeps it; if several change in one pass, the last wins.
			if (GUI.Toggle (new Rect (rc.x + i * (width + gap), y, width, height), i == sel, names [i]) && i != sel) {
				new_sel = i;
			}
		}
		return new_sel;
	}

	static Rect RowRect (Rect border, float y, int count, int width, int height, int gap)
	{
		// Three items 100 wide with gap 10 give a row 320 wide.
		Rect rc = new Rect (0f, y, count * width + (count - 1) * gap, height);
		AlignRect (border, ref rc, true, false);
		return rc;
	}
}
