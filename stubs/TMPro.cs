// Stand-in for TextMeshPro: the text component's values, as public fields so a clone copies them; it draws nothing.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text;
        public float fontSize;
        public Color color;
        public Color outlineColor;
        public float outlineWidth;
    }
}
