// Stand-in for UnityEngine.Collider2D and BoxCollider2D: shape values only, no physics.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; }

        public BoxCollider2D()
        {
            size = new Vector2(1f, 1f);
        }
    }
}
