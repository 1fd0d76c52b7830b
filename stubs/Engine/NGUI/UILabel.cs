// Stand-in for NGUI's UILabel: a widget holding text; text is measured on a plain font model (no font is drawn).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent }

    string mText = "";
    int mFontSize = 16;
    NGUIText.Alignment mAlignment = NGUIText.Alignment.Left;
    Overflow mOverflow = Overflow.ShrinkContent;

    public string text { get { return mText; } set { mText = value ?? ""; } }

    public int fontSize { get { return mFontSize; } set { mFontSize = value; } }

    public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }

    public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; } }

    // NGUI's first set-up of the label (font and size), which a script may send ahead of Start; nothing to set up here.
    protected void OnStart() { }

    // Size of the text as printed in the widget: wrapped at the width, the font shrunk until the lines fit the height.
    public Vector2 printedSize
    {
        get
        {
            if (mText.Length == 0) return Vector2.zero;
            int size = Mathf.Max(1, mFontSize);
            while (true)
            {
                float widest;
                int lines;
                Layout(mText, size, width, int.MaxValue, out widest, out lines, null);
                if (size == 1 || lines * size <= height) return new Vector2(widest, lines * size);
                size--;
            }
        }
    }

    // Cuts from text the part that fits the widget (its width, and as many lines as its height holds).
    // finalText is that part, offset is where the rest of text starts; returns true when all of text fits.
    // With keepCharCount, finalText is text's own characters; without, a line break is put where a line wraps.
    public bool Wrap(string text, out string finalText, bool keepCharCount, out int offset)
    {
        text = text ?? "";
        int size = Mathf.Max(1, mFontSize);
        int maxLines = Mathf.Max(1, height / size);
        float widest;
        int lines;
        List<int> breaks = keepCharCount ? null : new List<int>();
        int stop = Layout(text, size, width, maxLines, out widest, out lines, breaks);
        offset = stop < text.Length && text[stop] == '\n' ? stop + 1 : stop;
        if (keepCharCount) finalText = text.Substring(0, stop);
        else
        {
            StringBuilder sb = new StringBuilder(text, 0, stop, stop + breaks.Count);
            for (int i = breaks.Count - 1; i >= 0; --i) sb.Insert(breaks[i], '\n');
            finalText = sb.ToString();
        }
        return stop >= text.Length;
    }

    // Lays text out in lines no wider than maxWidth; returns the index where it no longer fits in maxLines.
    // Each line takes at least one character, so the index always moves past a character when there is one.
    static int Layout(string text, int size, float maxWidth, int maxLines, out float widest, out int lines, List<int> breaks)
    {
        widest = 0f;
        lines = text.Length > 0 ? 1 : 0;
        float x = 0f;
        int i = 0;
        while (i < text.Length)
        {
            int next = i;
            if (NGUIText.ParseSymbol(text, ref next)) { i = next; continue; }
            char ch = text[i];
            if (ch == '\n')
            {
                if (lines >= maxLines) return i;
                lines++;
                x = 0f;
                i++;
                continue;
            }
            float advance = ch < '\u1100' ? size * 0.5f : size;
            if (x > 0f && x + advance > maxWidth)
            {
                if (lines >= maxLines) return i;
                lines++;
                x = 0f;
                if (breaks != null) breaks.Add(i);
            }
            x += advance;
            if (x > widest) widest = x;
            i++;
        }
        return text.Length;
    }
}
