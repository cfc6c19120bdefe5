// Stand-in for Unity's WWW and WWWForm: a GET (or a POST with a form or bytes) over real HTTP or file://,
// finished by the player loop; yield it in a coroutine to wait for the answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();
		readonly List<string> fileNames = new List<string>();
		readonly List<string> types = new List<string>();
		readonly string boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
		bool multipart;

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		public void AddField(string fieldName, string value, Encoding e)
		{
			fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? "")));
			fileNames.Add(null);
			// The part's charset is always labelled utf-8, and the url-encoded body below decodes
			// every field as UTF-8, so a field added with another Encoding is mislabelled or
			// garbled. Unity names the given encoding's charset instead.
			types.Add("text/plain; charset=\"utf-8\"");
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			multipart = true;
			fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0]));
			fileNames.Add(fileName ?? (fieldName + ".dat"));
			types.Add(mimeType ?? "application/octet-stream");
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				if (!multipart)
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < fields.Count; i++)
					{
						if (i > 0) sb.Append('&');
						sb.Append(Uri.EscapeDataString(fields[i].Key)).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(fields[i].Value)));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				MemoryStream ms = new MemoryStream();
				for (int i = 0; i < fields.Count; i++)
				{
					StringBuilder head = new StringBuilder();
					head.Append("--").Append(boundary).Append("\r\n");
					head.Append("Content-Disposition: form-data; name=\"").Append(fields[i].Key).Append('"');
					if (fileNames[i] != null) head.Append("; filename=\"").Append(fileNames[i]).Append('"');
					head.Append("\r\nContent-Type: ").Append(types[i]).Append("\r\n\r\n");
					byte[] hb = Encoding.UTF8.GetBytes(head.ToString());
					ms.Write(hb, 0, hb.Length);
					ms.Write(fields[i].Value, 0, fields[i].Value.Length);
					ms.Write(new byte[] { 13, 10 }, 0, 2);
				}
				byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
				ms.Write(end, 0, end.Length);
				return ms.ToArray();
			}
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable, IPendingRequest
	{
		readonly Task<HttpResult> task;
		readonly DateTime started = DateTime.UtcNow;
		HttpResult result;
		Texture2D textureValue;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			task = Http.Send(postData == null ? "GET" : "POST", url, postData, headers, 30);
			Engine.TrackRequest(this);
		}

		Task IPendingRequest.Task { get { return task; } }
		DateTime IPendingRequest.Started { get { return started; } }
		void IPendingRequest.Finish() { result = task.Result; }

		public string url { get; private set; }
		public bool isDone { get { return result != null; } }
		public override bool keepWaiting { get { return result == null; } }
		/// <summary>
		/// Only 0 or 1 here. Unity reports the fraction downloaded so far.
		/// </summary>
		public float progress { get { return result != null ? 1f : 0f; } }
		public float uploadProgress { get { return result != null ? 1f : 0f; } }
		public int bytesDownloaded { get { return result != null ? result.body.Length : 0; } }

		public string error
		{
			get
			{
				if (result == null) return null;
				if (result.networkError != null) return result.networkError;
				if (result.status >= 400) return Http.StatusText(result.status);
				return null;
			}
		}

		public byte[] bytes { get { return result != null ? result.body : new byte[0]; } }

		public string text
		{
			get
			{
				if (result == null) return "";
				byte[] b = result.body;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return result != null ? new Dictionary<string, string>(result.headers) : new Dictionary<string, string>(); }
		}

		public Texture2D texture
		{
			get
			{
				if (textureValue == null)
				{
					textureValue = new Texture2D(2, 2);
					if (result != null) textureValue.LoadImage(result.body);
				}
				return textureValue;
			}
		}
		public Texture2D textureNonReadable { get { return texture; } }

		// The bytes are no bundle this stand-in can read: null, as Unity gives for bytes that are no bundle.
		public AssetBundle assetBundle { get { return result != null && result.networkError == null ? AssetBundle.LoadFromMemory(result.body) : null; } }

		public void Dispose() { }

		public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }
		/// <summary>
		/// The Encoding argument is ignored and the text is always escaped as UTF-8, unlike Unity,
		/// which escapes with the encoding given. UnEscapeURL below does the same.
		/// </summary>
		public static string EscapeURL(string s, Encoding e) { return EscapeURL(s); }
		public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace("+", " ")); }
		public static string UnEscapeURL(string s, Encoding e) { return UnEscapeURL(s); }
	}
}
