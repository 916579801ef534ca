// Stand-in for Unity UI (UnityEngine.UI), which can't be had here: not the real one; only the members
// that the carousel and its start use.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        /// <summary>
        /// Starts as transparent black here, while Unity's starts white.
        /// </summary>
        public Color color;
    }

    public class RawImage : MonoBehaviour
    {
        public Texture mainTexture;
    }

    public class Button : MonoBehaviour
    {
    }

    public class Text : MonoBehaviour
    {
    }
}
