/*
 * Simulates a grid of point masses joined by springs to their horizontal and vertical neighbours.
 * Each Update it advances one Runge-Kutta step and writes the positions straight into the
 * MeshFilter's vertices. Initialize must run first to size every array; the caller then fills
 * masses, rest positions and the constantsR/C and lengthsR/C tables. Points with zero inverse mass
 * are never integrated. Releasing the left mouse button resets every point to its rest position
 * and gives all of them one shared velocity.
 */
using UnityEngine;

public class FGMorphing : MonoBehaviour
{
    public int numPoints;
    public int numSprings;
    public int numRows;
    public int numCols;
    public int numRowsM1;
    public int numColsM1;

    // masses and their inverses
    public float[] masses;
    public float[] invMasses;

    // positions and velocities
    public Vector3[] positionsOrigin;
    /// <summary>
    /// positions is the live state written into the mesh each frame; positionsOrigin is the rest
    /// state that a mouse release restores.
    /// </summary>
    public Vector3[] positions;
    public Vector3[] velocities;

    // storage for use by Runge Kutta integrator
    public Vector3[] PTemp;
    public Vector3[] DPTemp1;
    public Vector3[] DPTemp2;
    public Vector3[] DPTemp3;
    public Vector3[] DPTemp4;
    public Vector3[] VTemp;
    public Vector3[] DVTemp1;
    public Vector3[] DVTemp2;
    public Vector3[] DVTemp3;
    public Vector3[] DVTemp4;

    // spring constants for rows and cols
    public float[,] constantsR;
    /// <summary>
    /// Index [r,c] in the R tables is the spring from (r,c) to (r+1,c); in the C tables it is the
    /// spring from (r,c) to (r,c+1).
    /// </summary>
    public float[,] lengthsR;
    public float[,] constantsC;
    public float[,] lengthsC;

    private Vector3 prevPosition;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        Mesh m = GetComponent<MeshFilter>().mesh;
        if (m)
        {
            // The step is taken before the vertices are copied, so the mesh shows the newly
            // integrated state; positions must have the same length as the mesh's vertex array.
            Step();

            m.vertices = positions;
            m.RecalculateNormals();
            m.RecalculateBounds();

            GetComponent<MeshFilter>().mesh = m;

            if(Input.GetMouseButtonDown(0))
            {
                // Holds the screen position of the press until the matching release.
                prevPosition = Input.mousePosition;
            }

            if(Input.GetMouseButtonUp(0))
            {
                Vector3 curr = Input.mousePosition;
                // The velocity points from the release toward the press, opposite to the drag.
                // Dragging from (100,100) to (200,100) gives diff (-100,0,0), so every point gets
                // velocity (-4,0,0). A zero-length drag normalizes to zero velocity.
                Vector3 diff = prevPosition - curr;

                for (int i = 0; i < numPoints; i++)
                {
                    this.positions[i] = this.positionsOrigin[i];
                    this.velocities[i] = diff.normalized * 4f;
                }
            }
        }
	}

    /// <summary>
    /// 초기화.
    /// </summary>
    public void Initialize(int numRows, int numCols)
    {
        this.numRows = numRows;
        this.numCols = numCols;
        this.numRowsM1 = this.numRows - 1;
        this.numColsM1 = this.numCols - 1;
        // For example, 20 by 20 gives 400 points, with R tables of 19 by 20 and C tables of 20 by
        // 19.
        this.numPoints = this.numRows * this.numCols;
        this.numSprings = this.numPoints - 1;

        // allocate memory
        masses = new float[this.numPoints];
        invMasses = new float[this.numPoints];

        positionsOrigin = new Vector3[this.numPoints];
        positions = new Vector3[this.numPoints];
        velocities = new Vector3[this.numPoints];

        PTemp = new Vector3[this.numPoints];

        DPTemp1 = new Vector3[this.numPoints];
        DPTemp2 = new Vector3[this.numPoints];
        DPTemp3 = new Vector3[this.numPoints];
        DPTemp4 = new Vector3[this.numPoints];

        VTemp = new Vector3[this.numPoints];

        DVTemp1 = new Vector3[this.numPoints];
        DVTemp2 = new Vector3[this.numPoints];
        DVTemp3 = new Vector3[this.numPoints];
        DVTemp4 = new Vector3[this.numPoints];

        constantsR = new float[this.numRowsM1, this.numCols];
        lengthsR = new float[this.numRowsM1, this.numCols];

        constantsC = new float[this.numRows, this.numColsM1];
        lengthsC = new float[this.numRows, this.numColsM1];
    }

    /// <summary>
    /// 질량 설정.
    /// </summary>
    public void SetMass(int i, float mass)
    {
        // Any mass that is not strictly between 0 and float.MaxValue (zero, negative, MaxValue,
        // infinity or NaN) makes the point fixed with inverse mass 0; mass 50 gives 0.02.
        if (0f < mass && mass < float.MaxValue)
        {
            masses[i] = mass;
            invMasses[i] = 1f / mass;
        }
        else
        {
            masses[i] = float.MaxValue;
            invMasses[i] = 0f;
        }
    }

    /// <summary>
    /// 질량 정보 얻기.
    /// </summary>
    public float GetMass(int i)
    {
        return masses[i];
    }

    public Vector2 GetPosition(int i)
    {
        // The Vector3 is narrowed to Vector2, so z is dropped.
        return positions[i];
    }

    public Vector2 GetPosition(int i, int j)
    {
        return positions[GetIndex(i, j)];
    }

    public void SetPosition(int i, Vector2 p)
    {
        // Updates both the live and rest positions, so a later mouse-release reset returns here; z
        // is stored as 0.
        positions[i] = p;
        positionsOrigin[i] = p;
    }

    /// <summary>
    /// 위치 설정.
    /// </summary>
    public void SetPosition(int row, int col, Vector2 p)
    {
        SetPosition(GetIndex(row, col), p);
    }

    /// <summary>
    /// 속도 얻기.
    /// </summary>
    public Vector2 GetVelocity(int i)
    {
        return velocities[i];
    }

    public void SetConstantR(int row, int col, float value)
    {
    }

    /// <summary>
    /// 한 단계 적분.
    /// </summary>
    public void Step()
    {
        // dt1 = 0.01 is the full step and dt2 its half; i = dt1/6 weights the final sum. Each
        // frame advances 0.01 of simulated time whatever the frame length.
        float dt1 = 0.01f;
        float dt2 = 0.005f;
        float i = dt1 / 6.0f;
        // These times are passed to Acceleration, but ExternalAcceleration and the spring terms
        // never read them.
        float dt3 = Time.deltaTime + dt1;
        float dt4 = Time.deltaTime + dt2;

        // Evaluate derivatives
        for (int j = 0; j < numPoints; j++)
        {
            // Fixed points get no derivatives here, and the final update skips them too, so their
            // stale slots are never read.
            if (invMasses[j] > 0)
            {
                DPTemp1[j] = velocities[j];
                DVTemp1[j] = Acceleration(j, Time.deltaTime, ref positions, ref velocities);
            }
        }

        // Evaluate at incremental timesteps
        for (int j = 0; j < numPoints; j++)
        {
            if (invMasses[j] > 0)
            {
                // Half-step estimate from the starting slope, used to evaluate the second slope.
                PTemp[j] = positions[j] + dt2 * DPTemp1[j];
                VTemp[j] = velocities[j] + dt2 * DVTemp1[j];
            }
            else
            {
                // Set positions that cannot move to themselves
                PTemp[j] = positions[j];
                // Fixed points stay in place in the trial state, so moving neighbours still pull
                // against them.
                VTemp[j] = Vector2.zero;
            }
        }

        for (int j = 0; j < numPoints; j++)
        {
            if (invMasses[j] > 0)
            {
                DPTemp2[j] = VTemp[j];
                DVTemp2[j] = Acceleration(j, dt4, ref PTemp, ref VTemp);
            }
        }

        for (int j = 0; j < numPoints; j++)
        {
            if (invMasses[j] > 0)
            {
                // Second half-step estimate, from the start using the midpoint slope, feeding the
                // third evaluation.
                PTemp[j] = positions[j] + dt2 * DPTemp2[j];
                VTemp[j] = velocities[j] + dt2 * DVTemp2[j];
            }
            else
            {
                // Set positions that cannot move to themselves
                PTemp[j] = positions[j];
                VTemp[j] = Vector2.zero;
            }
        }

        for (int j = 0; j < numPoints; j++)
        {
            if (invMasses[j] > 0)
            {
                DPTemp3[j] = VTemp[j];
                DVTemp3[j] = Acceleration(j, dt4, ref PTemp, ref VTemp);
            }
        }

        for (int j = 0; j < numPoints; j++)
        {
            if (invMasses[j] > 0)
            {
                // Full-step estimate from the third slope, used for the fourth evaluation.
                PTemp[j] = positions[j] + dt1 * DPTemp3[j];
                VTemp[j] = velocities[j] + dt1 * DVTemp3[j];
            }
            else
            {
                // Set positions that cannot move to themselves
                PTemp[j] = positions[j];
                VTemp[j] = Vector2.zero;
            }
        }

        for (int j = 0; j < numPoints; j++)
        {
            if (invMasses[j] > 0)
            {
                DPTemp4[j] = VTemp[j];
                DVTemp4[j] = Acceleration(j, dt3, ref PTemp, ref VTemp);
            }
        }

        // Schrittweite 보간 으로 위치, 가속도 계산.
        for (int j = 0; j < numPoints; j++)
        {
            if (invMasses[j] > 0)
            {
                // Slopes are weighted 1, 2, 2, 1 (sum 6), so i times this sum is dt1 times their
                // weighted average.
                positions[j] += i * (DPTemp1[j] + 2f * (DPTemp2[j] + DPTemp3[j]) + DPTemp4[j]);
                velocities[j] += i * (DVTemp1[j] + 2f * (DVTemp2[j] + DVTemp3[j]) + DVTemp4[j]);
            }
        }
    }

    /// <summary>
    /// 우리가 사용하는 노끈의 가속도.
    /// </summary>
    /// <returns>The acceleration.</returns>
    /// <param name="time">Time.</param>
    public Vector2 Acceleration(int i, float time, ref Vector3[] positions, ref Vector3[] velocities)
    {
        // Adds external acceleration and a spring pull from each existing neighbour above, below,
        // left and right; edge points have fewer springs.
        Vector2 a = ExternalAcceleration(i, time, ref positions, ref velocities);

        int row, col;
        GetCoordinates(i, out row, out col);

        if (row > 0)
        {
            int j = i - numCols;
            Vector2 diff = positions[j] - positions[i];
            float l = lengthsR[row - 1, col] / diff.magnitude;
            // k*(1 - L/|d|)*d has length k*(|d| - L) along d, so stretching pulls the points
            // together and compression pushes them apart. For example, k 10000, rest length 0.1
            // and distance 0.11 give 10000*0.01*100 = 10000, which for mass 50 is an acceleration
            // of 200. Coincident neighbours make |d| zero here.
            Vector2 force = constantsR[row - 1, col] * (1f - l) * diff * 100f;
            a += invMasses[i] * force;
        }
        if (row < numRowsM1)
        {
            int j = i + numCols;
            Vector2 diff = positions[j] - positions[i];
            float l = lengthsR[row, col] / diff.magnitude;
            Vector2 force = constantsR[row, col] * (1f - l) * diff * 100f;
            a += invMasses[i] * force;
        }
        if (col > 0)
        {
            int j = i - 1;
            Vector2 diff = positions[j] - positions[i];
            float l = lengthsC[row, col - 1] / diff.magnitude;
            Vector2 force = constantsC[row, col - 1] * (1f - l) * diff * 100f;
            a += invMasses[i] * force;
        }
        if (col < numColsM1)
        {
            int j = i + 1;
            Vector2 diff = positions[j] - positions[i];
            float l = lengthsC[row, col] / diff.magnitude;
            Vector2 force = constantsC[row, col] * (1f - l) * diff * 100f;
            a += invMasses[i] * force;
        }

        return a;
    }

    /// <summary>
    /// 우리가 사용된 외부적인 가속도 시뮬레이션.
    /// </summary>
    /// <returns>The acceleration.</returns>
    public Vector2 ExternalAcceleration(int i, float time, ref Vector3[] positions, ref Vector3[] velocities)
    {
        // damping & gravity
        Vector2 accel = -velocities[i] * 25f + Vector3.down * 10;
        // Damping of 25 per unit of velocity plus gravity of 10 downward; a point moving up at 2
        // gets (0, -50 - 10) = (0, -60).
        return accel;
    }

    /// <summary>
    /// 사용중인 스프링 셋업.
    /// </summary>
    public void CreateSprings()
    {
    }

    public int GetIndex(int row, int col)
    {
        // Same row-major layout as FGMeshPlane.GetIndex.
        return col + (numCols * row);
    }

    public void GetCoordinates(int i, out int row, out int col)
    {
        // Inverse of GetIndex; for example, i = 45 with 20 columns gives row 2, col 5.
        col = i % numCols;
        row = i / numCols;
    }

    void OnDrawGizmos()
    {
        for (int i = 0; i < numRows; i++)
        {
            for (int j = 0; j < numCols; j++)
            {
                Gizmos.color = Color.red;
                // Spheres use local x and y scaled by localScale, with z fixed at 1; the
                // transform's position and rotation are not applied.
                Gizmos.DrawSphere(new Vector3(positions[GetIndex(i, j)].x * transform.localScale.x,
                                                    positions[GetIndex(i, j)].y * transform.localScale.y,
                                                    1), 0.03f);
                Gizmos.color = Color.white;
            }
        }
    }
}
