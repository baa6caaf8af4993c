using UnityEngine;

/// <summary>
/// Adds no behaviour beyond UISelectable.
/// </summary>
public class UISelectableSelectionGroup : UISelectable
{
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
