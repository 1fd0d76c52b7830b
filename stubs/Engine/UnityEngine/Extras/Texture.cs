// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and Sprite: blank named images without pixels.
namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        // For the engine's Resources, which make blank assets by type.
        internal Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            name = "";
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        // No pixels are held, so there is no image to encode.
        public byte[] EncodeToPNG()
        {
            return new byte[0];
        }
    }

    public class RenderTexture : Texture
    {
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.name = texture != null ? texture.name : "";
            return s;
        }
    }
}
