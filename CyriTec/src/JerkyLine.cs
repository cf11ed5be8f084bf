/*
 * At awake, builds a flat strip mesh on a new MeshFilter. It is a ribbon one unit wide, running
 * along local Z from 0 to 1 and split into segments quads, with U running along the length.
 */
using UnityEngine;

[AddComponentMenu("selrolix-studios/Effects/Jerky-Line")]
[RequireComponent(typeof(MeshRenderer))]
public class JerkyLine : GARRETRAMonoBehaviour {
	public int	segments = 8;

	protected override void onAwake() {
		MeshFilter			mf		= gameObject.AddComponent<MeshFilter>();
		Vector3[]			vertices= new Vector3[ (segments + 1) * 2];
		int[]				tris	= new int[segments * 2 * 3];
		Vector2[]			uvs		= new Vector2[ (segments + 1) * 2];
		float				f		= 1.0f / segments;
		int					tCount	= 0;

		for(int i = 0; i <= segments; i++) {
			vertices[i * 2 + 0] = new Vector3(-0.5f, 0.0f, i * f);
			vertices[i * 2 + 1] = new Vector3( 0.5f, 0.0f, i * f);
			uvs[i * 2 + 0] = new Vector2(i * f, 0.0f);
			uvs[i * 2 + 1] = new Vector2(i * f, 1.0f);

			if(i < segments) {
				// Quad i uses vertices 2i, 2i+1, 2i+2 and 2i+3; for example, segments 8 gives 18
				// vertices and 48 triangle indices.
				tris[tCount++] = i * 2 + 1;
				tris[tCount++] = i * 2 + 0;
				tris[tCount++] = (i + 1) * 2;
				tris[tCount++] = i * 2 + 1;
				tris[tCount++] = (i + 1) * 2;
				tris[tCount++] = (i + 1) * 2 + 1;
			}
		}

		Mesh	m	= new Mesh();

		m.vertices = vertices;
		m.triangles = tris;
		m.uv = uvs;
		m.Optimize();

		mf.mesh = m;
	}
}
