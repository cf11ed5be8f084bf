// Stand-in for Vectrosity (VectorLine, LineType, Joins): the line's points, width and colour are
// kept on an object with a RectTransform; nothing is drawn. Selected tests a point against the
// segments in the points' own space.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity {
	public enum LineType { Continuous, Discrete }
	public enum Joins { Weld }

	public class VectorLine {
		public string name;
		public List<Vector2> points2;
		public Texture texture;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		public Color color = Color.white;
		public RectTransform rectTransform;

		public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins) {
			this.name = name;
			points2 = points;
			this.texture = texture;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
			rectTransform = new GameObject(name).AddComponent<RectTransform>();
		}

		public void SetColor(Color color) {
			this.color = color;
		}

		public void Draw() {
		}

		public bool Selected(Vector2 p) {
			int step = lineType == LineType.Discrete ? 2 : 1;
			for (int i = 0; i + 1 < points2.Count; i += step) {
				Vector2 a = points2[i], ab = points2[i + 1] - a;
				float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
				if ((a + ab * t - p).magnitude <= lineWidth * 0.5f) return true;
			}
			return false;
		}

		public static void Destroy(ref VectorLine line) {
			if (line == null) return;
			if (line.rectTransform != null) Object.Destroy(line.rectTransform.gameObject);
			line = null;
		}
	}
}
