// Stand-in for TextMesh Pro (TMPro): the text component that src/ calls.
using UnityEngine;

namespace TMPro {
    public class TextMeshProUGUI : Component {
        public string text = string.Empty;
        public Color color = Color.white;
    }
}
