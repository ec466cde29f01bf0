// Stand-in for UnityEngine.UI's Graphic, Text, Image and RawImage: they keep their state, no rendering.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public int fontSize = 14;
        public string text { get => m_Text ?? ""; set => m_Text = value ?? ""; }

        // Plain estimate: characters half a font size wide, wrapped at the rect's width, lines 1.2 font sizes high.
        public float preferredHeight
        {
            get
            {
                float width = transform is RectTransform rt ? rt.rect.width : 0f, charWidth = fontSize * 0.5f;
                int lines = 0;
                foreach (string para in text.Split('\n'))
                    lines += width <= 0f ? 1 : Mathf.Max(1, Mathf.CeilToInt(para.Length * charWidth / width));
                // No font is measured, unlike Unity: 20 characters at size 14 in a rect 70 wide
                // give 2 lines, 33.6 high.
                return lines * fontSize * 1.2f;
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }
}
