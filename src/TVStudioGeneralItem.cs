/*
 * Its Start and Update bodies are empty, so it changes nothing.
 */
using UnityEngine;

public class TVStudioGeneralItem : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
