// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm over real HTTP (HttpClient, which
// honours the standard http_proxy setting), and the immediate-mode GUI that draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		static int s_nPending;
		/// <summary>Requests still under way.</summary>
		public static int Pending { get { return s_nPending; } }
		readonly Task m_task;
		byte[] m_bytes = new byte[0];
		string m_strError;
		Texture2D m_texture;
		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			System.Threading.Interlocked.Increment(ref s_nPending);
			m_task = Fetch(url, postData, headers);
		}
		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					string type;
					req.Content.Headers.TryAddWithoutValidation("Content-Type", headers != null && headers.TryGetValue("Content-Type", out type) ? type : "application/x-www-form-urlencoded");
				}
				HttpResponseMessage resp = await s_client.SendAsync(req).ConfigureAwait(false);
				m_bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!resp.IsSuccessStatusCode) m_strError = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e) { m_strError = e.GetBaseException().Message; }
			finally { System.Threading.Interlocked.Decrement(ref s_nPending); }
		}
		public string url { get; private set; }
		public bool isDone { get { return m_task.IsCompleted; } }
		/// <summary>
		/// Only 0 or 1 in this stub, unlike Unity, which reports fractional progress while the
		/// download runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_strError : null; } }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
		public Texture2D texture
		{
			get
			{
				if (m_texture == null) { m_texture = new Texture2D(8, 8) { name = url }; if (m_strError == null) m_texture.LoadImage(m_bytes); }
				return m_texture;
			}
		}
		/// <summary>
		/// Does nothing in this stub; Unity's Dispose aborts a request still under way.
		/// </summary>
		public void Dispose() { }
	}

	public class GUIStyle
	{
		public GUIStyle() { }
		/// <summary>
		/// Copies only alignment and fontSize and leaves normal as a new empty state, whereas
		/// Unity's copy constructor copies the whole style.
		/// </summary>
		public GUIStyle(GUIStyle other) { if (other != null) { alignment = other.alignment; fontSize = other.fontSize; } }
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}
	public class GUIStyleState { public Color textColor { get; set; } }
	public class GUISkin : Object { public GUIStyle label { get; set; } = new GUIStyle(); }
	public static class GUI
	{
		public delegate void WindowFunction(int id);
		public static Color color { get; set; } = Color.white;
		public static GUISkin skin { get; set; } = new GUISkin();
		/// <summary>
		/// Never calls func and returns clientRect unchanged, whereas Unity runs func to draw the
		/// contents and returns the rect as moved by dragging.
		/// </summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
		public static void DragWindow(Rect position) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, string text) { }
	}
}
