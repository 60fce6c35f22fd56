// Stand-in for TextMesh Pro (TMPro): TMP_Text with its text and font stored, TextMeshPro (world space) and TextMeshProUGUI (UI), and TMP_FontAsset.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A font asset: only its identity matters here.</summary>
    public class TMP_FontAsset : ScriptableObject
    {
        public TMP_FontAsset() { }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_text = string.Empty;
        [SerializeField]
        protected TMP_FontAsset m_fontAsset;

        /// <summary>Never null: setting null stores an empty string.</summary>
        public virtual string text
        {
            get { return m_text; }
            set
            {
                var v = value ?? string.Empty;
                if (m_text == v) return;
                m_text = v;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public TMP_FontAsset font { get { return m_fontAsset; } set { if (m_fontAsset == value) return; m_fontAsset = value; SetAllDirty(); } }
    }

    /// <summary>TextMesh Pro text in world space.</summary>
    public class TextMeshPro : TMP_Text
    {
        public TextMeshPro() { }
    }

    /// <summary>TextMesh Pro text on a canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
        public TextMeshProUGUI() { }
    }
}
