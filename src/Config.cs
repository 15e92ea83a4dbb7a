/*
 * Derives addresses and the asset folder from res_url, which is joined to file names directly, so
 * it needs its trailing slash.
 */
using System.IO;

public static class Config
{
	// 资源服务器地址
	public static string res_url;
	// res_url 来自 local_config.txt
	public static bool is_custom_res_url;

	public static string ShareAssetPath {
		get { return Path.Combine (App.GetLocalSavePath (), "share_assets"); }
	}

	public static string ShareAssetbundlesUrl {
		get { return res_url; }
	}

	public static string ServerVersionConfigUrl {
		get { return res_url + "version_config.txt"; }
	}
}
