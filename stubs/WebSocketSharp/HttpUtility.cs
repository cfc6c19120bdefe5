// Stand-in for websocket-sharp's HttpUtility (WebSocketSharp.Net): only ParseQueryString, which
// reads a query string ("a=1&b=x%20y", a leading '?' allowed) into its name/value pairs.
using System;
using System.Collections.Specialized;

namespace WebSocketSharp.Net
{
	public static class HttpUtility
	{
		public static NameValueCollection ParseQueryString(string query)
		{
			NameValueCollection result = new NameValueCollection();
			if (string.IsNullOrEmpty(query)) return result;
			foreach (string pair in query.TrimStart('?').Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string name = eq < 0 ? null : Decode(pair.Substring(0, eq));
				string value = Decode(eq < 0 ? pair : pair.Substring(eq + 1));
				result.Add(name, value);
			}
			return result;
		}

		static string Decode(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}
	}
}
