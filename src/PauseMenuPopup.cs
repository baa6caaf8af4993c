using JalreFen;
using UnityEngine;

/// <summary>
/// Sits on the pause menu pop-up: a tabbed menu whose pages are the tabs of m_pageTabs, in the
/// order of Page, and a close button that dismisses the pop-up.
/// </summary>
public class PauseMenuPopup : MonoBehaviour
{
	public enum Page
	{
		Options,
		HowToPlay
	}

	[SerializeField]
	private TabDisplayButtons m_pageTabs;

	[SerializeField]
	private HowToPlayPage m_howToPlayPage;

	[SerializeField]
	private UISelectable m_closeButton;

	private void Awake()
	{
		m_closeButton.OnClick += delegate
		{
			Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
		};
	}

	public void SetPage(Page page)
	{
		m_pageTabs.SwitchToTab((int)page);
	}

	public HowToPlayPage GetHowToPlayPage()
	{
		return m_howToPlayPage;
	}
}
