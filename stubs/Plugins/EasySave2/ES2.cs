// Stand-in for Easy Save 2 (file saving): raw bytes read from and written to the file at the given path.
using System.IO;

public class ES2Settings {
}

public static class ES2 {
	public static void SaveRaw(byte[] bytes, string path, ES2Settings settings = null) {
		string folder = Path.GetDirectoryName(Path.GetFullPath(path));
		Directory.CreateDirectory(folder);
		File.WriteAllBytes(path, bytes);
	}

	public static byte[] LoadRaw(string path, ES2Settings settings = null) {
		return File.ReadAllBytes(path);
	}

	public static bool Exists(string path, ES2Settings settings = null) {
		return File.Exists(path);
	}

	public static void Delete(string path, ES2Settings settings = null) {
		if (File.Exists(path)) File.Delete(path);
	}
}
