// Stand-in for the Unity engine: WWW doing a real HTTP request at once (so runs repeat) and done from the next frame on,
// as the engine's never is in the frame that asks; WWWForm and Ping.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine {
	public sealed class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result; } }
	}

	public sealed class WWW : IDisposable {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		byte[] body = new byte[0];
		readonly int frame = Time.frameCount;

		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return Time.frameCount > frame; } }
		/// <summary>
		/// Only 0 or 1 here; Unity's progress also takes fractions while downloading.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public byte[] bytes { get { return body; } }
		public string text { get { return Encoding.UTF8.GetString(body); } }

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form) {
			this.url = url;
			try {
				HttpResponseMessage res = form == null
					? client.GetAsync(url).GetAwaiter().GetResult()
					: client.PostAsync(url, new FormUrlEncodedContent(form.fields)).GetAwaiter().GetResult();
				body = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
			} catch (Exception e) {
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
		public void Dispose() { }
	}

	public sealed class Ping {
		public Ping(string address) { ip = address; }
		public string ip { get; private set; }
		/// <summary>
		/// Always done, with a fixed time of 1, unlike Unity, whose Ping measures a real reply and
		/// gives -1 until done.
		/// </summary>
		public bool isDone { get { return true; } }
		public int time { get { return 1; } }
	}
}
