/*
 * Builds one static mesh holding as many copies of a base mesh as fit under 65000 vertices. Every
 * vertex of a copy is tagged in uv2 with that copy's texel coordinate in the position texture. The
 * mesh is attached through a MeshFilter and a MeshRenderer with the shared material, and
 * drawMeshNow can also draw it immediately with a given view-projection.
 */
using UnityEngine;


public class MIRenderer : GARRETRAMonoBehaviour
{
    private Mesh _mesh;

    public static int getMaxInstanceCountPerRenderer(Mesh m)
    {
        // Integer division, for example 65000/24 = 2708; a mesh with more than 65000 vertices
        // yields 0.
        return 65000 / m.vertexCount;
    }

    public int init(Mesh mesh, Material material, int instanceOffset, int positionTexRes, float maxInstanceDistance)
    {
        int instanceCount = getMaxInstanceCountPerRenderer(mesh);

        int vertexCount = mesh.vertexCount * instanceCount;
        int indexCount = instanceCount * mesh.triangles.Length;

        float positionTexPixelSize = 1.0f / positionTexRes;

        Vector3[] verts = new Vector3[vertexCount];
        Vector3[] normals = new Vector3[vertexCount];
        Vector4[] tangents = new Vector4[vertexCount];
        Vector2[] uv = new Vector2[vertexCount];
        Vector2[] uv2 = new Vector2[vertexCount];
        int[] triangles = new int[indexCount];


        Vector3[] baseVerts = mesh.vertices;
        Vector3[] baseNormals = mesh.normals;
        Vector4[] baseTangents = mesh.tangents;
        Vector2[] baseUV = mesh.uv;
        int[] baseIndices = mesh.triangles;


        for (int i = 0; i < instanceCount; i++)
        {
            int currInstance = instanceOffset + i;
            // Example with positionTexRes 128 and instance 130: x = ((130 % 128) + 1)/128 = 3/128
            // and y = (130 / 128)/128 = 1/128.
            Vector2 instanceId = new Vector2(((currInstance % positionTexRes) + 1) * positionTexPixelSize, (currInstance / positionTexRes) * positionTexPixelSize);

            int vertexIndex = i * mesh.vertexCount;
            for (int j = 0; j < mesh.vertexCount; j++)
            {
                verts[vertexIndex + j] = (baseVerts[j]);

                // Normals are normalized per copy; tangents are copied only when the base mesh has
                // them, and otherwise the mesh gets none.
                normals[vertexIndex + j] = (baseNormals[j].normalized);

                if (baseTangents != null && baseTangents.Length > 0)
                    tangents[vertexIndex + j] = (baseTangents[j].normalized);

                uv[vertexIndex + j] = (baseUV[j]);
                uv2[vertexIndex + j] = (instanceId);
            }

            int triIndex = i * baseIndices.Length;
            for (int j = 0; j < baseIndices.Length; j++)
                triangles[triIndex + j] = (baseIndices[j] + vertexIndex);
        }



        Mesh m = new Mesh();
        m.vertices = (verts);
        m.normals = (normals);
        m.uv = (uv);
        m.uv2 = (uv2);
        if (baseTangents != null && baseTangents.Length > 0)
            m.tangents = (tangents);

        m.triangles = (triangles);
        m.RecalculateBounds();



        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = m;

        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = material;

        // This replaces the recalculated bounds, in which all copies overlap at the base geometry,
        // with an origin-centred box whose size on each axis is maxInstanceDistance.
        meshFilter.sharedMesh.bounds = new Bounds(Vector.Zero, Vector.One * maxInstanceDistance);


        _mesh = m;
        // The caller adds this count to its running instance offset.
        return instanceCount;
    }



    public void drawMeshNow(Matrix4x4 viewProjection)
    {
        Transform t = transform;
        // Builds the matrix from world position and rotation but local scale.
        Matrix4x4 modelToWorld = Matrix4x4.TRS(t.position, t.rotation, t.localScale);

        Graphics.DrawMeshNow(_mesh, viewProjection * modelToWorld);
    }
}
