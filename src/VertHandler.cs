/*
 * Lets mesh vertices be edited by moving child objects, in edit mode too: enabling creates one
 * tagged handle per vertex, Update copies handle positions back into the mesh and recomputes
 * bounds and normals, and disabling destroys the handles.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VertHandler : MonoBehaviour
{
    private Mesh mesh;
    private Vector3[] verts;
    private Vector3 vertPos;
    private GameObject[] handles;

    private void OnEnable()
    {
        mesh = GetComponent<MeshFilter>().mesh;
        verts = mesh.vertices;
        handles = new GameObject[verts.Length];
        int i = 0;

        foreach (Vector3 vertex in verts)
        {
            //Put handles on each vertex position
            vertPos = transform.TransformPoint(vertex);
            GameObject handle = new GameObject("handle");
            handle.transform.position = vertPos;
            // Parenting after placing in world space makes localPosition equal the vertex
            // position, which Update writes back.
            handle.transform.parent = transform;
            handle.tag = "handle";
            // handles[i] stays aligned with verts[i], as Update requires.
            handles[i++] = handle;

            print(vertPos);
        }
    }

    private void OnDisable()
    {
        foreach (var handle in handles)
            DestroyImmediate(handle);
    }

    private void Update()
    {
        //Set mesh vert positions af their corresponding handles' positions; a deleted handle leaves its vert where it is
        for (int i = 0; i < verts.Length; i++)
            if (handles[i] != null)
                verts[i] = handles[i].transform.localPosition;

        // Edits reach the mesh only when the array is reassigned.
        mesh.vertices = verts;

        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
    }
}
