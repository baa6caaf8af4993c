// Stand-in for the 2D Toolkit package's sprite collection data: the named sprites of a collection,
// so sprites can be looked up by name or id.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
    public string name = "";
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    public int Count
    {
        get { return spriteDefinitions.Length; }
    }

    public int GetSpriteIdByName(string name)
    {
        return GetSpriteIdByName(name, 0);
    }

    public int GetSpriteIdByName(string name, int defaultValue)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
        {
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
            {
                return i;
            }
        }
        return defaultValue;
    }

    /// The name of the sprite with this id, or null if there is none.
    public string GetSpriteName(int id)
    {
        if (id < 0 || id >= spriteDefinitions.Length || spriteDefinitions[id] == null)
        {
            return null;
        }
        return spriteDefinitions[id].name;
    }
}
