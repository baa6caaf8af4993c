/*
 * Shows the tooltip of whichever linked selectable is hovered, and falls back to the default text
 * when none is. Awake subscribes to hover begin and end events for each link. With controller
 * input, a two-second countdown after each enable holds back tooltips. The last hover during that
 * time is stored and shown when the countdown runs out. With other input, the countdown is cleared
 * and tooltips show at once.
 */
using System;
using UnityEngine;

public class ToolTipText : MonoBehaviour
{
	[Serializable]
	public class ToolTipLink
	{
		[SerializeField]
		[NamedText]
		public string m_toolTip;

		[SerializeField]
		public UISelectable m_selectable;
	}

	[SerializeField]
	private TextSetter m_textSetter;

	[SerializeField]
	private ToolTipText.ToolTipLink[] m_tooltips;

	[SerializeField]
	[NamedText]
	private string m_defaultText;

	private ToolTipText.ToolTipLink m_current;

	private float m_countdown;

	private ToolTipText.ToolTipLink m_showAfterCountdown;

	private void OnEnable()
	{
		// Each enable restarts the delay, clears the current tooltip and drops any pending one.
		this.m_countdown = 2f;
		if (this.m_current != null)
		{
			this.HideTooltip(this.m_current);
		}
		this.m_showAfterCountdown = null;
	}

	private void Update()
	{
		if (UIInteractionStack.Instance.IsControllerStack())
		{
			if (this.m_countdown > 0f)
			{
				this.m_countdown -= Time.deltaTime;
				// The pending tooltip appears once the countdown drops below zero.
				if (this.m_countdown < 0f && this.m_showAfterCountdown != null)
				{
					this.ShowTooltip(this.m_showAfterCountdown);
					this.m_showAfterCountdown = null;
				}
			}
		}
		else
		{
			// Zeroing the countdown lets tooltips show immediately if input later switches to the
			// controller.
			this.m_countdown = 0f;
		}
	}

	private void Awake()
	{
		this.m_textSetter.SetTextFromLanguageString(this.m_defaultText);
		foreach (ToolTipText.ToolTipLink ttl in this.m_tooltips)
		{
			// Each delegate captures its own link through this local copy.
			ToolTipText.ToolTipLink thisTtl = ttl;
			ttl.m_selectable.OnHoverBegin += delegate()
			{
				this.ShowTooltip(thisTtl);
			};
			ttl.m_selectable.OnHoverEnd += delegate()
			{
				this.HideTooltip(thisTtl);
			};
		}
	}

	private void ShowTooltip(ToolTipText.ToolTipLink ttl)
	{
		if (UIInteractionStack.Instance.IsControllerStack())
		{
			// While the delay runs, the link is stored as pending and the default text stays
			// shown.
			if (this.m_countdown > 0f)
			{
				this.m_showAfterCountdown = ttl;
				this.m_current = null;
				this.m_textSetter.SetTextFromLanguageString(this.m_defaultText);
				return;
			}
			// Hovering the current link again changes nothing.
			if (ttl != this.m_current)
			{
				this.m_current = ttl;
				this.m_textSetter.SetTextFromLanguageString(ttl.m_toolTip);
				return;
			}
		}
		else if (ttl != this.m_current)
		{
			this.m_current = ttl;
			this.m_textSetter.SetTextFromLanguageString(ttl.m_toolTip);
		}
	}

	private void HideTooltip(ToolTipText.ToolTipLink ttl)
	{
		// Only the current link's hover end restores the default text, so an end event from an
		// earlier selectable does not clear a newer tooltip.
		if (ttl == this.m_current)
		{
			this.m_current = null;
			this.m_textSetter.SetTextFromLanguageString(this.m_defaultText);
		}
	}
}
