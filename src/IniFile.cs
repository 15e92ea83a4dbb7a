/*
 * Keeps version info as key:value pairs. LocalIniFile reads a file, where a missing file means no
 * values, and rewrites that file on SetDllVer, so Load must come first; RemoteIniFile only wraps
 * an already parsed platform config.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

// 本地的版本信息, 保存在 "key:value" 格式的文件中
public class LocalIniFile
{
	string _fname;
	Dictionary<string, string> _values;

	public void Load (string fname)
	{
		_fname = fname;
		_values = TextParser.ParseIni (File.Exists (fname) ? File.ReadAllText (fname) : "", null, ':', true);
	}

	public string GetDllVer ()
	{
		return StringDictUtils.GetString (_values, "dll_ver", null);
	}

	public void SetDllVer (string ver)
	{
		_values ["dll_ver"] = ver;
		// Every key is written back, one key:value per line, so the keys read at Load are kept.
		File.WriteAllLines (_fname, _values.Select (x => x.Key + ":" + x.Value));
	}
}

// 远程的版本信息, 来自平台配置
public class RemoteIniFile
{
	Dictionary<string, string> _values;

	public void Load (string path, Dictionary<string, string> config)
	{
		_values = config;
	}

	public string GetDllVer ()
	{
		return StringDictUtils.GetString (_values, "dll_ver", null);
	}
}
