/*
 * A floating hint that faces the UI camera and shows either the gamepad or the PC visuals to match
 * the input stack. It appears only when overlays are enabled, a crew character is selected and
 * below full health, and the tracked item offers that character an interaction.
 */
using UnityEngine;

public class ShortcutKeyDisplay : MonoBehaviour
{
	[SerializeField]
	private InteractiveItem m_interactiveItem;

	[SerializeField]
	private SetActiveWrapper m_enableNode;

	[SerializeField]
	private TrackUIElementToWorldObject m_tracker;

	[SerializeField]
	private SetActiveWrapper m_gamepadHierarchy;

	[SerializeField]
	private SetActiveWrapper m_pcHierarchy;

	private void Start()
	{
		this.m_gamepadHierarchy.Init(false);
		this.m_pcHierarchy.Init(false);
		this.m_enableNode.Init(false);
		this.m_tracker.SetUp(this.m_interactiveItem.transform);
	}

	public virtual void Update()
	{
		base.transform.rotation = ContextControl.Instance.GetMainUICamera().transform.rotation;
		bool showHint = ContextControl.Instance.GetShouldShowUIOverlays();
		// With controller input, the hint is also suppressed outside movement mode, though the
		// gamepad visuals are still selected.
		if (UIInteractionStack.Instance.IsControllerStack())
		{
			if (!ContextControl.Instance.IsInMovementMode())
			{
				showHint = false;
			}
			this.m_pcHierarchy.SetActiveFast(false);
			this.m_gamepadHierarchy.SetActiveFast(true);
		}
		else
		{
			this.m_gamepadHierarchy.SetActiveFast(false);
			this.m_pcHierarchy.SetActiveFast(true);
		}
		if (showHint)
		{
			CharacterAvatar currentlySelectedCrewCharacter = ContextControl.Instance.GetCurrentlySelectedCrewCharacter();
			if (currentlySelectedCrewCharacter == null)
			{
				showHint = false;
			}
			else if (currentlySelectedCrewCharacter.GetHealthState().GetCurrentHealthTotal() / currentlySelectedCrewCharacter.GetHealthState().GetMaxHealth() >= 1f || this.m_interactiveItem.GetInteraction(currentlySelectedCrewCharacter) == null)
			{
				showHint = false;
			}
		}
		this.m_enableNode.SetActiveFast(showHint);
	}
}
