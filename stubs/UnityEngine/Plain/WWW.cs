// Stand-in for UnityEngine.WWW and WWWForm (engine stand-in): file:// is read at once, http(s) is fetched in the background with System.Net.WebClient; forms encode as Unity does (url-encoded, or multipart with binary data).
// An audio clip keeps its name and is not decoded: its length is what a .wav header tells (data size / byte rate), otherwise three minutes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> _files = new List<Tuple<string, byte[], string, string>>();
		readonly string _boundary = "----UnityForm" + Guid.NewGuid().ToString("N");

		static string escape(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
		public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			_files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}
		internal Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", _files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + _boundary + "\"" } }; }
		}
		internal byte[] data
		{
			get
			{
				if (_files.Count == 0) return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => escape(f.Key) + "=" + escape(f.Value))));
				var ms = new MemoryStream();
				Action<string> w = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
				foreach (var f in _fields) w("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f.Value + "\r\n");
				foreach (var f in _files)
				{
					w("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
					ms.Write(f.Item2, 0, f.Item2.Length);
					w("\r\n");
				}
				w("--" + _boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		volatile bool _done;
		byte[] _bytes = new byte[0];
		string _error;
		readonly string _url;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			_url = url;
			if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
			{
				string path = Uri.UnescapeDataString(url.Substring(5));
				while (path.StartsWith("//")) path = path.Substring(1);
				try { _bytes = File.ReadAllBytes(path); }
				catch (Exception e) { _error = "Couldn't open file " + path + ": " + e.Message; }
				_done = true;
				return;
			}
			Task.Run(() =>
			{
				try
				{
					using (var client = new WebClient())
					{
						if (headers != null) foreach (var h in headers) client.Headers[h.Key] = h.Value;
						_bytes = postData == null ? client.DownloadData(url) : client.UploadData(url, "POST", postData);
					}
				}
				catch (WebException e)
				{
					var r = e.Response as HttpWebResponse;
					_error = r != null ? (int)r.StatusCode + " " + r.StatusDescription : e.Message;
				}
				catch (Exception e) { _error = e.Message; }
				_done = true;
			});
		}

		public override bool keepWaiting { get { return !_done; } }
		public bool isDone { get { return _done; } }
		public string error { get { return _done ? _error : null; } }
		byte[] bytes { get { return _done ? _bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); LoadImageIntoTexture(t); return t; } }
		/// <summary>
		/// On data that is not an image, the texture here is left as it was; Unity's WWW gives a
		/// small question-mark image instead.
		/// </summary>
		public void LoadImageIntoTexture(Texture2D tex) { tex.loadImage(bytes); }
		public AudioClip GetAudioClip(bool threeD = true) { return new AudioClip { name = Path.GetFileNameWithoutExtension(_url), length = wavLength(bytes) }; }

		static float wavLength(byte[] b)
		{
			if (b.Length >= 36 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF" && Encoding.ASCII.GetString(b, 8, 4) == "WAVE" && BitConverter.ToInt32(b, 28) > 0)
				for (int i = 12, size; i + 8 <= b.Length && (size = BitConverter.ToInt32(b, i + 4)) >= 0; i += 8 + size + (size & 1))
					if (Encoding.ASCII.GetString(b, i, 4) == "data") return (float)size / BitConverter.ToInt32(b, 28);
			return 180f;
		}
		public void Dispose() { }
	}
}
