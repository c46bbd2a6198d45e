/*
 * On Awake, rotates every vertex of this object's mesh 180 degrees about the local up axis and
 * recalculates normals.
 */
using UnityEngine;

public class RotatePivot180 : MonoBehaviour
{
    private Quaternion Rotation;

    private void Awake()
    {
        Rotation = Quaternion.AngleAxis(180, Vector3.up);
        // Reading .mesh means the edit applies to this object's own mesh instance.
        var originalMesh = GetComponent<MeshFilter>().mesh;
        Vector3[] vertices = originalMesh.vertices;
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = Rotation * vertices[i];
            originalMesh.vertices = vertices;
            originalMesh.RecalculateNormals();
        }
    }
}
