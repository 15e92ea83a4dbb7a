// Stand-in for the channel SDK (a sign-in service): the platform list's addresses come from the
// settings GAME_PLATFORM_URL and GAME_PLATFORM_URL2.
using System;

public class Sdk
{
	public PlatformSimpleInfo GetPlatformInfo ()
	{
		PlatformSimpleInfo info = new PlatformSimpleInfo ();
		info.url = Environment.GetEnvironmentVariable ("GAME_PLATFORM_URL");
		info.url2 = Environment.GetEnvironmentVariable ("GAME_PLATFORM_URL2");
		return info;
	}
}
