// Stand-in for the Unity engine: the UI graphics (Graphic, MaskableGraphic, Text, Image, RawImage,
// VertexHelper). They hold plain state; nothing is drawn. Text measures itself roughly (a CJK
// character is fontSize wide, any other half that; a line is 1.15 fontSize high) so that layout
// code gets sizes.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>What gives a preferred size to the layout (LayoutRebuilder).</summary>
    public interface ILayoutElement
    {
        float preferredWidth { get; }
        float preferredHeight { get; }
    }

    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        /// <summary>Without a material of its own a graphic answers the shared default UI material.</summary>
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                return s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" });
            }
            set { m_Material = value; }
        }
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        /// <summary>
        /// Null here; Unity's Graphic gives a white texture when it has none of its own.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        protected bool useLegacyMeshGeneration { get; set; } = true;

        public virtual void SetNativeSize() { }
        /// <summary>
        /// Unity fills the vertex helper with a quad of the rect in the graphic's color; this stub
        /// only clears it.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class VertexHelper
    {
        private readonly List<Vector3> m_Positions = new List<Vector3>();
        private readonly List<int> m_Indices = new List<int>();
        public void Clear() { m_Positions.Clear(); m_Indices.Clear(); }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        private TextGenerator m_Generator;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get; set; } = FontStyle.Normal;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;

        /// <summary>The canvas's scale factor (1 without a canvas).</summary>
        public float pixelsPerUnit
        {
            get
            {
                Canvas c = canvas;
                return c == null ? 1f : c.scaleFactor;
            }
        }

        public override Texture mainTexture { get { return m_Font == null || m_Font.material == null ? null : m_Font.material.mainTexture; } }

        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_Generator == null) m_Generator = new TextGenerator();
                m_Generator.fontSizeUsedForBestFit = m_FontSize;
                return m_Generator;
            }
        }

        internal static float CharWidth(char c, int size) { return c >= 0x2E80 ? size : size * 0.5f; }

        /// <summary>The widths of the text's lines: split at newlines, and at the width when it wraps.</summary>
        private List<float> LineWidths(float wrapWidth)
        {
            List<float> lines = new List<float>();
            float w = 0f;
            foreach (char c in m_Text)
            {
                if (c == '\n') { lines.Add(w); w = 0f; continue; }
                float cw = CharWidth(c, m_FontSize);
                if (wrapWidth > 0f && w > 0f && w + cw > wrapWidth) { lines.Add(w); w = 0f; }
                w += cw;
            }
            lines.Add(w);
            return lines;
        }

        public virtual float preferredWidth
        {
            get
            {
                float max = 0f;
                foreach (float w in LineWidths(0f)) max = Mathf.Max(max, w);
                return max;
            }
        }

        public virtual float preferredHeight
        {
            get
            {
                float wrap = horizontalOverflow == HorizontalWrapMode.Wrap && rectTransform != null ? rectTransform.rect.width : 0f;
                return LineWidths(wrap).Count * m_FontSize * 1.15f;
            }
        }
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public float alphaHitTestMinimumThreshold { get; set; }
        public override Texture mainTexture { get { return m_Sprite == null ? null : m_Sprite.texture; } }

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public override void SetNativeSize()
        {
            if (m_Sprite == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            // Uses raw sprite pixels here. Unity divides the sprite size by its pixels per unit
            // (against the canvas reference), and its preferredWidth and preferredHeight do the
            // same.
            rectTransform.sizeDelta = m_Sprite.rect.size;
        }

        public virtual float preferredWidth { get { return m_Sprite == null ? 0f : m_Sprite.rect.width; } }
        public virtual float preferredHeight { get { return m_Sprite == null ? 0f : m_Sprite.rect.height; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
        public override Texture mainTexture { get { return m_Texture; } }
    }

    /// <summary>What a Text's generator reports; the stand-in never shrinks text to fit.</summary>
    public class TextGenerator
    {
        public int fontSizeUsedForBestFit { get; internal set; }
    }
}
