using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace GARRETRA
{
	/// <summary>
	/// Scratch objects (_tmpFace and the pair list) live in static fields, so these helpers must
	/// not run concurrently or reenter one another.
	/// </summary>
	public static class GeometryHelper
	{
		#region Inner classes and structs

		public enum LineIntersection
		{
			None = 0,
			Contained = 1,
			Intersects = 2,
			IntersectsOutside = 3,
		}

		public class Face
		{
			public Vector3 center;
			public Vector3 normal;
			public Vector3 widthAxis;
			public Vector2 size;

			public Face()
			{}

			/// <summary>
			/// faceIndex runs 0 to 5: pairs (0,1), (2,3) and (4,5) lie on the right, up and fwd
			/// axes, and odd indices flip the normal. Example: faceIndex 3 gives normal -up, center
			/// = box.center - up * 0.5 * size.y, and size = (size.z, size.x), so size.x always
			/// matches widthAxis (fwd here).
			/// </summary>
			public void initFromBox(Box box, int faceIndex)
			{
				int plane = faceIndex / 2;
				switch (plane)
				{
					case 0:
						normal = box.right;
						widthAxis = box.up;
						break;

					case 1:
						normal = box.up;
						widthAxis = box.fwd;
						break;

					default:
						normal = box.fwd;
						widthAxis = box.right;
						break;
				}

				if (faceIndex % 2 > 0)
					normal = -normal;

				center = box.center + normal * 0.5f * box.size[plane];
				size.x = box.size[(plane + 1) % 3];
				size.y = box.size[(plane + 2) % 3];
			}
		}

		public class Triangle
		{
			public readonly Vector3[] vertices = new Vector3[3];
			/// <summary>
			/// One-element copy of vertices[0], so it can be passed as a point set; along the
			/// triangle normal every vertex projects to the same value.
			/// </summary>
			public readonly Vector3[] firstVertex = new Vector3[1];
			private readonly Vector3[] _edges = new Vector3[3];

			public Triangle()
			{}

			public Vector3 normal { get; private set; }

			public Vector3[] edges
			{
				get { return _edges; }
			}

			/// <summary>
			/// edges[i] runs from vertex i to vertex i+1, so edges[2] closes the loop back to
			/// vertex 0. A degenerate triangle leaves a zero normal.
			/// </summary>
			public Triangle init([NotNull] Vector3[] triangle)
			{
				if (triangle.Length != 3)
					throw new ArgumentException("GeometryHelper.Triangle: The triangle needs to have 3 edges!");

				for (int i = 0; i < 3; ++i)
				{
					vertices[i] = triangle[i];
					edges[i] = triangle[(i + 1) % 3] - triangle[i];
				}
				firstVertex[0] = vertices[0];
				normal = HelperFunctions.cross(edges[0], edges[1]).normalized;
				return this;
			}

			public bool isCCW()
			{
				return HelperFunctions.dot(HelperFunctions.cross(edges[0], normal), edges[2]) < 0;
			}

			/// <summary>
			/// cross(normal, edge) points to the interior side of each edge. A point is rejected
			/// only when strictly outside one edge, so points on an edge or corner count as inside.
			/// float.Epsilon is the smallest positive float, so the plane test passes practically
			/// only an exact zero distance.
			/// </summary>
			public bool pointInside(Vector3 point, bool testOnPlaneFirst = true)
			{
				if (testOnPlaneFirst && HelperFunctions.dot(point - vertices[0], normal).abs() > float.Epsilon)
					return false;

				for (int i = 0; i < 3; ++i)
				{
					if (HelperFunctions.dot(HelperFunctions.cross(normal, edges[i]), point - vertices[i]) < 0)
						return false;
				}

				return true;
			}

			/// <summary>
			/// Checks if the line intersects with the triangle.
			/// As lines are infinite it returns a relative position between start and end.
			/// Example: relLinePos = 0.0f  -->  P0 (=start)
			///          relLinePos = 0.5f  -->  P0 + ((P1-P0) * 0.5f)  (=midpoint between start and end)
			///          relLinePos = 1.0f  -->  P1 (=end)
			///
			/// Only works if lineDir != Vector.Zero && planeNormal != Vector.Zero
			/// </summary>
			public LineIntersection lineIntersects(Vector3 start, Vector3 end, out float relLinePos)
			{
				// The hit point already lies on the plane, so pointInside skips its plane test.
				// For Contained, relLinePos is 0 and only start is tested.
				LineIntersection result = lineIntersectsPlane(start, end, vertices[0], normal, out relLinePos);
				if (result != LineIntersection.None && pointInside(start + (end - start) * relLinePos, false))
					return result;

				return LineIntersection.None;
			}
		}

		public class Box
		{
			public readonly Vector3[] corners = new Vector3[8];
			public readonly Vector3[] extremes = new Vector3[2];

			public Box()
			{}

			public Vector3 center { get; private set; }
			public Vector3 size { get; private set; }
			public Vector3 right { get; private set; }
			public Vector3 up { get; private set; }
			public Vector3 fwd { get; private set; }

			public Vector3 tfr { get { return corners[0]; } }
			public Vector3 tfl { get { return corners[1]; } }
			public Vector3 trl { get { return corners[2]; } }
			public Vector3 trr { get { return corners[3]; } }
			public Vector3 bfr { get { return corners[4]; } }
			public Vector3 bfl { get { return corners[5]; } }
			public Vector3 brl { get { return corners[6]; } }
			public Vector3 brr { get { return corners[7]; } }

			/// <summary>
			/// Names: t/b = plus/minus up, f/r = plus/minus fwd, r/l = plus/minus right. Corners
			/// 0-3 form the top ring and 4-7 the bottom ring in the same order, so corners[i] and
			/// corners[i + 4] share an edge. brl and tfr are opposite corners; projected on right,
			/// up or fwd they give the box's min and max only while the three axes are
			/// perpendicular.
			/// </summary>
			public void init(Vector3 boxCenter, Vector3 boxRight, Vector3 boxUp, Vector3 boxSize, Vector3? boxFwd = null)
			{
				center = boxCenter;
				size = boxSize;

				if (boxFwd == null)
					boxFwd = HelperFunctions.cross(boxRight, boxUp);
				right = boxRight;
				up = boxUp;
				fwd = boxFwd.Value;

				corners[0] = boxCenter + 0.5f * (boxRight * boxSize.x + boxUp * boxSize.y + boxFwd.Value * boxSize.z);
				corners[1] = boxCenter + 0.5f * (-boxRight * boxSize.x + boxUp * boxSize.y + boxFwd.Value * boxSize.z);
				corners[2] = boxCenter + 0.5f * (-boxRight * boxSize.x + boxUp * boxSize.y + -boxFwd.Value * boxSize.z);
				corners[3] = boxCenter + 0.5f * (boxRight * boxSize.x + boxUp * boxSize.y + -boxFwd.Value * boxSize.z);
				corners[4] = boxCenter + 0.5f * (boxRight * boxSize.x + -boxUp * boxSize.y + boxFwd.Value * boxSize.z);
				corners[5] = boxCenter + 0.5f * (-boxRight * boxSize.x + -boxUp * boxSize.y + boxFwd.Value * boxSize.z);
				corners[6] = boxCenter + 0.5f * (-boxRight * boxSize.x + -boxUp * boxSize.y + -boxFwd.Value * boxSize.z);
				corners[7] = boxCenter + 0.5f * (boxRight * boxSize.x + -boxUp * boxSize.y + -boxFwd.Value * boxSize.z);
				extremes[0] = brl;
				extremes[1] = tfr;
			}

			/// <summary>
			/// Projects the line segment onto the dividing axis of this Box.
			/// It returns all intersections of the ray containing the line segment
			/// with this AABB. If no intersections are found then the function
			/// returns <c>false</c>, otherwise it returns <c>true</c>.
			/// </summary>
			/// <param name="start">The start.</param>
			/// <param name="end">The end.</param>
			/// <param name="addHitPointsTo">Hit points will be added to this list!</param>
			/// <returns>
			/// 	<c>false</c> if none intersections are found; otherwise, <c>true</c>.
			/// </returns>
			public bool lineIntersects(Vector3 start, Vector3 end, List<Vector3> addHitPointsTo)
			{
				return lineIntersectsBox(start, end, this, addHitPointsTo);
			}

			/// <summary>
			/// Separating-axis test over 13 axes: the 3 box axes, the triangle normal and the 9
			/// edge-by-axis cross products. Any axis without overlap proves the shapes apart.
			/// </summary>
			public bool intersectsTriangle(Triangle triangle)
			{
				if (!projectionsOverlap(right, extremes, triangle.vertices))
					return false;

				if (!projectionsOverlap(up, extremes, triangle.vertices))
					return false;

				if (!projectionsOverlap(fwd, extremes, triangle.vertices))
					return false;

				if (!projectionsOverlap(triangle.normal, corners, triangle.firstVertex))
					return false;

				for (int i = 0; i < 3; ++i)
				{
					Vector3 rx = HelperFunctions.cross(triangle.edges[i], right);
					Vector3 ry = HelperFunctions.cross(triangle.edges[i], up);
					Vector3 rz = HelperFunctions.cross(triangle.edges[i], fwd);

					// A zero cross product means the edge is parallel to that box axis and yields
					// no axis, so it is skipped.
					if (rx != Vector.Zero && !projectionsOverlap(rx, corners, triangle.vertices))
						return false;

					if (ry != Vector.Zero && !projectionsOverlap(ry, corners, triangle.vertices))
						return false;

					if (rz != Vector.Zero && !projectionsOverlap(rz, corners, triangle.vertices))
						return false;
				}

				return true;
			}

			/// <summary>
			/// Without a list it stops at the first hit. With a list it tests all 12 edges, adds
			/// every hit, and returns whether this call added any. Only hits within an edge's own
			/// segment count.
			/// </summary>
			public bool edgesHitTriangle(Triangle triangle, List<Vector3> addHitPointsTo = null)
			{
				int cachedHitCount = addHitPointsTo == null ? 0 : addHitPointsTo.Count;

				// Per step: one top ring edge, one vertical edge, one bottom ring edge.
				for (int i = 0; i < 4; ++i)
				{
					// corner edges
					if (edgeIntersectsTriangle(corners[i + 0], corners[(i + 1) % 4 + 0], triangle, addHitPointsTo) &&
						addHitPointsTo == null)
						return true;

					if (edgeIntersectsTriangle(corners[i + 0], corners[i + 4], triangle, addHitPointsTo) &&
						addHitPointsTo == null)
						return true;

					if (edgeIntersectsTriangle(corners[i + 4], corners[(i + 1) % 4 + 4], triangle, addHitPointsTo) &&
						addHitPointsTo == null)
						return true;
				}

				return addHitPointsTo != null && addHitPointsTo.Count > cachedHitCount;
			}

			private bool edgeIntersectsTriangle(Vector3 start, Vector3 end, Triangle triangle, List<Vector3> addHitPointsTo)
			{
				float relLinePos;
				if (triangle.lineIntersects(start, end, out relLinePos) != LineIntersection.Intersects)
					return false;

				if(addHitPointsTo != null)
					addHitPointsTo.Add(start + (end - start) * relLinePos);
				return true;
			}

		}

		#endregion

		private static Box _unitCube = null;
		// Try to keep allocation to a minimum!
		private static Face _tmpFace = new Face();
		/// <summary>
		/// Pool of pairs reused between calls. It grows by one entry when a call needs more, and
		/// only the first _tmpLacyVertexCount entries belong to the current call.
		/// </summary>
		private static readonly List<Pair<float, int>> _tmpLacyFloatIntList = new List<Pair<float, int>>(1024);
		private static int _tmpLacyVertexCount = 0;

		/// <summary>
		/// Checks if the given triangle intersects a unit cube.
		/// The unit cube has the size 1 and is centered around (0, 0, 0).
		/// </summary>
		public static bool triangleIntersectsUnitCube(Triangle triangle)
		{
			if (_unitCube == null)
			{
				_unitCube = new Box();
				_unitCube.init(Vector.Zero, Vector.Right, Vector.Up, Vector.One, Vector.Forward);
			}

			return _unitCube.intersectsTriangle(triangle);
		}

		/// <summary>
		/// Closed intervals, so touching counts as overlap. A zero normal cannot separate anything.
		/// </summary>
		private static bool projectionsOverlap(Vector3 normal, Vector3[] objA, Vector3[] objB)
		{
			// special case
			if (normal == Vector.Zero)
				return true;
			
			float objAMin, objAMax;
			calcProjectionExtremes(objA, normal, out objAMin, out objAMax);
			
			float objBMin, objBMax;
			calcProjectionExtremes(objB, normal, out objBMin, out objBMax);
			
			return objAMin <= objBMax && objBMin <= objAMax;
		}

		/// <summary>
		/// Empty obj leaves min = float.MaxValue and max = float.MinValue, which then overlaps
		/// nothing.
		/// </summary>
		private static void calcProjectionExtremes(Vector3[] obj, Vector3 normal, out float min, out float max)
		{
			min = float.MaxValue;
			max = float.MinValue;
			foreach (Vector3 vertex in obj)
			{
				float dot = HelperFunctions.dot(normal, vertex);
				min = Mathf.Min(min, dot);
				max = Mathf.Max(max, dot);
			}
		}

		/// <summary>
		/// Clips against the cube of side 1 centered at the origin. Appends the clipped part and
		/// returns false when nothing with area lies inside.
		/// </summary>
		public static bool cutTriangleInsideUnitCube(Triangle triangle, List<Vector3> addVerticesTo,
		                                             List<int> addIndicesTo)
		{
			using (TempList<Vector3> vertices = TempList<Vector3>.acquire())
			using (TempList<int> indicesBuffer = TempList<int>.acquire())
			{
				AABB unitCubeAABB = new AABB(-Vector.One * 0.5f, Vector.One * 0.5f);
				foreach (Vector3 vertex in triangle.vertices)
				{
					if(unitCubeAABB.contains(vertex))
						vertices.Add(vertex);
				}

				// All three corners inside: the triangle is kept unchanged.
				if (vertices.Count == 3)
				{
					indicesBuffer.Add(0);
					indicesBuffer.Add(1);
					indicesBuffer.Add(2);
				}
				else
				{
					// Polygon points are the inside corners, triangle edges crossing cube faces,
					// and cube edges crossing the triangle.
					for (int i = 0; i < 3; ++i)
						_unitCube.lineIntersects(triangle.vertices[i], triangle.vertices[(i + 1) % 3], vertices);
					_unitCube.edgesHitTriangle(triangle, vertices);

					// Fewer than three points bound no area, so nothing is appended.
					if (vertices.Count < 3)
					{
						if(vertices.Count > 0)
							Debug.LogError("CODE BUG!! " + vertices.Count + " vertices were found when cutting a triangle with a box, that's not possible!");
						return false;
					}

					triangulatePolygon(vertices, triangle.normal, indicesBuffer, triangle.isCCW());
				}

				// Indices are shifted by the caller's current vertex count because the vertices
				// are appended after it. Example: with 10 existing vertices, 0, 1, 2 become 10,
				// 11, 12.
				int vertexOffset = addVerticesTo.Count;
				for(int i = 0; i < indicesBuffer.Count; ++i)
					indicesBuffer[i] += vertexOffset;
				addIndicesTo.AddRange(indicesBuffer);
				addVerticesTo.AddRange(vertices);
			}

			return true;
		}

		/// <summary>
		/// Projects the line segment onto the dividing axis of the given AABB.
		/// It returns all intersections of the ray containing the line segment
		/// with the specified AABB. If no intersections are found then the function
		/// returns <c>false</c>, otherwise it returns <c>true</c>.
		/// </summary>
		/// <param name="lineStart">The start of the line segment.</param>
		/// <param name="lineEnd">The end of the line segment</param>
		/// <param name="box">The bounding box to test against.</param>
		/// <param name="addHitPointsTo">Hit points will be added to this array!</param>
		/// <returns>
		/// 	<c>false</c> if none intersections are found; otherwise, <c>true</c>.
		/// </returns>
		public static bool lineIntersectsBox(Vector3 lineStart, Vector3 lineEnd, Box box, List<Vector3> addHitPointsTo)
		{
			bool result = false;
			for (int i = 0; i < 6; ++i)
			{
				_tmpFace.initFromBox(box, i);
				float lineRealPos;
				if (lineIntersectsRect(lineStart, lineEnd, _tmpFace, out lineRealPos) == LineIntersection.Intersects)
				{
					result = true;
					addHitPointsTo.Add(Vector3.Lerp(lineStart, lineEnd, lineRealPos));
				}
			}

			return result;
		}

		/// <summary>
		/// Checks if a line intersects with a rect.
		/// As lines are infinite it returns a relative position between start and end.
		/// Example: relLinePos = 0.0f  -->  P0 (=start)
		///          relLinePos = 0.5f  -->  P0 + ((P1-P0) * 0.5f)  (=midpoint between start and end)
		///          relLinePos = 1.0f  -->  P1 (=end)
		///
		/// Only works if lineDir != Vector.Zero && planeNormal != Vector.Zero
		/// </summary>
		public static LineIntersection lineIntersectsRect(Vector3 lineStart, Vector3 lineEnd, Face face, out float relLinePos)
		{
			return lineIntersectsRect(lineStart, lineEnd, face.center, face.normal, face.widthAxis, face.size, out relLinePos);
		}
		
		/// <summary>
		/// Any non-None result, including IntersectsOutside, is checked against half the rect size
		/// along rectXAxis and cross(rectXAxis, rectNormal). The bounds are inclusive.
		/// </summary>
		public static LineIntersection lineIntersectsRect(Vector3 lineStart, Vector3 lineEnd, Vector3 rectCenter, Vector3 rectNormal, Vector3 rectXAxis, Vector2 rectSize, out float relLinePos)
		{
			LineIntersection result = lineIntersectsPlane(lineStart, lineEnd, rectCenter, rectNormal, out relLinePos);
			if (result != LineIntersection.None)
			{
				Vector3 pos = lineStart + (lineEnd - lineStart) * relLinePos;
				Vector3 diff = pos - rectCenter;
				if (diff != Vector.Zero && (HelperFunctions.dot(diff, rectXAxis).abs() > 0.5f * rectSize.x || HelperFunctions.dot(diff, HelperFunctions.cross(rectXAxis, rectNormal)).abs() > 0.5f * rectSize.y))
					return LineIntersection.None;
			}

			return result;
		}

		/// <summary>
		/// Checks if a line intersects with a plane.
		/// As the line is infinite it returns a relative position between start and end.
		/// Example: relLinePos = 0.0f  -->  P0 (=start)
		///          relLinePos = 0.5f  -->  P0 + ((P1-P0) * 0.5f)  (=midpoint between start and end)
		///          relLinePos = 1.0f  -->  P1 (=end)
		///
		/// Only works if (lineEnd - lineStart) != Vector.Zero && planeNormal != Vector.Zero
		/// </summary>
		/// <param name="fromFrontOnly">True if only intersections from the normal should be counted. Otherwise false</param>
		public static LineIntersection lineIntersectsPlane(Vector3 lineStart, Vector3 lineEnd, Vector3 planePoint, Vector3 planeNormal, out float relLinePos, bool fromFrontOnly=false)
		{
			// relLinePos = dot(start - point, n) / -dot(end - start, n). Example: start (0,2,0),
			// end (0,-2,0), plane y = 0 with normal up gives 2 / 4 = 0.5.
			float distPreNormalized = -HelperFunctions.dot(lineEnd - lineStart, planeNormal);
			// A negative value means the line moves along the normal, i.e. it approaches from
			// behind.
			if (fromFrontOnly && distPreNormalized < 0)
			{
				relLinePos = 0;
				return LineIntersection.None;
			}

			float distPostNormalized = HelperFunctions.dot(lineStart - planePoint, planeNormal);

			// Only an exact or denormal zero counts as parallel. Contained means start lies on the
			// plane.
			if (HelperFunctions.abs(distPreNormalized) <= float.Epsilon)
			{
				// line is parallel to plane
				relLinePos = 0;
				return HelperFunctions.abs(distPostNormalized) <= float.Epsilon ? LineIntersection.Contained : LineIntersection.None;
			}

			relLinePos = distPostNormalized / distPreNormalized;
			// Both ends inclusive: 0 and 1 count as Intersects.
			return (0 <= relLinePos && relLinePos <= 1) ? LineIntersection.Intersects : LineIntersection.IntersectsOutside;
		}

		/// <summary>
		/// Checks if a straight intersects with a sphere.
		/// 
		/// Only works if lineDir != Vector.Zero
		/// </summary>
		public static int lineIntersectsSphere(Vector3 lineDir, Vector3 lineOrigin, Vector3 sphereCenter, float sphereRadius, List<float> distances)
		{
			// Solves |origin + t * dir - center|^2 = r^2 with a leading coefficient of 1, so
			// lineDir must be unit length for true distances. Example: origin (0,0,-5), dir
			// (0,0,1), r = 1 gives b = -5, d = 1, distances 6 and 4. Appends without clearing; a
			// tangent adds the same distance twice.
			Vector3 centerDir = lineOrigin - sphereCenter;
			float b = HelperFunctions.dot(lineDir, centerDir);

			float d = b.squared() - centerDir.sqrMagnitude + sphereRadius.squared();
			int ret = 0;
			if (d == 0)
				ret = 1;
			else if (d > 0)
				ret = 2;
			else
				return ret;

			float x = Mathf.Sqrt(d);
			distances.Add(-b + x);
			distances.Add(-b - x);
			return ret;
		}

		/// <summary>
		/// Returns the smaller and larger projection of the two endpoints.
		/// </summary>
		public static void calcLineProjectionExtremes(Vector2 lineStart, Vector2 lineEnd, Vector2 projectionVector, out float min, out float max)
		{
			min = float.MaxValue;
			max = float.MinValue;
			float dot = HelperFunctions.dot(projectionVector, lineStart);
			min = Mathf.Min(min, dot);
			max = Mathf.Max(max, dot);
			
			dot = HelperFunctions.dot(projectionVector, lineEnd);
			min = Mathf.Min(min, dot);
			max = Mathf.Max(max, dot);
		}

		/// <summary>
		/// Checks if a line intersects with a straight.
		/// As the line is infinite it returns a relative position between start and end.
		/// Example: relLinePos = 0.0f  -->  P0 (=start)
		///          relLinePos = 0.5f  -->  P0 + ((P1-P0) * 0.5f)  (=midpoint between start and end)
		///          relLinePos = 1.0f  -->  P1 (=end)
		///
		/// Only works if (lineEnd - lineStart) != Vector.Zero && straightNormal != Vector.Zero
		/// </summary>
		public static LineIntersection lineIntersectsStraight(Vector2 lineStart, Vector2 lineEnd, Vector2 pointOnStraight, Vector2 straightNormal, out float relLinePos, bool fromFrontOnly = false)
		{
			float distPreNormalized = -HelperFunctions.dot(lineEnd - lineStart, straightNormal);
			if (fromFrontOnly && distPreNormalized < 0)
			{
				relLinePos = 0;
				return LineIntersection.None;
			}
			
			float distPostNormalized = HelperFunctions.dot(lineStart - pointOnStraight, straightNormal);
			
			if (HelperFunctions.abs(distPreNormalized) <= float.Epsilon)
			{
				// line is parallel to plane
				relLinePos = 0;
				return HelperFunctions.abs(distPostNormalized) <= float.Epsilon ? LineIntersection.Contained : LineIntersection.None;
			}
			
			relLinePos = distPostNormalized / distPreNormalized;
			return (0 <= relLinePos && relLinePos <= 1) ? LineIntersection.Intersects : LineIntersection.IntersectsOutside;
		}

		/// <summary>
		/// Intersects Lines.
		/// </summary>
		/// <remarks>
		/// 	Intersects the segment line1Start---line1End with the segment line2Start---line2End.
		/// 	The arguments may be in any coordinate space with 2 dimensions labeled x and y.
		/// </remarks>
		/// <returns>
		///     <c>LineIntersection.Intersects</c>, if the segments intersect, otherwise <c>LineIntersection.None</c>.
		///     If there is no intersection, intersectionPoint is set to the default value.
		/// </returns>
		public static LineIntersection lineIntersectsLine(Vector2 line1Start, Vector2 line1End, Vector2 line2Start, Vector2 line2End, out Vector2 intersectionPoint)
		{
			// Ax + By = C
			float a1 = line1End.x - line1Start.x;
			float b1 = line1End.y - line1Start.y;
			float c1 = line2End.x - line2Start.x;
			float d1 = line2End.y - line2Start.y;

			// det is the 2D cross product of the two directions. It is zero for parallel or
			// collinear segments, so overlapping collinear segments also return None.
			float det = (-c1 * b1) + (a1 * d1);

			if (det == 0)
			{
				intersectionPoint = new Vector2();
				return LineIntersection.None;
			}

			// s is the fraction along segment 1 and r along segment 2; both are inclusive, so
			// touching endpoints count. Example: (0,0)-(2,0) with (1,-1)-(1,1) gives det 4, r = s
			// = 0.5, point (1,0).
			float r = ((-b1 * (line1Start.x - line2Start.x)) + (a1 * (line1Start.y - line2Start.y))) / det;
			float s = ((c1 * (line1Start.y - line2Start.y)) - (d1 * (line1Start.x - line2Start.x))) / det;

			if (r >= 0 && r <= 1 && s >= 0 && s <= 1)
			{
				intersectionPoint = new Vector2();
				intersectionPoint.x = line1Start.x + (s * (a1));
				intersectionPoint.y = line1Start.y + (s * (b1));
				return LineIntersection.Intersects;
			}

			intersectionPoint = new Vector2();
			return LineIntersection.None;
		}

		/// <summary>
		/// Fans around vertices[0]; points may come in any order but must outline a convex polygon.
		/// </summary>
		public static void triangulatePolygon(List<Vector3> vertices, Vector3 faceNormal, List<int> indexBuffer, bool ccw=false)
		{
			if (vertices.Count < 3)
				return;

			Vector3 first = vertices[0];

			Vector3 edge = Vector.Zero;
			int startFrom;
			// The reference edge is the first vertex that differs from vertices[0]. If all
			// coincide, nothing is added.
			for (startFrom = 1; startFrom < vertices.Count; startFrom++)
			{
				Vector3 tmp = vertices[startFrom] - first;
				if (tmp != Vector.Zero)
				{
					edge = tmp.normalized;
					break;
				}
			}
			if (edge == Vector.Zero)
				return;

			Vector3 perpDir = HelperFunctions.cross(faceNormal, edge);
			if (ccw)
				perpDir = -perpDir;

			_tmpLacyVertexCount = 0;
			for(int i = 1; i < vertices.Count; ++i)
			{
				Vector3 dir = vertices[i] - first;
				// Signed angle in [-180, 180] degrees, with the side of perpDir giving the sign.
				// ccw flips perpDir, which reverses the order and the winding.
				float angle = Vector3.Angle(dir, edge) * Mathf.Sign(HelperFunctions.dot(dir, perpDir));
				_tmpLacyVertexCount++;
				if (_tmpLacyVertexCount == _tmpLacyFloatIntList.Count+1)
					_tmpLacyFloatIntList.Add(new Pair<float, int>());
				else if (_tmpLacyVertexCount > _tmpLacyFloatIntList.Count)
					Debug.LogError("lacy list too short!!");

				Pair<float, int> pair = _tmpLacyFloatIntList[_tmpLacyVertexCount - 1];
				pair.first = angle;
				pair.second = i;
			}
			// Ascending angle. Each neighbouring pair plus vertex 0 forms one triangle. Example: 5
			// vertices give 4 entries, 3 triangles, 9 indices.
			_tmpLacyFloatIntList.Sort(0, _tmpLacyVertexCount, PairFloatTComparer<int>.comparer);

			for (int i = 0; i < _tmpLacyVertexCount - 1; i++)
			{
				indexBuffer.Add(0);
				indexBuffer.Add(_tmpLacyFloatIntList[i].second);
				indexBuffer.Add(_tmpLacyFloatIntList[i+1].second);
			}
		}

		
		private class PairFloatTComparer<T> : IComparer<Pair<float, T>>
		{
			private static readonly PairFloatTComparer<T> _comparer = new PairFloatTComparer<T>();

			public static PairFloatTComparer<T> comparer
			{
				get { return _comparer; }
			}

			private PairFloatTComparer()
			{}

			/// <summary>
			/// Only the angle is compared. List.Sort is unstable, so equal angles keep no fixed
			/// order.
			/// </summary>
			public int Compare(Pair<float, T> x, Pair<float, T> y)
			{
				return x.first.CompareTo(y.first);
			}
		}
	}
}
