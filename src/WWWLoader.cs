/*
 * Wraps a WWW request that the caller polls through IsDone. When a finished request has an error
 * and retries remain, the poll disposes it, starts the same url again and reports not done; with
 * max_retry 2, a url is tried at most three times, and the results come from the last request.
 */
using UnityEngine;
using System;

/// <summary>
/// 对 WWW 的封装, 出错后最多重试 max_retry 次
/// </summary>
public class WWWLoader
{
	public int max_retry = 2;
	int _retry;
	string _url;
	WWW _www;

	public WWWLoader (string url)
	{
		_url = url;
		_www = new WWW (url);
	}

	public bool IsDone {
		get {
			if (!_www.isDone) {
				return false;
			}
			if (_www.error != null && _retry < max_retry) {
				_retry++;
				_www.Dispose ();
				_www = new WWW (_url);
				return false;
			}
			return true;
		}
	}

	public bool HasError { get { return _www.error != null; } }

	public string Error { get { return _www.error; } }

	public string Text { get { return _www.text; } }

	public byte[] Bytes { get { return _www.bytes; } }

	public void Dispose ()
	{
		_www.Dispose ();
	}

	// 加上一个时间参数, 避免缓存
	public static string GetVersionedUrl (string url)
	{
		// Uses & when the url already has a query, else ?, and the tick count changes between
		// calls, so caches miss.
		return url + (url.IndexOf ("?") >= 0 ? "&" : "?") + "t=" + DateTime.Now.Ticks;
	}

	public static string GetVersionedUrl (string base_url, string rel_path, string version)
	{
		return base_url + rel_path + "?v=" + version;
	}
}
