// Stand-in for the Unity engine's WWW: a real HTTP GET through HttpClient.
using System;
using System.Net.Http;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static HttpClient client = new HttpClient();
		public volatile bool isDone;
		public string error;
		public byte[] bytes;
		public string text => System.Text.Encoding.UTF8.GetString(bytes);

		public WWW(string url)
		{
			System.Threading.Tasks.Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage response = await client.GetAsync(url);
					bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e)
				{
					error = e.Message;
				}
				isDone = true;
			});
		}

		/// <summary>
		/// Unlike Unity, this does not abort the request.
		/// </summary>
		public void Dispose() => bytes = null;
	}
}
