using UnityEngine;
/// <summary>
/// Asteroid data with transform matrix being calculated on the fly
/// </summary>
public struct ActiveAsteroid
{
    //transform to convert collider scale into matrix and back
    public Vector3 m_position;  //transform position
    public float m_scale; //transform scale

    //mesh index, assumes mesh is already generated
    public int m_meshIndex0;
    public int m_meshIndex1;
    public int m_meshIndex2;

    //colliders
    public float m_colliderScale;
    public int m_beltGridIndex;

    //constructor
    public ActiveAsteroid(Vector3 position, float scale, Quaternion rotation, float colliderScale, int[] meshIndex, int beltGridIndex)
    {
        m_scale = scale;
        m_colliderScale = colliderScale;
        // meshIndex must hold at least three entries. Only the first three are kept.
        m_meshIndex0 = meshIndex[0];
        m_meshIndex1 = meshIndex[1];
        m_meshIndex2 = meshIndex[2];

        //store position
        m_position = position;
        m_beltGridIndex = beltGridIndex;
    }

    public Matrix4x4 SetPosition(Vector3 position, Quaternion rotation)
    {
        m_position = position;
        // The scale is uniform on all axes. The rotation is used only for this matrix and is not
        // stored.
        return Matrix4x4.TRS(position, rotation, Vector3.one * m_scale);
    }
}
