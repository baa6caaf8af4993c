// Stand-in for the 2D Toolkit package's tk2dSlicedSprite: a nine-sliced sprite that also keeps its
// dimensions (in pixels).
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField]
    private Vector2 _dimensions = new Vector2(50f, 50f);

    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }
}
