using UnityEngine;


// this component is designed to enable the hyperjump option
public class SetCanFreeHyperjump : MonoBehaviour
{
	private void Start()
	{
		// Takes effect only when this component starts in the scene.
		JalreFen.Singleton<AreaManager>.Instance.SetCanFreeHyperjump();
	}
}
