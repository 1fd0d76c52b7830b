// Stand-in for UnityEngine.Renderer, MeshRenderer and SpriteRenderer: material, sprite, colour, sorting; no drawing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material materialValue;
        bool ownMaterial;

        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; }
        public int sortingOrder { get; set; }

        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    materialValue = materialValue != null ? new Material(materialValue) : new Material((Shader)null);
                    ownMaterial = true;
                }
                return materialValue;
            }
            set { materialValue = value; ownMaterial = true; }
        }

        internal override Component CloneComponent()
        {
            Renderer r = (Renderer)base.CloneComponent();
            r.ownMaterial = false;
            return r;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }

        public SpriteRenderer()
        {
            color = Color.white;
        }
    }
}
