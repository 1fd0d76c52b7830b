// Stand-in for UnityEngine.Mesh and MeshFilter: vertex data is held, nothing is drawn.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }

        public Mesh()
        {
            name = "";
        }

        // Normals and bounds only serve drawing, so they are not kept.
        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }
}
