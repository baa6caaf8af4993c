// Stand-in for the 2D Toolkit package's tk2dBaseSprite: a sprite component that keeps its sprite
// collection, sprite id and name, colour and scale. Nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField]
    private tk2dSpriteCollectionData collection;

    [SerializeField]
    protected Color _color = Color.white;

    [SerializeField]
    protected Vector3 _scale = Vector3.one;

    [SerializeField]
    protected int _spriteId;

    [SerializeField]
    protected string _spriteName = "";

    public tk2dSpriteCollectionData Collection
    {
        get { return collection; }
        set { collection = value; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public int spriteId
    {
        get { return _spriteId; }
        set
        {
            _spriteId = value;
            if (collection != null)
            {
                string name = collection.GetSpriteName(value);
                if (name != null)
                {
                    _spriteName = name;
                }
            }
        }
    }

    /// The name of the sprite last set (by name, or looked up from the collection by id).
    public string CurrentSpriteName
    {
        get { return _spriteName; }
    }

    public void SetSprite(int newSpriteId)
    {
        spriteId = newSpriteId;
    }

    /// Shows the named sprite; returns false if the collection is known and has no such sprite
    /// (the name is kept either way).
    public bool SetSprite(string spriteName)
    {
        _spriteName = spriteName ?? "";
        if (collection == null)
        {
            return true;
        }
        int id = collection.GetSpriteIdByName(spriteName, -1);
        if (id >= 0)
        {
            _spriteId = id;
        }
        return id >= 0;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        spriteId = newSpriteId;
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        collection = newCollection;
        return SetSprite(spriteName);
    }
}
