/// <summary>
/// 打包时的设置
/// </summary>
public static class BuilderConfig
{
	public static string os_name = "android";
	public static string ly_name = "official";
	public static string local_version = "1.0.0";
	/// <summary>
	/// Only en selects LocalLang's English texts; any other value selects Chinese.
	/// </summary>
	public static string lang_id = "cn";
	// 是否可以下载新版本升级
	public static bool CanUpgrade = true;

	// 该版本的安装包文件名
	public static string GetAppBinName (string version)
	{
		// With the defaults, version 1.0.1 gives game_official_1.0.1.apk.
		return string.Format ("game_{0}_{1}.apk", ly_name, version);
	}
}
