// Stand-in for UnityEngine.Transform and RectTransform (engine stand-in): real hierarchy with position/rotation/scale math; RectTransform keeps its rect values with simple rect math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		protected internal Transform() { }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// This multiplies local scales axis by axis and ignores rotation between levels. With a
		/// rotated parent that is scaled unevenly, the result can differ from Unity's matrix-based
		/// lossyScale. SetParent uses it to keep world scale.
		/// </summary>
		public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return _parent == null ? m : _parent.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			p = _localRotation * Vector3.Scale(_localScale, p) + _localPosition;
			return _parent == null ? p : _parent.TransformPoint(p);
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (_parent != null) p = _parent.InverseTransformPoint(p);
			return divide(Quaternion.Inverse(_localRotation) * (p - _localPosition), _localScale);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		static Vector3 divide(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = _localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }

		// --- hierarchy ---
		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t._parent) if (t == parent) return true;
			return false;
		}
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t._children.Find(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, this) || parent != null && parent.IsChildOf(this) || _parent == parent && parent != null) { if (_parent != parent) Debug.LogError("Cannot make a transform its own child."); return; }
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			setParentRaw(parent);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = parent == null ? scale : divide(scale, parent.lossyScale);
			}
			bool isActive = gameObject.activeInHierarchy;
			if (wasActive && !isActive) gameObject.deactivateTree();
			else if (!wasActive && isActive) gameObject.activateTree();
		}
		internal void setParentRaw(Transform parent)
		{
			if (_parent != null) _parent._children.Remove(this);
			_parent = parent;
			if (parent != null) parent._children.Add(this);
		}
		List<Transform> siblings { get { return _parent != null ? _parent._children : null; } }
		/// <summary>
		/// A root transform always reports 0 here. Unity gives its index among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() { return siblings?.IndexOf(this) ?? 0; }
		public void SetSiblingIndex(int index)
		{
			var s = siblings;
			// Nothing happens for a root transform. Unity reorders it among the scene's root
			// objects.
			if (s == null) return;
			s.Remove(this);
			s.Insert(Mathf.Clamp(index, 0, s.Count), this);
		}

		internal virtual void copyTo(Transform dst)
		{
			dst._localPosition = _localPosition;
			dst._localRotation = _localRotation;
			dst._localScale = _localScale;
		}
		internal void replaceBy(Transform nt)
		{
			copyTo(nt);
			if (_parent != null) { _parent._children[_parent._children.IndexOf(this)] = nt; nt._parent = _parent; }
			foreach (Transform c in _children) { c._parent = nt; nt._children.Add(c); }
			_children.Clear();
			_parent = null;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin { get { return _anchorMin; } set { Vector2 a = anchoredPosition; _anchorMin = value; anchoredPosition = a; } }
		public Vector2 anchorMax { get { return _anchorMax; } set { Vector2 a = anchoredPosition; _anchorMax = value; anchoredPosition = a; } }
		public Vector2 pivot { get { return _pivot; } set { Vector2 a = anchoredPosition; _pivot = value; anchoredPosition = a; } }
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		/// <summary>
		/// Under a parent that is not a RectTransform, the parent rect is empty. anchoredPosition
		/// then equals localPosition, and rect size equals sizeDelta, whatever the anchors are.
		/// </summary>
		Rect parentRect { get { RectTransform p = _parent as RectTransform; return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f); } }
		Vector2 anchorReference
		{
			get
			{
				Rect pr = parentRect;
				return new Vector2(pr.x + pr.width * Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x), pr.y + pr.height * Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
			}
		}
		public Vector2 anchoredPosition
		{
			get { Vector3 lp = localPosition; Vector2 r = anchorReference; return new Vector2(lp.x - r.x, lp.y - r.y); }
			set { Vector2 r = anchorReference; localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z); }
		}
		public Rect rect
		{
			get
			{
				Rect pr = parentRect;
				Vector2 d = sizeDelta;
				float w = d.x + pr.width * (_anchorMax.x - _anchorMin.x), h = d.y + pr.height * (_anchorMax.y - _anchorMin.y);
				return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
			}
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Rect pr = parentRect;
			Vector2 d = sizeDelta;
			int i = (int)axis;
			d[i] = size - (i == 0 ? pr.width : pr.height) * (_anchorMax[i] - _anchorMin[i]);
			sizeDelta = d;
		}
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}

		internal override void copyTo(Transform dst)
		{
			base.copyTo(dst);
			RectTransform r = dst as RectTransform;
			if (r == null) return;
			r._anchorMin = _anchorMin; r._anchorMax = _anchorMax; r._pivot = _pivot; r.sizeDelta = sizeDelta;
		}
	}
}
