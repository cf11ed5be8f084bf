// Stand-in for UnityEngine.LayerMask (engine stand-in): a bit mask of layers, named by the project's layer settings
// (Unity's built-in layers plus the user layers the project's code names), shipped as Resources/Layers.txt.
namespace UnityEngine
{
	public struct LayerMask
	{
		// The project's layer settings (Resources/Layers.txt, a layer=name line per named layer), read once.
		static string[] s_names;
		static string[] names
		{
			get
			{
				if (s_names != null) return s_names;
				s_names = new string[32];
				foreach (string line in Resources.Load<TextAsset>("Layers").text.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = line.Split(new[] { '=' }, 2);
					s_names[int.Parse(parts[0])] = parts[1];
				}
				return s_names;
			}
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask m) { return m.m_Mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { m_Mask = i }; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return System.Array.IndexOf(names, layerName);
		}
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l != -1) mask |= 1 << l;
			}
			return mask;
		}
	}
}
