/*
 * Drives the loader end to end: each test writes a platform list and pack files into a temporary
 * folder that PlatformServer serves, starts a new App GameObject and steps engine frames until a
 * condition holds, clicking GUI labels once they are drawn. The constructor resets the App,
 * Application, config and environment statics that tests change, since every test shares them,
 * which is also why parallel runs are off. Results come from the server's request log, captured
 * console output, files under persistentDataPath and App.DefaultLoadingMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// The loader, from App's start against the platform server stand-in.
public class LoaderTests : IDisposable
{
	/// <summary>
	/// The doubled backslash leaves a literal \n that Platform puts inside a JSON string, where it
	/// reads back as a newline, so the config holds oldest_version 1.0, default_version 1.0.1 and
	/// dll_ver 3, the 3 seen as ?v=3 and in version.txt.
	/// </summary>
	const string Config1 = "oldest_version:1.0\\ndefault_version:1.0.1\\ndll_ver:3";
	string root = Directory.CreateTempSubdirectory ().FullName;
	PlatformServer server;
	StringWriter output = new StringWriter ();
	byte[] pack = PlatformServer.Pack (File.ReadAllBytes (Path.Combine (AppContext.BaseDirectory, "GameBase.dll")));

	public LoaderTests ()
	{
		server = new PlatformServer (root);
		Console.SetOut (output);
		Application.persistentDataPath = Path.Combine (root, "save");
		Application.isEditor = Application.hasQuit = false;
		App.config = new AppConfig ();
		BuilderConfig.lang_id = "cn";
		BuilderConfig.CanUpgrade = true;
		Config.is_custom_res_url = false;
		typeof (App).GetField ("OnGUIEvent2", BindingFlags.Static | BindingFlags.NonPublic).SetValue (null, null);
		Environment.SetEnvironmentVariable ("GAME_PLATFORM_URL", server.Url + "list.txt");
		Environment.SetEnvironmentVariable ("GAME_PLATFORM_URL2", null);
		Put ("share_data/plugins/GameBase.dll.gz", pack);
	}

	public void Dispose ()
	{
		server.Dispose ();
	}

	void Put (string path, object content)
	{
		path = Path.Combine (root, path);
		Directory.CreateDirectory (Path.GetDirectoryName (path));
		if (content is string text)
			File.WriteAllText (path, text);
		else
			File.WriteAllBytes (path, (byte[])content);
	}

	void List (params string[] platforms)
	{
		// Wraps the platform objects in a JSON array and replaces every {url} with the server's
		// base URL, so Platform("one") gets res_url server.Url and its pack is the
		// root/share_data/plugins/GameBase.dll.gz the constructor writes.
		Put ("list.txt", "[" + string.Join (",", platforms).Replace ("{url}", server.Url) + "]");
	}

	static string Platform (string name, string config_str = Config1, string res = "")
	{
		return "{\"name\":\"" + name + "\",\"res_url\":\"{url}" + res + "\",\"config_str\":\"" + config_str + "\"}";
	}

	string Saved (string name)
	{
		return File.ReadAllText (Path.Combine (Application.persistentDataPath, name));
	}

	bool Start (Func<bool> done, params string[] clicks)
	{
		if (App.main != null)
			UnityEngine.Object.Destroy (App.main);
		new GameObject ("App", typeof (App));
		return Run (done, clicks);
	}

	// Runs frames until done, clicking each label as it appears.
	static bool Run (Func<bool> done, params string[] clicks)
	{
		Queue<string> queue = new Queue<string> (clicks);
		// At most 500 frames, and done is checked before each, so a condition already true runs
		// none. A label is clicked only once GUI.click is back to null and the next queued label
		// is drawn, so a label that never appears holds back all that follow.
		for (int i = 0; i < 500 && !done (); i++) {
			Engine.Frame ();
			if (GUI.click == null && queue.Count > 0 && GUI.drawn.Contains (queue.Peek ()))
				GUI.click = queue.Dequeue ();
		}
		return done ();
	}

	bool Started ()
	{
		return output.ToString ().Contains ("GameBase started");
	}

	[Fact]
	public void OnePlatformDownloadsStartsAndCachesGameBase ()
	{
		List (Platform ("one"));
		Assert.True (Start (Started));
		Assert.Contains ("/list.txt?os_name=android&ly_name=official&version=1.0.0", server.Requests);
		Assert.Contains ("/share_data/plugins/GameBase.dll.gz?v=3", server.Requests);
		Assert.Equal (pack, File.ReadAllBytes (Path.Combine (Application.persistentDataPath, "GameBase.dll.gz")));
		Assert.Contains ("dll_ver:3", Saved ("version.txt"));
	}

	[Fact]
	public void SameDllVerStartsFromTheCache ()
	{
		List (Platform ("one"));
		Start (Started);
		// With the served pack deleted and the output cleared, the second start can print the
		// start line only from the cached pack, since dll_ver is still 3.
		File.Delete (Path.Combine (root, "share_data/plugins/GameBase.dll.gz"));
		output.GetStringBuilder ().Clear ();
		Assert.True (Start (Started));
	}

	[Fact]
	public void SelectionStoresTheChoiceAndEntersThePlatformClicked ()
	{
		List (Platform ("one", Config1, "none/"), Platform ("two"));
		// Clicks go in order: a quality label (tex_quality becomes 2), the language en, then
		// platform two; platform one's res_url ends in none/, where nothing is served, so reaching
		// the start line shows two was entered.
		Assert.True (Start (Started, "低画质", "en", "two"));
		Assert.Equal (2, App.config.tex_quality);
		Assert.Equal ("en", BuilderConfig.lang_id);
		Assert.Equal ("en", PlayerPrefs.GetString ("lang_id"));
	}

	[Fact]
	public void UnreachableListTriesUrl2AndOffersRetry ()
	{
		Environment.SetEnvironmentVariable ("GAME_PLATFORM_URL", server.Url + "gone.txt");
		Environment.SetEnvironmentVariable ("GAME_PLATFORM_URL2", server.Url + "gone2.txt");
		Assert.True (Start (() => GUI.drawn.Contains ("重试")));
		// Both list URLs give 404; the message ends with the code and reason phrase, the format
		// the WWW stub uses for error.
		Assert.Equal ("获取平台信息失败 404 Not Found", App.DefaultLoadingMessage);
		List (Platform ("one"));
		Environment.SetEnvironmentVariable ("GAME_PLATFORM_URL2", server.Url + "list.txt");
		Assert.True (Run (Started, "重试"));
	}

	[Fact]
	public void LocalResUrlFetchesTheConfigAndRetriesOnFailure ()
	{
		List (Platform ("one"));
		// A local_config.txt in the save folder replaces res_url, so the loader asks custom/ for
		// version_config.txt, gets 404 and offers retry; once both files exist there, the retry
		// starts with dll_ver 5.
		Put ("save/local_config.txt", "res_url:" + server.Url + "custom/");
		Assert.True (Start (() => GUI.drawn.Contains ("重试")));
		Assert.StartsWith ("load config:404", App.DefaultLoadingMessage);
		Put ("custom/version_config.txt", "dll_ver:5");
		Put ("custom/share_data/plugins/GameBase.dll.gz", pack);
		Assert.True (Run (Started, "重试"));
	}

	[Fact]
	public void OldVersionAsksForTheNewApp ()
	{
		List (Platform ("one", "oldest_version:2.0\\ndefault_version:2.1"));
		BuilderConfig.CanUpgrade = false;
		Assert.True (Start (() => App.DefaultLoadingMessage == "版本不兼容, 本地:1.0.0, 最低:2.0.0"));
		BuilderConfig.CanUpgrade = true;
		Assert.True (Start (() => Application.hasQuit, "退出"));
		// The download label opens an apk URL built from res_url, the ly_name official and
		// default_version 2.1 padded to 2.1.0, and the prompt drew only the two labels checked
		// next.
		Assert.True (Start (() => output.ToString ().Contains ("OpenURL: " + server.Url + "bin/game_official_2.1.0.apk"), "下载"));
		Assert.Equal (new[] { "正在加载游戏", "下载" }, GUI.drawn);
	}

	[Fact]
	public void UpdatePlatformRereadsTheCurrentPlatform ()
	{
		List (Platform ("one"));
		Start (Started);
		GameLoaderControl control = new GameLoaderControl ();
		control.model.platform = new PlatformInfo { name = "one" };
		new Task (false).Start (control.UpdatePlatform ());
		Assert.True (Run (() => control.model.platform != null));
		Assert.Equal ("3", control.model.platform.config ["dll_ver"]);
		control.model.platform = new PlatformInfo { name = "gone" };
		new Task (false).Start (control.UpdatePlatform ());
		Assert.True (Run (() => App.DefaultLoadingMessage == "Cant find platform:gone"));
	}

	[Fact]
	public void DownloadGameSkipCallsBack ()
	{
		List (Platform ("one"));
		Start (Started);
		bool skipped = false;
		new GameLoaderControl ().DownloadGame ("2.0.0", () => skipped = true);
		Assert.True (Run (() => skipped, "跳过"));
	}

	[Fact]
	public void EditorLoadsTheLocalDll ()
	{
		List (Platform ("one"));
		File.Delete (Path.Combine (root, "share_data/plugins/GameBase.dll.gz"));
		Application.isEditor = App.config._use_local_dll_base = true;
		Environment.CurrentDirectory = AppContext.BaseDirectory;
		Assert.True (Start (Started));
	}

	[Fact]
	public void PackWithoutBaseMainResetsDllVer ()
	{
		List (Platform ("one"));
		Put ("share_data/plugins/GameBase.dll.gz", PlatformServer.Pack (new byte[] { 1, 2, 3 }));
		// Three packed bytes hold no BaseMain type; the loader reports that and writes dll_ver 0
		// instead of 3 to version.txt.
		Assert.True (Start (() => App.DefaultLoadingMessage == "Cant load type:BaseMain"));
		Assert.Contains ("dll_ver:0", Saved ("version.txt"));
	}
}
