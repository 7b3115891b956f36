// Stand-in for TextMeshPro (not the real library): TextMeshProUGUI holding its text and colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        [SerializeField] string m_text = "";

        public string text { get => m_text; set => m_text = value ?? ""; }
    }
}
