// Stand-in for Unity's WWW: a real HTTP request over HttpClient (POST when data is given); a coroutine that
// yields it waits until it is done. Header names come back upper-cased, as Unity gives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task task;
		string body = "";
		string failure;
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			task = Send(url, postData, headers);
			Player.downloads.Add(this);
		}

		async Task Send(string url, byte[] postData, Hashtable requestHeaders)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) request.Content = new ByteArrayContent(postData);
				if (requestHeaders != null)
					foreach (DictionaryEntry h in requestHeaders)
						if (!request.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value) && request.Content != null)
							request.Content.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value);
				HttpResponseMessage response = await client.SendAsync(request);
				body = await response.Content.ReadAsStringAsync();
				// Only response.Headers are read, so content headers such as Content-Type and
				// Content-Length are missing from responseHeaders; Unity includes them.
				foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
				if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
		}

		public bool isDone { get { return task.IsCompleted; } }
		public string text { get { return body; } }
		public string error { get { return failure; } }
		public Dictionary<string, string> responseHeaders { get { return headers; } }
	}
}
