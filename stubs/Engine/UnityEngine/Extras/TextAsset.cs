// Stand-in for UnityEngine.TextAsset: the contents of a text file.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset(string text)
        {
            content = text ?? "";
            name = "";
        }

        public string text { get { return content; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
    }
}
