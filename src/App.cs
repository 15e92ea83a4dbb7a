/*
 * Holds the loader's shared statics and, as the App component, starts GameLoaderControl from
 * Start. Each OnGUI pass draws the loading message over the whole screen and then any handlers
 * added to OnGUIEvent2, such as AppLoader's retry button.
 */
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// 程序入口: 启动 GameLoader, 显示加载信息
/// </summary>
public class App : MonoBehaviour
{
	public static App main;
	public static string DefaultLoadingMessage;
	public static Sdk sdk = new Sdk ();
	public static AppConfig config = new AppConfig ();
	public static event Action OnGUIEvent2;
	public static bool is_test_169;

	public static string GetLocalSavePath ()
	{
		return Directory.CreateDirectory (Application.persistentDataPath).FullName;
	}

	void Awake ()
	{
		// Task.Start runs coroutines on main, so main must be set here before any Task starts.
		main = this;
	}

	void Start ()
	{
		new GameLoaderControl ().StartGame ();
	}

	void OnGUI ()
	{
		GUI.Label (new Rect (0f, 0f, Screen.width, Screen.height), DefaultLoadingMessage);
		if (OnGUIEvent2 != null) {
			OnGUIEvent2 ();
		}
	}
}

public class AppConfig
{
	// 画质: 1 高, 2 低
	public int tex_quality = 1;
	// 编辑器中使用本地的 GameBase.dll
	public bool _use_local_dll_base;
}
