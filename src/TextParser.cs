/*
 * Parses key-separator-value lines into a dictionary and reads values with a default. Lines
 * without the separator, or starting with it, are skipped; only the first separator splits, so
 * a:b:c gives key a and value b:c, both trimmed.
 */
using System.Collections.Generic;

public static class TextParser
{
	// 解析 "key{separator}value" 格式的行, 加入 dict (为 null 时新建); overwrite 为 false 时保留已有的值
	public static Dictionary<string, string> ParseIni (string text, Dictionary<string, string> dict, char separator, bool overwrite)
	{
		if (dict == null) {
			dict = new Dictionary<string, string> ();
		}
		foreach (string line in text.Split ('\n')) {
			int pos = line.IndexOf (separator);
			if (pos <= 0) {
				continue;
			}
			string key = line.Substring (0, pos).Trim ();
			if (overwrite || !dict.ContainsKey (key)) {
				dict [key] = line.Substring (pos + 1).Trim ();
			}
		}
		return dict;
	}
}

public static class StringDictUtils
{
	public static string GetString (Dictionary<string, string> dict, string key, string def)
	{
		string value;
		return dict.TryGetValue (key, out value) ? value : def;
	}
}
