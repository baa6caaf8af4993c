/*
 * Turns every GameObject in the serialized array on or off together, through two public
 * parameterless methods.
 */
using UnityEngine;

public class ActivateGameobjectsWthAnimEvent : MonoBehaviour {


    [SerializeField]
    GameObject[] m_objects;

    public void ActivateGameObjects()
    {
        foreach(GameObject g in m_objects)
        {
            g.SetActive(true);
        }
    }

    public void DectivateGameObjects()
    {
        foreach (GameObject g in m_objects)
        {
            g.SetActive(false);
        }
    }
}
