// Stand-in for UnityEngine.Material and Shader: blank named objects holding colour and texture.
namespace UnityEngine
{
    public class Shader : Object
    {
        // Every shader counts as built in, so Find gives a blank shader of that name.
        public static Shader Find(string name)
        {
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; }
        public Texture mainTexture { get; set; }

        // For the engine's Resources, which make blank assets by type.
        internal Material() : this((Shader)null)
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            color = Color.white;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            name = source.name;
        }

        // Shader parameters have no effect without drawing.
        public void SetVector(string propertyName, Vector4 vector)
        {
        }
    }
}
