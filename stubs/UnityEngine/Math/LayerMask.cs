// Stand-in for UnityEngine.LayerMask (engine stand-in): a bit mask of layers. The layer table plays the project's
// layer settings: Unity's built-in layers plus the user layers the project's code names.
namespace UnityEngine
{
	public struct LayerMask
	{
		internal static readonly string[] names = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Static", "Ground", "WalkableSurface", "Dynamic", "Vehicle", "VehicleInterior", "CharProxy", "Interactible",
			"InvisibleToMainCam", "Wheels", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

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
