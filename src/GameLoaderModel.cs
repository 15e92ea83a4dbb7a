/*
 * Shared loader state: the platform list and the chosen platform, both set back to null by Clear.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameLoaderModel
{

	// 不同版本平台的地址信息
	public List<PlatformInfo> platform_list;

	// 选用哪个地址
	public PlatformInfo platform;

	public GameLoaderModel ()
	{
	}

	public void Clear ()
	{
		platform_list = null;
		platform = null;
	}
}
