// Part of the engine stand-in: the transfer under WWW and UnityWebRequest: real HTTP with HttpClient, and file://
// read from disk. Runs off the loop's thread; the player loop waits for it (bounded) and then finishes the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	internal sealed class HttpResult
	{
		public long status;
		public byte[] body = new byte[0];
		public Dictionary<string, string> headers = new Dictionary<string, string>();
		// A transfer failure (no answer at all); null when an answer came.
		public string networkError;
	}

	internal static class Http
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true }) { Timeout = TimeSpan.FromSeconds(30) };

		internal static Task<HttpResult> Send(string method, string url, byte[] body, Dictionary<string, string> headers, int timeoutSeconds)
		{
			Uri uri;
			if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out uri))
				return Task.FromResult(new HttpResult { networkError = "Malformed URL" });
			if (uri.IsFile) return Task.Run(() => ReadFile(uri));
			return Task.Run(() => SendHttp(method, uri, body, headers, timeoutSeconds));
		}

		static HttpResult ReadFile(Uri uri)
		{
			string path = Uri.UnescapeDataString(uri.AbsolutePath);
			if (!File.Exists(path)) path = uri.LocalPath;
			if (!File.Exists(path)) return new HttpResult { networkError = "Cannot connect to destination host" };
			try { return new HttpResult { status = 200, body = File.ReadAllBytes(path) }; }
			catch (Exception e) { return new HttpResult { networkError = e.Message }; }
		}

		static async Task<HttpResult> SendHttp(string method, Uri uri, byte[] body, Dictionary<string, string> headers, int timeoutSeconds)
		{
			HttpResult result = new HttpResult();
			try
			{
				// A timeout of zero or less becomes 30 seconds here, whereas UnityWebRequest
				// treats 0 as no timeout. The shared client's own 30-second Timeout also ends any
				// request that runs longer, whatever timeoutSeconds asks for.
				using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), uri))
				using (System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds > 0 ? timeoutSeconds : 30)))
				{
					string contentType = null;
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
							else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					if (body != null)
					{
						request.Content = new ByteArrayContent(body);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
					}
					using (HttpResponseMessage response = await client.SendAsync(request, cts.Token).ConfigureAwait(false))
					{
						result.status = (long)response.StatusCode;
						result.body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						result.headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) result.headers[h.Key] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) result.headers[h.Key] = string.Join(", ", h.Value);
					}
				}
			}
			catch (TaskCanceledException) { result.networkError = "Request timeout"; }
			catch (HttpRequestException) { result.networkError = "Cannot connect to destination host"; }
			catch (Exception e) { result.networkError = e.Message; }
			return result;
		}

		internal static string StatusText(long status)
		{
			string reason = ((System.Net.HttpStatusCode)status).ToString();
			return status + " " + System.Text.RegularExpressions.Regex.Replace(reason, "(?<=[a-z])(?=[A-Z])", " ");
		}
	}
}
