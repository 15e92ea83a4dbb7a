/*
 * Holds the version-info objects and two loader helpers: a retry button that is drawn through
 * App.OnGUIEvent2 and removes itself when clicked, and the reading of an optional local_config.txt
 * that overrides Config.res_url.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public static class AppLoader
{
	public static LocalIniFile local_version_info;
	public static RemoteIniFile remote_version_info1;

	// 显示重试按钮, 点击后移除按钮并重试
	public static void ShowLoadError (Action retry)
	{
		Rect rc_btn = GUIScale.Scale (new Rect (0f, 400f, 200f, 50f));
		rc_btn.x = (Screen.width - rc_btn.width) / 2;
		Action draw_fn = null;
		draw_fn = () => {
			if (GUI.Button (rc_btn, LocalLang.GetLang ("btn_retry"))) {
				// Unsubscribing before calling retry means a retry that fails and calls
				// ShowLoadError again leaves one button, not two.
				App.OnGUIEvent2 -= draw_fn;
				retry ();
			}
		};
		App.OnGUIEvent2 += draw_fn;
	}

	// 读取本地配置 local_config.txt, 其中的 res_url 替换资源地址
	public static void LoadLocalConfig ()
	{
		string fname = Path.Combine (App.GetLocalSavePath (), "local_config.txt");
		if (!File.Exists (fname)) {
			return;
		}
		Dictionary<string, string> config = TextParser.ParseIni (File.ReadAllText (fname), null, ':', true);
		string res_url = StringDictUtils.GetString (config, "res_url", null);
		if (res_url != null) {
			Config.res_url = res_url;
			Config.is_custom_res_url = true;
		}
	}
}
