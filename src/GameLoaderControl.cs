/*
 * Drives game startup from start to finish. It first fetches the platform list from the address
 * given by the SDK, falling back to a second address if one is set. It then enters the only
 * platform directly, or shows an IMGUI menu where the user picks a platform, texture quality and
 * language. After that it loads the platform config, checks the local version against the oldest
 * allowed, and gets the GameBase assembly from a local editor dll, a cached file or a download.
 * Finally it starts the BaseMain type found by reflection as an IGamePlugin. The model and static
 * App, Config and BuilderConfig settings carry state between steps, and load failures pass
 * StartGame to AppLoader.ShowLoadError so a retry restarts the whole flow.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

/// <summary>
/// 管理 GameLoader 中的程序流程
/// </summary>
public partial class GameLoaderControl
{
	/// <summary>
	/// Holds the fetched platform list and the chosen platform; _LoadPlatformInfo clears and
	/// refills it, and UpdatePlatform and _DownloadGame read the platform set by _EnterPlatform.
	/// </summary>
	public GameLoaderModel model = new GameLoaderModel ();

	Task _task = new Task (true);


	public void StartGame()
	{
		// StartGame is also the retry callback given to AppLoader.ShowLoadError, so every retry
		// begins again from fetching platform info.
		_task.Start (_GetPlatformInfo ());
	}

	void SetLoadingStatus (string msg)
	{
		App.DefaultLoadingMessage = msg;
	}

	IEnumerator _GetPlatformInfo ()
	{
		SetLoadingStatus (LocalLang.GetLang ("stat_get_platform_info"));
		yield return Task.Call (_LoadPlatformInfo ());
		List<PlatformInfo> list = model.platform_list;
		// A null list means _LoadPlatformInfo stopped early after showing its own error, so
		// nothing more is shown here.
		if (list == null) {
			yield break;
		}
		if (list.Count == 0) {
			SetLoadingStatus ("no platform valid!");
		}
		else if (list.Count == 1) {
			yield return Task.Call (_EnterPlatform (list[0]));
		}
		else {
			yield return Task.Call (_SelectPlatform (list));
		}
	}

	IEnumerator _LoadPlatformInfo()
	{
		model.Clear ();
		PlatformSimpleInfo sinfo = App.sdk.GetPlatformInfo ();
		Log.LogInfo ("_GetPlatformInfo, url:{0}, time:{1}", sinfo.url, Time.time);

		// 服务器地址1
		WWWLoader loader = new WWWLoader (FillUrlParams (sinfo.url));
		// With a second address available, the first loader gets max_retry of 1 so a failure moves
		// on to url2 sooner.
		if (!string.IsNullOrEmpty (sinfo.url2)) {
			loader.max_retry = 1;
		}
		while (!loader.IsDone) {
			yield return null;
		}

		// 服务器地址2
		if (loader.HasError && !string.IsNullOrEmpty (sinfo.url2)) {
			Log.LogGameState ("_GetPlatformInfo, url2:" + sinfo.url2);
			loader.Dispose ();
			loader = new WWWLoader (FillUrlParams (sinfo.url2));
			while (!loader.IsDone) {
				yield return null;
			}
		}

		if (loader.HasError) {
			SetLoadingStatus (LocalLang.GetLang ("stat_get_platform_info_failed") + " " + loader.Error);
			loader.Dispose ();
			AppLoader.ShowLoadError (StartGame);
			yield break;
		}
		Log.LogInfo ("_GetPlatformInfo, ok, time:{0}, result:{1}", Time.time, loader.Text);
		List<PlatformInfo> list = new List<PlatformInfo> ();
		// The response is read as a JSON array of objects, and each object's keys are copied onto
		// a new PlatformInfo by ReflectionUtils.FromHashtable.
		ArrayList arr = MiniJSON.JsonDecode (loader.Text) as ArrayList;
		loader.Dispose ();
		foreach (Hashtable ht in arr) {
			PlatformInfo info = new PlatformInfo ();
			ReflectionUtils.FromHashtable (ht, info);
			list.Add (info);
		}
		// platform_list is assigned only after the full parse, so every early exit above leaves it
		// null as set by model.Clear.
		model.platform_list = list;
	}


	// 向 url 中添加一些通用参数
	static string FillUrlParams (string url)
	{
		string str = string.Format ("os_name={0}&ly_name={1}&version={2}", BuilderConfig.os_name,
		                            BuilderConfig.ly_name, BuilderConfig.local_version);
		// Joins with '&' when the url already has a query string and '?' otherwise, e.g. "a/b"
		// becomes "a/b?os_name=…" while "a/b?x=1" becomes "a/b?x=1&os_name=…".
		string sp = (url.IndexOf ("?") >= 0) ? "&" : "?";
		string new_url = url + sp + str;
		Log.LogGameState("FillUrlParams, url2:{0}", new_url);
		return new_url;
	}

	// 选择画质, 选择一个平台
	IEnumerator _SelectPlatform (List<PlatformInfo> list)
	{
		Log.LogGameState ("_SelectPlatform, count:{0}", list.Count);
		SetLoadingStatus (LocalLang.GetLang ("stat_select_platform"));

		// 选用哪个 PlatformInfo
		PlatformInfo sel = null;
		int plat_width = GUIScale.Scale (200);
		int plat_height = GUIScale.Scale (50);
		int plat_gap = GUIScale.Scale (10);
		string[] plat_names = list.ConvertAll<string> ((x) => {
			return x.name;
		}).ToArray ();

		// 选用什么画质
		int qt_width = GUIScale.Scale (120);
		int qt_height = GUIScale.Scale (30);
		int qt_gap = GUIScale.Scale (10);
		string[] qt_names = new string[]{
			"高画质", "低画质",
		};

		// 选择什么语言
		int lang_width = GUIScale.Scale (120);
		int lang_height = GUIScale.Scale (30);
		int lang_gap = GUIScale.Scale (10);
		string[] lang_names = new string[]{
			"cn", "en",
		};

		// tex_quality is 1-based and the toggle index is 0-based, so quality 1 maps to index 0
		// ("高画质"); lang_sel is the position of the current lang_id in lang_names.
		int qt_sel = App.config.tex_quality - 1;
		int lang_sel = System.Array.IndexOf<string> (lang_names, BuilderConfig.lang_id);

		// Runs on each OnGUIEvent2 call: clicking a platform button sets sel, which ends the wait
		// loop below, while the toggles update qt_sel and lang_sel in place; each list is placed
		// below the previous list's rect plus plat_gap.
		Action draw_fn = () => {
			Rect rc_screen = new Rect (0f, 0f, Screen.width, Screen.height);
			Rect rc_plat, rc_qt, rc_lang;
			float y = GUIScale.Scale (100);
			int index = DrawButtonList (rc_screen, y, plat_names, plat_width, plat_height, plat_gap, out rc_plat);
			if (index >= 0) {
				sel = list [index];
			}
			y = rc_plat.yMax + plat_gap;
			qt_sel = DrawToggleList (rc_screen, y, qt_sel, qt_names, qt_width, qt_height, qt_gap, out rc_qt);
			y = rc_qt.yMax + plat_gap;
			lang_sel = DrawToggleList (rc_screen, y, lang_sel, lang_names, lang_width, lang_height, lang_gap, out rc_lang);
		};
		App.OnGUIEvent2 += draw_fn;
		while (sel == null) {
			yield return null;
		}
		App.OnGUIEvent2 -= draw_fn;

		// The choices are applied only after a platform is clicked, converting the index back to
		// 1-based quality and storing the language under "lang_id".
		App.config.tex_quality = qt_sel + 1;
		BuilderConfig.lang_id = lang_names [lang_sel];
		MyPlayerPrefs.SetString ("lang_id", BuilderConfig.lang_id);
		Log.LogGameState ("_SelectPlatform, tex_quality:{0}, lang_id:{1}", App.config.tex_quality, BuilderConfig.lang_id);
		yield return Task.Call (_EnterPlatform (sel));
	}

	// 进入选定的平台: 检查版本, 加载并启动 GameBase
	IEnumerator _EnterPlatform (PlatformInfo pi)
	{
		Log.LogGameState ("_EnterPlatform, name:{0}", pi.name);
		SetLoadingStatus (LocalLang.GetLang ("stat_load_gamebase"));
		// model.platform is set here so that a later DownloadGame builds its url from this
		// platform's res_url.
		model.platform = pi;
		Config.res_url = pi.res_url;
		// Sets the test flag when res_url contains either of two fixed host strings;
		// _LoadPlatformConfig then skips its missing config_str error log.
		App.is_test_169 = pi.res_url.Contains ("192.168.0.169") || pi.res_url.Contains ("192.168.1.169");
		AppLoader.LoadLocalConfig ();

		yield return Task.Call (_LoadPlatformConfig (pi));
		Dictionary<string, string> config = pi.config;
		// A null config means _LoadPlatformConfig failed and has already shown the error.
		if (config == null) {
			yield break;
		}

		// 版本号
		string ver_str = StringDictUtils.GetString (config, "oldest_version", null);
		if (ver_str != null) {
			pi.oldest_version = VersionConfigUtils.ConvertPlatformVersion (ver_str);
		}
		ver_str = StringDictUtils.GetString (config, "default_version", null);
		if (ver_str != null) {
			pi.default_version = VersionConfigUtils.ConvertPlatformVersion (ver_str);
		}

		VersionNum local_ver = new VersionNum (BuilderConfig.local_version);
		VersionNum remote_ver = new VersionNum (pi.oldest_version);
		Log.LogGameState ("Check version, local:{0}, remote:{1}", local_ver, remote_ver);
		// When the local major.minor is below the oldest allowed version, it offers a download of
		// default_version if upgrading is allowed, with no skip callback so the second button
		// exits; otherwise it only shows the mismatch. Either way entering stops here.
		if (local_ver.IsMajorMinorLess (remote_ver)) {
			if (BuilderConfig.CanUpgrade) {
				DownloadGame (pi.default_version, null);
			}
			else {
				SetLoadingStatus (string.Format (LocalLang.GetLang ("err_version_imcompare"), local_ver, remote_ver));
			}
			yield break;
		}

		// 本地与远程的版本信息
		string base_path = App.GetLocalSavePath ();
		LocalIniFile local_vi = AppLoader.local_version_info = new LocalIniFile ();
		string local_fname = Path.Combine (base_path, "version.txt");
		Log.LogGameState ("load local version:{0}", local_fname);
		local_vi.Load (local_fname);
		RemoteIniFile remote_vi1 = AppLoader.remote_version_info1 = new RemoteIniFile ();
		remote_vi1.Load (Config.ShareAssetPath, pi.config);

		string dat_name = "GameBase.dll.gz";
		string base_type_name = "BaseMain";
		// If BaseMain is already resolvable, no assembly is loaded and the code jumps straight to
		// starting it.
		Type base_type = Type.GetType (base_type_name);
		if (base_type == null) {
			string dll_name = "GameBase.dll";
			string symbol_name = dll_name + ".mdb";
			DataFile df = new DataFile ();
			Action on_init_ok = null;
			// In the editor, with the option set, it uses a raw dll and an optional .mdb symbol
			// file from the working directory.
			if (Application.isEditor && App.config._use_local_dll_base && File.Exists (dll_name)) {
				// 编辑器中直接使用本地 dll
				Log.LogGameState ("load editor dll: {0}", dll_name);
				byte[] bytes = File.ReadAllBytes (dll_name);
				df.AddData (dll_name, bytes);
				if (File.Exists (symbol_name)) {
					Log.LogGameState ("load editor symbol: {0}", symbol_name);
					bytes = File.ReadAllBytes (symbol_name);
					df.AddData (symbol_name, bytes);
				}
			}
			else {
				byte[] bytes = null;
				string remote_version_num = remote_vi1.GetDllVer ();
				string local_version_num = local_vi.GetDllVer ();
				string local_dat_fname = Path.Combine (base_path, dat_name);
				Log.LogGameState ("use www, remote_version:{0}, local_version:{1}, dat_fname:{2}", remote_version_num, local_version_num, dat_name);
				// The cached file is used only when it exists, a local dll version is recorded,
				// and that version equals the remote one.
				if (File.Exists (local_dat_fname) && local_version_num != null && local_version_num == remote_version_num) {
					// 本地版本与远程一致, 使用本地缓存
					Log.LogGameState ("load local dat:{0}", local_dat_fname);
					bytes = File.ReadAllBytes (local_dat_fname);
				}
				else {
					// 从服务器下载
					string remote_path = Config.ShareAssetbundlesUrl;
					string rel_pathname = "share_data/plugins/" + dat_name;
					string url = WWWLoader.GetVersionedUrl (remote_path, rel_pathname, remote_version_num);
					WWWLoader www = new WWWLoader (url);
					Log.LogGameState ("load remote dat:{0}", url);
					while (!www.IsDone) {
						yield return null;
					}
					if (www.HasError) {
						SetLoadingStatus ("load www failed:" + rel_pathname);
						www.Dispose ();
						AppLoader.ShowLoadError (StartGame);
						yield break;
					}
					bytes = www.Bytes;
					www.Dispose ();
					byte[] ori_bytes = bytes;
					// 加载成功后再保存到本地
					on_init_ok = () => {
						Log.LogGameState ("save lcoal dat, fname:{0}", local_dat_fname);
						File.WriteAllBytes (local_dat_fname, ori_bytes);
						local_vi.SetDllVer (remote_version_num);
					};
				}
				// Both cached and downloaded bytes go through DecompressFast and then Decompress,
				// so the file on disk stays in its compressed form.
				bytes = ZipUtils.DecompressFast (bytes);
				df.AddData (dll_name, ZipUtils.Decompress (bytes));
			}

			Assembly asm = null;
			try {
				Log.LogGameState ("load assembly");
				byte[] bytes_asm = df.GetData2 (dll_name);
				byte[] bytes_symbol = df.GetData2 (symbol_name);
				asm = Assembly.Load (bytes_asm, bytes_symbol);
				base_type = asm.GetType (base_type_name);
			}
			catch (Exception e) {
				Log.LogError (e.Message);
			}
			// The local dll version is reset to "0" so the next start won't match the remote
			// version and will download again.
			if (base_type == null) {
				local_vi.SetDllVer ("0");
				SetLoadingStatus ("Cant load type:" + base_type_name);
				yield break;
			}
			if (on_init_ok != null) {
				on_init_ok ();
				on_init_ok = null;
			}
		}

		// 启动 GameBase
		SetLoadingStatus (LocalLang.GetLang ("stat_run_gamebase"));
		Log.LogGameState ("start gamebase");
		// Exceptions thrown by Start are logged and shown as the loading status instead of being
		// passed on.
		IGamePlugin gamebase = Activator.CreateInstance (base_type) as IGamePlugin;
		try {
			gamebase.Start ();
		}
		catch (Exception e) {
			Log.LogError (e.ToString ());
			SetLoadingStatus ("运行 GameBase 失败:" + e.Message);
		}
	}

	/// <summary>
	/// 加载平台配置
	/// </summary>
	/// <returns></returns>
	private IEnumerator _LoadPlatformConfig (PlatformInfo pi)
	{
		// Reset first so callers can detect failure by checking for config == null.
		pi.config = null;
		pi.config_time = 0;
		string config_str = pi.config_str;
		// A custom resource url forces the online load and ignores the embedded config_str.
		if (Config.is_custom_res_url)
			config_str = null;

		// 如果没有找到, 才在线更新
		if (string.IsNullOrEmpty (config_str)) {
			if (!App.is_test_169) {
				Log.LogError ("平台信息中缺少 config_str 字段");
			}
			string cfg_url = Config.ServerVersionConfigUrl;
			cfg_url = WWWLoader.GetVersionedUrl (cfg_url);
			WWWLoader loader = new WWWLoader (cfg_url);
			Log.LogGameState ("load config, url:{0}", cfg_url);
			while (!loader.IsDone)
				yield return null;
			if (loader.HasError) {
				SetLoadingStatus ("load config:" + loader.Error);
				loader.Dispose ();
				AppLoader.ShowLoadError (StartGame);
				yield break;
			}
			config_str = loader.Text;
			loader.Dispose ();
		}

		// The text is parsed as ini-style key/value lines separated by ':'.
		Dictionary<string, string> config = TextParser.ParseIni (config_str, null, ':', false);
		Log.LogInfo ("_LoadPlatformConfig, count:{0}, text:\n{1}", config.Count, config_str);
		pi.config = config;
		pi.config_time = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Updates the platform (e.g. outcheck net or bin changed, etc)
	/// ping 
	/// </summary>
	/// <returns>The platform.</returns>
	public IEnumerator UpdatePlatform ()
	{
		// Keeps the current platform before Clear, since Clear and _LoadPlatformInfo both set
		// model.platform to null.
		PlatformInfo pi1 = model.platform;
		model.Clear ();
		yield return Task.Call (_LoadPlatformInfo ());
		List<PlatformInfo> list = model.platform_list;
		if (list == null) {
			yield break;
		}
		// The old platform is matched in the new list by name only.
		PlatformInfo pi2 = list.Find ((x) => x.name == pi1.name);
		
		if (pi2 == null) {
			SetLoadingStatus ("Cant find platform:" + pi1.name);
			yield break;
		}
		yield return Task.Call (_LoadPlatformConfig (pi2));
		if (pi2.config == null) {
			SetLoadingStatus ("Cant load platform-config");
			yield break;
		}
		// model.platform is restored only on full success; on any failure above it stays null.
		model.platform = pi2;
	}

	// 下载完整的版本
	public void DownloadGame (string version, Action skip_callback)
	{
		// Runs on App.main directly rather than through _task.
		App.main.StartCoroutine (_DownloadGame (version, skip_callback));
	}

	IEnumerator _DownloadGame (string version, Action skip_callback)
	{
		Rect rc_screen = new Rect (0f, 0f, Screen.width, Screen.height);
		// Centers a scaled 400x100 panel on screen and places two 60x40 buttons 10 above its
		// bottom edge, 50 in from its left and right sides.
		Rect rc_panel = GUIScale.Scale (new Rect (0f, 0f, 400f, 100f));
		AlignRect (rc_screen, ref rc_panel, true, true);
		
		Rect rc_btn1 = GUIScale.Scale (new Rect (0f, 0f, 60f, 40f));
		AlignRect (rc_panel, ref rc_btn1, true, false);
		rc_btn1.y = rc_panel.yMax - rc_btn1.height - GUIScale.Scale (10);
		rc_btn1.x = rc_panel.xMin + GUIScale.Scale (50);
		
		Rect rc_btn2 = rc_btn1;
		rc_btn2.x = rc_panel.xMax - GUIScale.Scale (50) - rc_btn2.width;
		
		string msg1 = LocalLang.GetLang ("btn_download");
		string msg;
		string msg2;
		// A skip callback turns the second button into "skip"; without one it becomes "exit" and
		// quits the application.
		if (skip_callback != null) { 
			msg = LocalLang.GetLang ("msg_new_ver1");
			msg2 = LocalLang.GetLang ("btn_skip");
		}
		else {
			msg = LocalLang.GetLang ("msg_new_ver2"); 
			msg2 = LocalLang.GetLang ("btn_exit");
		}
		msg += "\nversion:" + version;
		
		// ret is 0 while waiting, 1 after download is clicked and 2 after skip/exit is clicked.
		int ret = 0;
		Action draw_fn = () => {
			GUI.Box (rc_panel, GUIContent.none);
			GUI.Label (rc_panel, msg);
			if (GUI.Button (rc_btn1, msg1)) {
				ret = 1;
			}
			if (GUI.Button (rc_btn2, msg2)) {
				ret = 2;
			}
		};
		App.OnGUIEvent2 += draw_fn;
		while (ret == 0) {
			yield return null;
		}
		App.OnGUIEvent2 -= draw_fn;
		
		// 跳过下载
		if (ret == 2) {
			if (skip_callback != null) { 
				skip_callback ();
			}
			else {
				Application.Quit ();
			}
			yield break;
		}
		
		// 下载新版本
		string bin_name = BuilderConfig.GetAppBinName (version);
		// The url is built from the current platform's res_url plus "bin/" and the binary name for
		// the version.
		string url = model.platform.res_url + "bin/" + bin_name;
		Log.LogInfo ("OpenURL:" + url);
		
		ShowManualInstall (url);
		Application.OpenURL (url);
	}



	/// <summary>
	/// Registers a centered button that reopens the url; this method never unregisters it, so it
	/// keeps drawing on later GUI events.
	/// </summary>
	void ShowManualInstall (string url)
	{
		Log.LogInfo ("ShowManualInstall, url:{0}", url);
		Rect rc_screen = new Rect (0f, 0f, Screen.width, Screen.height);
		Rect rc_btn = GUIScale.Scale (new Rect (0f, 0f, 200f, 50f));
        
		string msg = LocalLang.GetLang ("btn_download");
		AlignRect (rc_screen, ref rc_btn, true, true);
		Action draw_fn = () => {
			if (GUI.Button (rc_btn, msg)) {
				Application.OpenURL (url);
			}
		};  
		App.OnGUIEvent2 += draw_fn;
	}
	
	/// <summary>
	/// Centers rc within border on the chosen axes, e.g. a border 800 wide at x 0 and an rc 200
	/// wide give rc.x = 300.
	/// </summary>
	private static void AlignRect (Rect border, ref Rect rc, bool horz, bool vert)
	{
		if (horz) {
			rc.x = border.x + (border.width - rc.width) / 2;
		}
		if (vert) {
			rc.y = border.y + (border.height - rc.height) / 2;
		}
	}
	
}
