// Stand-in for TextMeshPro: the text's values, as public fields that a clone copies; it draws nothing.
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
