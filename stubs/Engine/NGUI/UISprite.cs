// Stand-in for NGUI's UISprite: a widget showing a named sprite of an atlas (the name is kept, nothing is drawn).
public class UISprite : UIBasicSprite
{
    string mSpriteName;

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    // No atlas holds the sprite's pixel size here, so the widget keeps the size it has.
    public void MakePixelPerfect() { }
}
