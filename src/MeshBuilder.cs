using UnityEngine; 
using System.Collections.Generic;

/// <summary>
/// Collects vertex data and triangle indices, then bakes them into a Mesh; indices are three per
/// triangle and must point at existing vertices.
/// </summary>
public class MeshBuilder 
{
    // The vertex data.
    private List<Vector3> mVertices = new List<Vector3>();
    public List<Vector3> Vertices
    {
        get { return mVertices; }
    }

    private List<Vector3> mNormals = new List<Vector3>();
    public List<Vector3> Normals
    {
        get { return mNormals; }
    }

    private List<Vector2> mUVs = new List<Vector2>();
    public List<Vector2> UVs
    {
        get { return mUVs; }
    }

    private List<Color> mColors = new List<Color>();
    public List<Color> Colors
    {
        get { return mColors; }
    }

    private List<int> mIndices = new List<int>();

    // Add a triangle to the mesh.
    public void AddTriangle(int index0, int index1, int index2)
    {
        mIndices.Add(index0);
        mIndices.Add(index1);
        mIndices.Add(index2);
    }

    //! Create the mesh.
    /*! Clients must use the vertex and triangle/quad methods in the MeshBuilder class to construct the mesh before calling CreateMesh.*/
    public Mesh CreateMesh()
    {
        Mesh mesh = new Mesh();
        mesh.vertices = mVertices.ToArray();
        mesh.triangles = mIndices.ToArray();
        // UVs, normals and colors are applied only when their count equals the vertex count;
        // otherwise they are silently left out.
        if (mUVs.Count == mVertices.Count)
        {
            mesh.uv = mUVs.ToArray();
        }
        if (mNormals.Count == mVertices.Count)
        {
            mesh.normals = mNormals.ToArray();
        }
        if (mColors.Count == mVertices.Count)
        {
            mesh.colors = mColors.ToArray();
        }
        // Bounds are recalculated, but normals are not, when none were supplied.
        mesh.RecalculateBounds();
        // Return the resulting mesh.
        return mesh;
    }
}
