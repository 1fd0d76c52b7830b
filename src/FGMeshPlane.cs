/*
 * Builds a numRows by numCols vertex grid in Start and textures it with t. It then adds an
 * FGMorphing component and loads it with per-vertex masses, rest positions, spring stiffnesses and
 * rest lengths, so that component can animate the mesh. Row 0 is the top edge, and vertices are
 * indexed row*numCols+col, the same layout FGMorphing.GetIndex uses. Nearly every point gets
 * float.MaxValue mass, which FGMorphing treats as fixed, so only a small patch in rows 11 to 13
 * can move.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class FGMeshPlane : MonoBehaviour
{
    public float width = 2;
    public float height = 2;

    public int numRows = 20;
    public int numCols = 20;

    /// <summary>
    /// Derived in Start from numRows and numCols; values typed into these fields are overwritten.
    /// </summary>
    public int numRowsM1;
    public int numColsM1;
    public int numVertices;

    public int x1;
    public int x2;
    public int y1;
    public int y2;

    public Texture t;

    public Vector3[] vertices;

    private FGMorphing morphing;

    public float[] masses;

    private static float time = 0;

    void Start()
    {
        numRowsM1 = numRows - 1;
        numColsM1 = numCols - 1;
        numVertices = numRows * numCols;

        Mesh mesh = new Mesh();

        // 정점 설정.
        vertices = new Vector3[numVertices];

        // wHalf is the left edge (negative half width) and hHalf is the top edge, so rows grow
        // downward from y = height/2.
        float wHalf = -width * 0.5f;
        float hHalf = height * 0.5f;

        float gapUV_W = 1f / numColsM1;
        float gapUV_H = 1f / numRowsM1;
        // With the default 20 by 20 grid, both spacings equal 2/19, about 0.105.
        float gapW = gapUV_H * width;
        float gapH = gapUV_W * height;

        for (int row = 0; row < numRows; row++)
        {
            for (int col = 0; col < numCols; col++)
            {
                // For example, row 0, col 0 lands at (-1, 1, 0) with the default size.
                vertices[GetIndex(row, col)] = new Vector3((wHalf + gapW * col), hHalf - gapH * row, 0);
            }
        }

        float gapUV_Rows = 1f / numRowsM1;
        float gapUV_Cols = 1f / numColsM1;
        Vector2[] uv = new Vector2[numVertices];
        for (int row = 0; row < numRows; row++)
        {
            for (int col = 0; col < numCols; col++)
            {
                // V is flipped so that row 0, the top edge, samples v = 1.
                uv[GetIndex(row, col)] = new Vector2(col * gapUV_Cols, 1f - row * gapUV_Rows);
            }
        }

        // Each cell uses six indices: corner, the one diagonally below right, and the one below;
        // then corner, the one to its right, and the same diagonal. For cell (0,0) with numCols 20
        // this gives (0,21,20) and (0,1,21).
        int[] triangles = new int[numColsM1 * numRowsM1 * 2 * 3];
        for (int row = 0; row < numRowsM1; row++)
        {
            for (int col = 0; col < numColsM1; col++)
            {
                // 1
                triangles[numColsM1 * row * 6 + col * 6] = (numCols * row) + col;
                triangles[numColsM1 * row * 6 + col * 6 + 1] = (numCols * row) + col + numCols + 1;
                triangles[numColsM1 * row * 6 + col * 6 + 2] = (numCols * row) + col + numCols;
                // 2
                triangles[numColsM1 * row * 6 + col * 6 + 3] = (numCols * row) + col;
                triangles[numColsM1 * row * 6 + col * 6 + 4] = (numCols * row) + col + 1;
                triangles[numColsM1 * row * 6 + col * 6 + 5] = (numCols * row) + col + numCols + 1;
            }
        }

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();

        GetComponent<MeshFilter>().mesh = mesh;
		GetComponent<MeshRenderer>().material.mainTexture = t;

        // Initialize must run before SetMass and SetPosition, because it allocates the arrays they
        // write into.
        morphing = gameObject.AddComponent<FGMorphing>();
        morphing.Initialize(numRows, numCols);

        for (int i = 0; i < numRows; i++)
        {
            for (int j = 0; j < numCols; j++)
            {
                // Every point is first made immovable; the loops below then free chosen points by
                // giving them finite masses.
                morphing.SetMass(this.GetIndex(i, j), float.MaxValue);
            }
        }

        // set local masses for point "flapping" effect
        for (int j = 14; j < Mathf.Min(21, numCols); j++)
            for (int i = 11; i < 12; i++)
                morphing.SetMass(this.GetIndex(i, j), 50f);

        // Row 12 gets mass 80 from col 13, and row 11 gets 50 from col 14; each is capped by
        // numCols or 21, so with 20 columns the last col is 19.
        for (int j = 13; j < Mathf.Min(21, numCols); j++)
            for (int i = 12; i < 13; i++)
                morphing.SetMass(this.GetIndex(i, j), 80f);

        // Row 13 gets mass 100 from col 14 to 19, with no numCols cap.
        for (int j = 14; j < 20; j++)
            for (int i = 13; i < 14; i++)
                morphing.SetMass(this.GetIndex(i, j), 100f);

        // set small gridsquares and attach them to the springs
        float rgap = 1f / numRowsM1;
        float cgap = 1f / numColsM1;
        for (int i = 0; i < numRows; i++)
        {
            for (int j = 0; j < numCols; j++)
            {
                // Rest positions spread cols evenly across width and rows across height. For
                // example, i=0, j=0 gives (-width/2, height/2); passing through SetPosition's
                // Vector2 keeps only x and y.
                float x = ((j * cgap) - 0.5f) * width;
                float y = ((i * -rgap) + 0.5f) * height;
                morphing.SetPosition(i, j, new Vector3(x, y, 0));
            }
        }

        // set the variable spring constants
        Vector3 v;
        for (int i = 0; i < numRows; i++)
        {
            for (int j = 0; j < numColsM1; j++)
            {
                // A column spring joins (i,j) and (i,j+1), and its rest length is the current
                // distance, so every spring starts with no force.
                morphing.constantsC[i, j] = 10000f;
                v = morphing.GetPosition(i, j + 1) - morphing.GetPosition(i, j);
                morphing.lengthsC[i, j] = v.magnitude;
            }
        }

        for (int i = 0; i < numRowsM1; i++)
        {
            for (int j = 0; j < numCols; j++)
            {
                // A row spring joins (i,j) and the point below it, (i+1,j), and is stored at
                // [i,j].
                morphing.constantsR[i, j] = 10000f;
                v = morphing.GetPosition(i, j) - morphing.GetPosition(i + 1, j);
                morphing.lengthsR[i, j] = v.magnitude;
            }
        }
    }

    void Update()
    {
    }

    void OnDrawGizmo()
    {
    }

    /// <summary>
    /// Row-major index into vertices; for example, row 2, col 5 with 20 columns is 45.
    /// </summary>
    public int GetIndex(int row, int col)
    {
        return (row * numCols) + col;
    }
}
