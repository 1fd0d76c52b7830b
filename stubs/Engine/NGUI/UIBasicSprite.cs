// Stand-in for NGUI's UIBasicSprite: what sprites and textures share (how the image is laid out, flip, fill).
public class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced }

    public enum Flip { Nothing, Horizontally }

    Type mType = Type.Simple;
    Flip mFlip = Flip.Nothing;
    float mFillAmount = 1f;

    public Type type { get { return mType; } set { mType = value; } }

    public Flip flip { get { return mFlip; } set { mFlip = value; } }

    // Shown fraction of a filled image, 0 to 1.
    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = value < 0f ? 0f : value > 1f ? 1f : value; }
    }
}
