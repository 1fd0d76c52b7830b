/*
 * Builds once, in Start, a flat grid mesh of size width by height centred on the local origin,
 * with (verticalCount+1)*(horizontalCount+1) vertices, UVs from 0 to 1 and two triangles per cell,
 * and assigns it to the MeshFilter. A vertex index is v*(horizontalCount+1)+x, where v steps along
 * local x and x steps along local y.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class FGMesh : MonoBehaviour
{
    public float width = 2f;
    public float height = 2f;

    public int verticalCount = 20;
    public int horizontalCount = 20;

    void Start()
    {
        Mesh m = new Mesh();
        Vector3[] vertices = new Vector3[(verticalCount + 1) * (horizontalCount + 1)];
        float w = width * 0.5f;
        float h = height * 0.5f;
        // verticalCount sets the spacing along x and horizontalCount the spacing along y; a count
        // of zero divides by zero here.
        float gapWidth = width / verticalCount;
        float gapHeight = height / horizontalCount;
        for (int v = 0; v <= verticalCount; v++)
        {
            for (int x = 0; x <= horizontalCount; x++)
            {
                // With the defaults (2 by 2, 20 by 20), the spacing is 0.1, so v=0,x=0 gives
                // (-1,-1) and v=20,x=20 gives (1,1).
                vertices[v * (horizontalCount + 1) + x] = new Vector3(-w + gapWidth * v, -h + gapHeight * x);
            }
        }

        float gapWidthUV = 1f / (verticalCount);
        float gapHeightUV = 1f / (horizontalCount);
        Vector2[] uv = new Vector2[(verticalCount + 1) * (horizontalCount + 1)];
        for (int v = 0; v <= verticalCount; v++)
        {
            for (int x = 0; x <= horizontalCount; x++)
            {
                // UV follows the same layout, so vertex (v,x) samples the texture at
                // (v/verticalCount, x/horizontalCount).
                uv[v * (horizontalCount + 1) + x] = new Vector2(v * gapWidthUV, x * gapHeightUV);
            }
        }

        int[] triangles = new int[verticalCount * horizontalCount * 6];
        for (int v = 0; v < verticalCount; v++)
        {
            for (int x = 0; x < horizontalCount; x++)
            {
                // t is the first of the cell's six slots; a is the cell's corner and c is the same
                // x in the next v column. For example, with horizontalCount 20, the cell v=0,x=0
                // gives triangles (0,1,21) and (21,1,22).
                int t = (v * horizontalCount + x) * 6;
                int a = v * (horizontalCount + 1) + x;
                int c = a + horizontalCount + 1;
                triangles[t] = a;
                triangles[t + 1] = a + 1;
                triangles[t + 2] = c;
                triangles[t + 3] = c;
                triangles[t + 4] = a + 1;
                triangles[t + 5] = c + 1;
            }
        }

        m.vertices = vertices;
        m.uv = uv;
        m.triangles = triangles;
        // Normals are recomputed after vertices and triangles are set, because they are derived
        // from both.
        m.RecalculateNormals();

        GetComponent<MeshFilter>().mesh = m;
    }

    void Update()
    {

    }
}
