// Stand-in for NGUI's UIPanel (a paid Unity asset, which can't be had here): not the real one; the panel's
// size, its right anchor's offset and its anchored position, as the carousel uses them.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public class AnchorPoint
    {
        public int absolute;
    }

    public float width;
    public AnchorPoint rightAnchor = new AnchorPoint();
    private Vector2 anchorPosition;

    /// <summary>
    /// Empty here, while NGUI's version recomputes the anchors.
    /// </summary>
    public void ResetAndUpdateAnchors()
    {
    }

    public void SetAnchorPosition(Vector2 position)
    {
        anchorPosition = position;
    }

    public Vector2 GetAnchorPosition()
    {
        return anchorPosition;
    }
}
