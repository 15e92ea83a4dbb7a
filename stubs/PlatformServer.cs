// Stand-in for the game's platform and resource server: serves the files of one folder over
// HTTP on 127.0.0.1 at a free port. Used by the example and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using K4os.Compression.LZ4;

public class PlatformServer : IDisposable
{
	HttpListener _listener = new HttpListener ();
	string _root;
	public string Url;
	public List<string> Requests = new List<string> ();

	public PlatformServer (string root)
	{
		_root = root;
		TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
		probe.Start ();
		Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop ();
		_listener.Prefixes.Add (Url);
		_listener.Start ();
		Serve ();
	}

	async void Serve ()
	{
		while (true) {
			HttpListenerContext ctx;
			try {
				ctx = await _listener.GetContextAsync ();
			}
			catch (Exception) {
				return;
			}
			lock (Requests)
				Requests.Add (ctx.Request.Url.PathAndQuery);
			string path = Path.Combine (_root, Uri.UnescapeDataString (ctx.Request.Url.AbsolutePath).TrimStart ('/'));
			if (File.Exists (path))
				ctx.Response.OutputStream.Write (File.ReadAllBytes (path));
			else
				ctx.Response.StatusCode = 404;
			ctx.Response.Close ();
		}
	}

	// Packs a GameBase.dll as the server holds it: gzip, then an LZ4 pickle.
	public static byte[] Pack (byte[] dll)
	{
		MemoryStream ms = new MemoryStream ();
		using (GZipStream gz = new GZipStream (ms, CompressionMode.Compress))
			gz.Write (dll);
		return LZ4Pickler.Pickle (ms.ToArray ());
	}

	public void Dispose ()
	{
		_listener.Close ();
	}
}
