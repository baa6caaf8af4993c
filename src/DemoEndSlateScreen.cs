/*
 * The continue button on the demo end slate restores the main-menu environment from the save, then
 * shows the demo menu screen.
 */
using UnityEngine;

public class DemoEndSlateScreen : MonoBehaviour
{
	private void Awake()
	{
		this.m_continueButton.OnClick += delegate()
		{
			this.m_environmentSetUp.SetFromSave();
			JalreFen.Singleton<UIScreenManager>.Instance.ShowScreen(this.m_demoMenu);
		};
	}

	[SerializeField]
	private UISelectable m_continueButton;

	[SerializeField]
	private UIScreen m_demoMenu;

	[SerializeField]
	private MainMenuSetUpEnvironment m_environmentSetUp;
}
