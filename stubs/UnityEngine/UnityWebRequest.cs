// Stand-in for UnityEngine.Networking's UnityWebRequest, its handlers and its async operation: real HTTP or
// file://, finished by the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] received;
		public bool isDone { get; internal set; }
		public byte[] data { get { return received; } }
		public string text
		{
			get
			{
				if (received == null) return null;
				int skip = received.Length >= 3 && received[0] == 0xEF && received[1] == 0xBB && received[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(received, skip, received.Length - skip);
			}
		}
		internal virtual void Receive(byte[] body) { received = body; isDone = true; }
		public virtual void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public static string GetContent(UnityWebRequest www) { return www.downloadHandler == null ? null : www.downloadHandler.text; }
	}

	public class UploadHandler : IDisposable
	{
		internal byte[] payload;
		public byte[] data { get { return payload; } }
		public string contentType { get; set; }
		public virtual void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { payload = data; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable, IPendingRequest
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbHEAD = "HEAD";
		public const string kHttpVerbPOST = "POST";
		public const string kHttpVerbPUT = "PUT";
		public const string kHttpVerbCREATE = "CREATE";
		public const string kHttpVerbDELETE = "DELETE";

		public enum Result
		{
			InProgress = 0,
			Success = 1,
			ConnectionError = 2,
			ProtocolError = 3,
			DataProcessingError = 4
		}

		readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
		Task<HttpResult> task;
		DateTime started;
		HttpResult response;
		UnityWebRequestAsyncOperation operation;

		public UnityWebRequest() { method = kHttpVerbGET; }
		public UnityWebRequest(string url) : this() { this.url = url; }
		public UnityWebRequest(Uri uri) : this(uri.AbsoluteUri) { }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public Uri uri { get { return new Uri(url); } set { url = value.AbsoluteUri; } }
		public string method { get; set; }
		public int timeout { get; set; }
		/// <summary>
		/// redirectLimit, chunkedTransfer and useHttpContinue are only stored and never passed to
		/// Http.Send, so setting them has no effect here. Unity, by contrast, caps redirects by
		/// redirectLimit.
		/// </summary>
		public int redirectLimit { get; set; } = 32;
		public bool chunkedTransfer { get; set; }
		public bool useHttpContinue { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public bool disposeUploadHandlerOnDispose { get; set; } = true;
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }

		public bool isDone { get { return response != null; } }
		public bool isModifiable { get { return task == null; } }
		public long responseCode { get { return response == null || response.networkError != null ? 0 : response.status; } }
		public bool isNetworkError { get { return response != null && response.networkError != null; } }
		public bool isHttpError { get { return response != null && response.networkError == null && response.status >= 400; } }
		public Result result
		{
			get
			{
				if (response == null) return Result.InProgress;
				if (isNetworkError) return Result.ConnectionError;
				if (isHttpError) return Result.ProtocolError;
				return Result.Success;
			}
		}
		public string error
		{
			get
			{
				if (response == null) return null;
				if (response.networkError != null) return response.networkError;
				if (response.status >= 400) return "HTTP/1.1 " + Http.StatusText(response.status);
				return null;
			}
		}
		/// <summary>
		/// Progress jumps straight from 0 while in flight to 1 once a response is set, and
		/// uploadedBytes likewise stays 0 until the end. Unity reports the fraction actually
		/// transferred along the way.
		/// </summary>
		public float downloadProgress { get { return response != null ? 1f : task != null ? 0f : -1f; } }
		public float uploadProgress { get { return response != null ? 1f : task != null ? 0f : -1f; } }
		public ulong downloadedBytes { get { return response == null ? 0UL : (ulong)response.body.Length; } }
		public ulong uploadedBytes { get { return response == null || uploadHandler == null || uploadHandler.data == null ? 0UL : (ulong)uploadHandler.data.Length; } }

		public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }
		public string GetRequestHeader(string name) { string v; return requestHeaders.TryGetValue(name, out v) ? v : null; }
		public string GetResponseHeader(string name)
		{
			if (response == null) return null;
			foreach (KeyValuePair<string, string> h in response.headers)
				if (string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)) return h.Value;
			return null;
		}
		public Dictionary<string, string> GetResponseHeaders() { return response == null ? null : new Dictionary<string, string>(response.headers); }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			// A second call returns the first operation and sends nothing new, unlike Unity, which
			// throws when a request that was already sent is sent again.
			if (operation != null) return operation;
			operation = new UnityWebRequestAsyncOperation { webRequest = this };
			Dictionary<string, string> headers = new Dictionary<string, string>(requestHeaders);
			byte[] body = uploadHandler == null ? null : uploadHandler.data;
			if (body != null && !headers.ContainsKey("Content-Type") && uploadHandler.contentType != null) headers["Content-Type"] = uploadHandler.contentType;
			started = DateTime.UtcNow;
			task = Http.Send(method ?? kHttpVerbGET, url, body, headers, timeout);
			Engine.TrackRequest(this);
			return operation;
		}

		[Obsolete] public AsyncOperation Send() { return SendWebRequest(); }

		Task IPendingRequest.Task { get { return task; } }
		DateTime IPendingRequest.Started { get { return started; } }
		void IPendingRequest.Finish()
		{
			response = task.Result;
			if (downloadHandler != null && response.networkError == null) downloadHandler.Receive(response.body);
			operation.Finish();
		}

		public void Abort()
		{
			if (response != null) return;
			response = new HttpResult { networkError = "Request aborted" };
			if (operation != null) operation.Finish();
		}

		public void Dispose()
		{
			if (disposeDownloadHandlerOnDispose && downloadHandler != null) downloadHandler.Dispose();
			if (disposeUploadHandlerOnDispose && uploadHandler != null) uploadHandler.Dispose();
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
		// A form post of the string as it is (already url-encoded).
		public static UnityWebRequest Post(string uri, string postData)
		{
			UploadHandlerRaw up = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = "application/x-www-form-urlencoded" };
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
		}
		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
			foreach (KeyValuePair<string, string> h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
			return r;
		}
		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			WWWForm form = new WWWForm();
			foreach (KeyValuePair<string, string> f in formFields) form.AddField(f.Key, f.Value);
			return Post(uri, form);
		}

		public static string EscapeURL(string s) { return WWW.EscapeURL(s); }
		public static string UnEscapeURL(string s) { return WWW.UnEscapeURL(s); }
	}
}
