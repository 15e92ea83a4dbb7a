/*
 * Plain data: one platform list entry with its settings and versions, and the list's two
 * addresses.
 */
using System.Collections.Generic;

// 平台信息, 来自平台列表
public class PlatformInfo
{
	public string name;
	public string res_url;
	public string config_str;
	public Dictionary<string, string> config;
	public float config_time;
	public string oldest_version;
	public string default_version;
}

// 平台列表的地址, 来自 Sdk
public class PlatformSimpleInfo
{
	public string url;
	public string url2;
}
