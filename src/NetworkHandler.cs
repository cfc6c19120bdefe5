using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The HTTP under the API calls: a GET carries its parameters in the query string, a POST as
/// form fields. The server's session cookie is kept and sent back with every call.
/// </summary>
public static partial class NetworkHandler
{
    public const string HTTP_METHOD_GET = "GET";
    public const string HTTP_METHOD_POST = "POST";

    static string cookie;

    /// <summary>Keeps the cookie a response sets ("name=value", its attributes dropped).</summary>
    public static void KeepCookie(WWW www)
    {
        foreach (KeyValuePair<string, string> h in www.responseHeaders)
        {
            if (string.Equals(h.Key, "Set-Cookie", StringComparison.OrdinalIgnoreCase))
            {
                cookie = h.Value.Split(';')[0];
            }
        }
    }

    public static WWW Send(string url, string method, Hashtable param)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        if (cookie != null) headers["Cookie"] = cookie;
        if (method == HTTP_METHOD_POST)
        {
            WWWForm form = new WWWForm();
            if (param != null)
            {
                foreach (DictionaryEntry e in param)
                {
                    form.AddField(e.Key.ToString(), Text(e.Value));
                }
            }
            foreach (KeyValuePair<string, string> h in form.headers) headers[h.Key] = h.Value;
            return new WWW(url, form.data, headers);
        }

        StringBuilder sb = new StringBuilder(url);
        if (param != null && param.Count > 0)
        {
            sb.Append(url.Contains("?") ? '&' : '?');
            bool first = true;
            foreach (DictionaryEntry e in param)
            {
                if (!first) sb.Append('&');
                first = false;
                sb.Append(Uri.EscapeDataString(e.Key.ToString())).Append('=').Append(Uri.EscapeDataString(Text(e.Value)));
            }
        }
        return new WWW(sb.ToString(), null, headers);
    }

    static string Text(object value)
    {
        if (value == null) return string.Empty;
        if (value is bool) return (bool)value ? "true" : "false";
        if (value is System.Collections.IEnumerable && !(value is string) && !(value is SimpleJSON.JSONNode))
        {
            // a list goes as a JSON array of its items
            SimpleJSON.JSONArray a = new SimpleJSON.JSONArray();
            foreach (object o in (System.Collections.IEnumerable)value) a.Add(new SimpleJSON.JSONData(Text(o)));
            return a.ToString();
        }
        if (value is IFormattable) return ((IFormattable)value).ToString(null, System.Globalization.CultureInfo.InvariantCulture);
        return value.ToString();
    }
}
