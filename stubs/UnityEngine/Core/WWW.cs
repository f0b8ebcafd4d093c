// Stand-in for the Unity engine: WWW (HTTP and file requests over HttpClient, done on a background task) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed partial class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

		readonly string m_Url;
		volatile bool m_IsDone;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		string m_Text;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		readonly bool m_AsBundle;
		AssetBundle m_AssetBundle;
		bool m_Disposed;

		/// <summary>GET request.</summary>
		public WWW(string url) : this(url, null, null, false) { }

		/// <summary>POST of the form's fields (url-encoded, or multipart when it has binary data).</summary>
		public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null, false) { }

		public WWW(string url, byte[] postData) : this(url, postData, null, false) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, false) { }

		WWW(string url, byte[] postData, Dictionary<string, string> headers, bool asBundle)
		{
			m_Url = url;
			m_AsBundle = asBundle;
			Task.Run(() => Run(url, postData, headers));
		}

		/// <summary>Loads an asset bundle (a folder or a zip archive, by path, file:// or http URL); the version and crc are not checked.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, null, null, true); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, null, null, true); }

		async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri;
				bool isHttp = Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
				if (!isHttp)
				{
					string path = uri != null && uri.IsFile ? uri.LocalPath : url;
					if (m_AsBundle)
					{
						m_AssetBundle = AssetBundle.Open(path, null);
						if (m_AssetBundle == null) m_Error = "Cannot load cached AssetBundle. A file of the same name is already loaded from another AssetBundle, or it could not be read: " + url;
					}
					else if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
					else m_Error = "Couldn't open file " + path;
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri))
				{
					string contentType = null;
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = h.Value; continue; }
							request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
					}
					using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
					{
						m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						Dictionary<string, string> rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						rh["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
						m_ResponseHeaders = rh;
						if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
						else if (m_AsBundle)
						{
							m_AssetBundle = AssetBundle.Open(null, m_Bytes);
							if (m_AssetBundle == null) m_Error = "The AssetBundle '" + url + "' can't be loaded because it was not built with the right version or build target.";
						}
					}
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				m_IsDone = true;
			}
		}

		public string url { get { return m_Url; } }
		public bool isDone { get { return m_IsDone; } }
		/// <summary>
		/// Jumps from 0 to 1 only when the request finishes, unlike Unity, which reports fractional
		/// progress as data moves. uploadProgress below does the same.
		/// </summary>
		public float progress { get { return m_IsDone ? 1f : 0f; } }
		public float uploadProgress { get { return m_IsDone ? 1f : 0f; } }
		/// <summary>
		/// Stays 0 until the request has finished, whereas Unity counts bytes as they arrive.
		/// </summary>
		public int bytesDownloaded { get { return m_IsDone ? m_Bytes.Length : 0; } }

		/// <summary>Null while running or on success; the failure message otherwise.</summary>
		public string error { get { return m_IsDone ? m_Error : null; } }

		public byte[] bytes { get { return m_IsDone ? m_Bytes : new byte[0]; } }

		public string text
		{
			get
			{
				if (!m_IsDone) return "";
				if (m_Text == null)
				{
					int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
					m_Text = Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
				}
				return m_Text;
			}
		}

		public Dictionary<string, string> responseHeaders { get { return m_IsDone ? m_ResponseHeaders : new Dictionary<string, string>(); } }

		public AssetBundle assetBundle { get { return m_IsDone ? m_AssetBundle : null; } }

		/// <summary>
		/// A texture sized from the downloaded PNG or JPEG header (pixels are not decoded: nothing is drawn);
		/// 8x8 when the data is no image, as the engine's error texture.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				int w, h;
				if (!m_IsDone || !ImageSize(m_Bytes, out w, out h)) { w = 8; h = 8; }
				Texture2D t = new Texture2D(w, h);
				t.name = m_Url;
				return t;
			}
		}

		static bool ImageSize(byte[] b, out int width, out int height)
		{
			width = height = 0;
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G')
			{
				width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				return width > 0 && height > 0;
			}
			if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
			int i = 2;
			while (i + 9 < b.Length)
			{
				if (b[i] != 0xFF) { i++; continue; }
				byte marker = b[i + 1];
				int length = (b[i + 2] << 8) | b[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = (b[i + 5] << 8) | b[i + 6];
					width = (b[i + 7] << 8) | b[i + 8];
					return width > 0 && height > 0;
				}
				i += 2 + length;
			}
			return false;
		}

		/// <summary>
		/// Only sets a flag that nothing here reads, so the background request keeps running,
		/// whereas Unity's Dispose aborts the download and releases its data.
		/// </summary>
		public void Dispose() { m_Disposed = true; }

		/// <summary>Form-style escaping: '+' for spaces, %xx for the rest.</summary>
		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e) { return s == null ? null : System.Web.HttpUtility.UrlEncode(s, e); }
		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e) { return s == null ? null : System.Web.HttpUtility.UrlDecode(s, e); }
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> m_Files = new List<Tuple<string, byte[], string, string>>();
		readonly string m_Boundary = "----FormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		/// <summary>
		/// The encoding argument is ignored and the value is later written as UTF-8, unlike Unity,
		/// which encodes the value with the given encoding.
		/// </summary>
		public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_Files.Add(Tuple.Create(fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_Files.Count > 0 ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		/// <summary>The request body: url-encoded fields, or multipart/form-data when binary data was added.</summary>
		public byte[] data
		{
			get
			{
				if (m_Files.Count == 0)
				{
					StringBuilder sb = new StringBuilder();
					foreach (KeyValuePair<string, string> f in m_Fields)
					{
						if (sb.Length > 0) sb.Append('&');
						sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				MemoryStream ms = new MemoryStream();
				Action<string> write = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
				foreach (KeyValuePair<string, string> f in m_Fields)
				{
					write("--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
					write(f.Value + "\r\n");
				}
				foreach (Tuple<string, byte[], string, string> f in m_Files)
				{
					write("--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
					ms.Write(f.Item2, 0, f.Item2.Length);
					write("\r\n");
				}
				write("--" + m_Boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}
}
