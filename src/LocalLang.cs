/*
 * Looks up loader texts by key in a fixed table of Chinese and English pairs, taking the English
 * entry only when BuilderConfig.lang_id is en. An unknown key comes back as itself, so a missing
 * entry shows its key on screen instead of failing.
 */
using System.Collections.Generic;

/// <summary>
/// GameLoader 的本地化文字: 中文, 英文
/// </summary>
public static class LocalLang
{
	static Dictionary<string, string[]> _texts = new Dictionary<string, string[]> {
		{ "stat_get_platform_info", new string[] { "正在获取平台信息", "Getting platform info" } },
		{ "stat_get_platform_info_failed", new string[] { "获取平台信息失败", "Failed to get platform info" } },
		{ "stat_select_platform", new string[] { "请选择平台", "Select a platform" } },
		{ "stat_load_gamebase", new string[] { "正在加载游戏", "Loading the game" } },
		{ "stat_run_gamebase", new string[] { "正在启动游戏", "Starting the game" } },
		{ "err_version_imcompare", new string[] { "版本不兼容, 本地:{0}, 最低:{1}", "Version incompatible, local:{0}, oldest:{1}" } },
		{ "msg_new_ver1", new string[] { "有新版本, 是否下载?", "A new version is out. Download it?" } },
		{ "msg_new_ver2", new string[] { "版本过旧, 请下载新版本", "This version is too old. Please download the new one" } },
		{ "btn_download", new string[] { "下载", "Download" } },
		{ "btn_skip", new string[] { "跳过", "Skip" } },
		{ "btn_exit", new string[] { "退出", "Exit" } },
		{ "btn_retry", new string[] { "重试", "Retry" } },
	};

	public static string GetLang (string key)
	{
		string[] texts;
		if (!_texts.TryGetValue (key, out texts)) {
			return key;
		}
		return BuilderConfig.lang_id == "en" ? texts [1] : texts [0];
	}
}
