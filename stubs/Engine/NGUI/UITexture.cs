// Stand-in for NGUI's UITexture: a widget showing a texture (kept, not drawn).
using UnityEngine;

public class UITexture : UIBasicSprite
{
    Texture mTexture;
    Material mMaterial;

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

    public Material material { get { return mMaterial; } set { mMaterial = value; } }

    // Sizes the widget to the texture's pixels when the texture has a size.
    public void MakePixelPerfect()
    {
        if (mTexture == null || mTexture.width <= 0 || mTexture.height <= 0) return;
        width = mTexture.width;
        height = mTexture.height;
    }
}
