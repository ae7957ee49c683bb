// Stand-in for Unity's UI package (UnityEngine.UI): the Image that src/ calls. Art is a name only.
namespace UnityEngine.UI {
    public class Image : Component {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
