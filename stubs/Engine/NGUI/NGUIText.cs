// Stand-in for NGUI's NGUIText: the markup symbols of label text ([b], [rrggbb], [-], ...) and colour codes.
using UnityEngine;

public static class NGUIText
{
    public enum Alignment { Left, Center, Right }

    // "RRGGBB" of a colour, as written inside a colour symbol.
    public static string EncodeColor24(Color c)
    {
        return string.Format("{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
    }

    // When a symbol starts at index, moves index past it and returns true.
    public static bool ParseSymbol(string text, ref int index)
    {
        int sub = 0;
        bool bold = false, italic = false, underline = false, strike = false, ignoreColor = false;
        return ParseSymbol(text, ref index, null, false, ref sub, ref bold, ref italic, ref underline, ref strike, ref ignoreColor);
    }

    // As above, and applies the symbol: styles on or off, sub (1) / sup (2), colours pushed on or popped off the list.
    public static bool ParseSymbol(string text, ref int index, BetterList<Color> colors, bool premultiply,
        ref int sub, ref bool bold, ref bool italic, ref bool underline, ref bool strike, ref bool ignoreColor)
    {
        if (text == null || index < 0 || index + 2 >= text.Length || text[index] != '[') return false;
        int close = text.IndexOf(']', index + 1);
        if (close < 0) return false;
        string tag = text.Substring(index + 1, close - index - 1);
        switch (tag)
        {
            case "-":
                if (colors != null && colors.size > 1) colors.RemoveAt(colors.size - 1);
                break;
            case "b": bold = true; break;
            case "/b": bold = false; break;
            case "i": italic = true; break;
            case "/i": italic = false; break;
            case "u": underline = true; break;
            case "/u": underline = false; break;
            case "s": strike = true; break;
            case "/s": strike = false; break;
            case "c": ignoreColor = true; break;
            case "/c": ignoreColor = false; break;
            case "sub": sub = 1; break;
            // Here [/sub] ends only a subscript and [/sup] only a superscript, so in
            // "[sup]x[/sub]" the text stays raised, while NGUI resets sub to 0 on either closing
            // symbol.
            case "/sub": if (sub == 1) sub = 0; break;
            case "sup": sub = 2; break;
            case "/sup": if (sub == 2) sub = 0; break;
            case "/url": break;
            default:
                if (tag.StartsWith("url=")) break;
                Color c;
                if (!TryParseColor(tag, out c)) return false;
                if (colors != null)
                {
                    if (tag.Length == 6 && colors.size > 0) c.a = colors[colors.size - 1].a;
                    if (premultiply && c.a != 1f) c = new Color(c.r * c.a, c.g * c.a, c.b * c.a, c.a);
                    colors.Add(c);
                }
                break;
        }
        index = close + 1;
        return true;
    }

    static bool TryParseColor(string hex, out Color c)
    {
        c = Color.white;
        if (hex.Length != 6 && hex.Length != 8) return false;
        int[] v = new int[4] { 0, 0, 0, 255 };
        for (int i = 0; i < hex.Length / 2; ++i)
        {
            int hi = HexValue(hex[i * 2]), lo = HexValue(hex[i * 2 + 1]);
            if (hi < 0 || lo < 0) return false;
            v[i] = hi * 16 + lo;
        }
        c = new Color(v[0] / 255f, v[1] / 255f, v[2] / 255f, v[3] / 255f);
        return true;
    }

    static int HexValue(char ch)
    {
        if (ch >= '0' && ch <= '9') return ch - '0';
        if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
        if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
        return -1;
    }

    static int ToByte(float f) { return Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }
}
