// Stand-in for UnityEngine textures (engine stand-in): Texture, Texture2D (a kept pixel array; image files through System.Drawing), RenderTexture, Cubemap, MovieTexture, Sprite. Nothing is drawn or played.
using System;
using System.IO;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11, RFloat = 14, RHalf = 15 }
	public enum RenderTextureReadWrite { Default, Linear, sRGB }

	public class Texture : Object
	{
		protected int m_width, m_height;
		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		Color[] _pixels;
		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear = false)
		{
			m_width = width; m_height = height; this.format = format;
			mipmapCount = mipmap ? 1 + (int)Math.Log(Math.Max(1, Math.Max(width, height)), 2) : 1;
			_pixels = new Color[width * height];
		}

		int wrap(int v, int n) { return wrapMode == TextureWrapMode.Repeat ? ((v % n) + n) % n : Mathf.Clamp(v, 0, n - 1); }
		public Color GetPixel(int x, int y) { return m_width == 0 || m_height == 0 ? default(Color) : _pixels[wrap(y, m_height) * m_width + wrap(x, m_width)]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) _pixels[y * m_width + x] = c; }
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * m_width - 0.5f, y = v * m_height - 0.5f;
			int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			return Color.Lerp(Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx), Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx), fy);
		}
		/// <summary>
		/// miplevel is ignored here, so every level returns the full-size pixels; Unity returns the
		/// smaller pixels of that mip level.
		/// </summary>
		public Color[] GetPixels(int miplevel = 0) { return (Color[])_pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
		{
			var r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
			return r;
		}
		public void SetPixels(Color[] colors, int miplevel = 0)
		{
			if (colors.Length != _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, _pixels, colors.Length);
		}
		/// <summary>
		/// Apply does nothing here; in Unity it uploads the pixels to the GPU and, by default,
		/// rebuilds the mipmaps.
		/// </summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
		public void Compress(bool highQuality) { }
		public bool Resize(int width, int height) { m_width = width; m_height = height; _pixels = new Color[width * height]; return true; }
		// Reads from the screen or the active render texture; nothing is drawn there, so the pixels stay as they are.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }

		// Image files go through System.Drawing: rows are stored bottom-up as in Unity.
		internal bool loadImage(byte[] data)
		{
			try
			{
				using (var bmp = new System.Drawing.Bitmap(new MemoryStream(data)))
				{
					Resize(bmp.Width, bmp.Height);
					for (int y = 0; y < m_height; y++)
						for (int x = 0; x < m_width; x++)
						{
							var c = bmp.GetPixel(x, m_height - 1 - y);
							_pixels[y * m_width + x] = new Color32(c.R, c.G, c.B, c.A);
						}
				}
				return true;
			}
			catch (Exception) { return false; }
		}
		byte[] encode(System.Drawing.Imaging.ImageFormat fmt)
		{
			using (var bmp = new System.Drawing.Bitmap(Math.Max(1, m_width), Math.Max(1, m_height)))
			using (var ms = new MemoryStream())
			{
				for (int y = 0; y < m_height; y++)
					for (int x = 0; x < m_width; x++)
					{
						Color32 c = _pixels[y * m_width + x];
						bmp.SetPixel(x, m_height - 1 - y, System.Drawing.Color.FromArgb(c.a, c.r, c.g, c.b));
					}
				bmp.Save(ms, fmt);
				return ms.ToArray();
			}
		}
		public byte[] EncodeToPNG() { return encode(System.Drawing.Imaging.ImageFormat.Png); }
		/// <summary>
		/// quality is ignored here, so every JPG uses System.Drawing's default; Unity encodes at
		/// the given quality.
		/// </summary>
		public byte[] EncodeToJPG(int quality = 75) { return encode(System.Drawing.Imaging.ImageFormat.Jpeg); }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
		{
			m_width = width; m_height = height;
		}
		public bool Create() { return true; }
		public void Release() { }
	}

	public class Cubemap : Texture { }

	public class MovieTexture : Texture
	{
		public AudioClip audioClip;
		public bool isPlaying { get; private set; }
		public bool isReadyToPlay { get { return true; } }
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}

	public class Sprite : Object
	{
		/// <summary>
		/// Only the texture's name is kept here; Unity's sprite also takes the rect, pivot and
		/// pixelsPerUnit and keeps the texture.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) { return new Sprite { name = texture.name }; }
	}
}
