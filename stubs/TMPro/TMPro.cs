// Stand-in for TextMesh Pro (TMP_Text, TextMeshProUGUI, TMP_TextInfo, TMP_TextUtilities):
// only what the game's scripts call, written for this project. Nothing is drawn: a text is laid
// out from the top left of its rect, one fixed-size cell a character, a row a line.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [System.Flags]
    public enum FontStyles
    {
        Italic = 2,
        SmallCaps = 32
    }

    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public class TMP_Text : Graphic
    {
        public const float CharWidth = 10;
        public const float LineHeight = 24;

        public string text = "";
        public FontStyles fontStyle;
        public int maxVisibleCharacters = 99999;
        public Vector4 margin;

        public void SetText(string text)
        {
            this.text = text;
        }

        // The characters shown, less the rich-text tags.
        public static string Plain(string text)
        {
            return Regex.Replace(text ?? "", "<[^>]*>", "");
        }

        public TMP_TextInfo GetTextInfo(string text)
        {
            return new TMP_TextInfo { characterCount = Plain(text).Length };
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
        public Material fontMaterial = new Material(Shader.Find("TextMeshPro/Distance Field"));
    }

    public static class TMP_TextUtilities
    {
        // The index of the character under a screen point, else -1.
        public static int FindIntersectingCharacter(TMP_Text text, Vector3 position, Camera camera, bool visibleOnly)
        {
            Vector3[] corners = new Vector3[4];
            ((RectTransform)text.transform).GetWorldCorners(corners);
            int row = (int)System.Math.Floor((corners[1].y - position.y) / TMP_Text.LineHeight);
            float column = (position.x - corners[1].x) / TMP_Text.CharWidth;
            string[] lines = TMP_Text.Plain(text.text).Split('\n');
            if (row < 0 || row >= lines.Length || column < 0 || column >= lines[row].Length) return -1;
            int index = (int)column;
            for (int i = 0; i < row; i++) index += lines[i].Length + 1;
            return index;
        }
    }
}
