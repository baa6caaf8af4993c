/*
 * Station panel for a tractor beam. The activate button grabs a target and the eject button ejects
 * or deposits. Each frame, Update names the target, turns each button on or off, and shows the
 * reason texts and the eject or deposit label. The station passed to SetUp must be a
 * TractorBeamStation, because every method casts to it. The hyperspace check at the end of Update
 * runs last, so a charged drive overrides every earlier button setting.
 */
using System;
using UnityEngine;

public class TractorBeamStationPanel : StationPanel
{
	[SerializeField]
	private UISelectable m_activateButton;

	[SerializeField]
	private UISelectable m_ejectButton;

	[SerializeField]
	private TextSetter m_ejectOrDepositText;

	[SerializeField]
	private SetActiveWrapper m_disabledTextActiveWrapper;

	[SerializeField]
	private SetActiveWrapper m_disabledTextDepositActiveWrapper;

	[SerializeField]
	private TextSetter m_disabledTextSet;

	[SerializeField]
	private TextSetter m_disabledDepositTextSet;

	[SerializeField]
	[NamedText]
	private string m_reasonNoSpace;

	[SerializeField]
	[NamedText]
	private string m_reasonNoItem;

	[SerializeField]
	[NamedText]
	private string m_reasonCargoBayBlocked;

	[SerializeField]
	[NamedText]
	private string m_reasonNoCargo;

	[SerializeField]
	[NamedText]
	private string m_reasonUnejectable;

	[SerializeField]
	[NamedText]
	private string m_reasonNotAlignedForDeposit;

	[SerializeField]
	private SetActiveWrapper m_aligningText;

	[SerializeField]
	private SetActiveWrapper m_noTargetText;

	[SerializeField]
	private SetActiveWrapper m_targetName;

	[SerializeField]
	private TextSetter m_targetNameText;

	private void Start()
	{
		this.m_disabledTextActiveWrapper.Init(true);
		this.m_disabledTextDepositActiveWrapper.Init(true);
		this.m_noTargetText.Init(true);
		this.m_aligningText.Init(false);
		// The button click handlers are subscribed once here.
		this.m_activateButton.OnClick += this.StartTractorBeam;
		this.m_ejectButton.OnClick += this.EjectTractorBeam;
	}

	private void EjectTractorBeam()
	{
		// Eject acts only when the beam holds a blocking item.
		TractorBeam tractorBeam = ((TractorBeamStation)this.GetStation()).GetTractorBeam();
		if (tractorBeam.HasBlockingItem())
		{
			tractorBeam.EjectObject();
		}
	}

	private void StartTractorBeam()
	{
		TractorBeam tractorBeam = ((TractorBeamStation)this.GetStation()).GetTractorBeam();
		tractorBeam.GrabObject();
	}

	private void Update()
	{
		TractorBeam tractorBeam = ((TractorBeamStation)this.GetStation()).GetTractorBeam();
		ShipAlignmentSlotBooking alignmentBooking = ContextControl.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking();
		bool isOccupied = this.GetStation().GetOccupiedBy() != null;
		ITractorBeamAlignmentTarget target = tractorBeam.GetTarget();
		// The target is taken from the beam first, then the station's align target, then the
		// blocking item. Casting to UnityEngine.Object makes the null check use Unity's
		// comparison, which also treats destroyed objects as null.
		if ((UnityEngine.Object)target == null)
		{
			target = ((TractorBeamStation)this.GetStation()).GetCurrentAlignTarget();
		}
		if ((UnityEngine.Object)target == null)
		{
			target = tractorBeam.GetBlockingItem();
		}
		bool hasTarget = (UnityEngine.Object)target != null;
		this.m_noTargetText.SetActiveFast(!hasTarget);
		this.m_targetName.SetActiveFast(hasTarget);
		if (hasTarget)
		{
			this.m_targetNameText.SetText(target.GetObjectName());
		}
		// While the beam is active, both buttons are disabled and every reason text and the
		// aligning text are hidden.
		if (tractorBeam.IsTractorBeamActive())
		{
			this.m_ejectButton.SetInteractionEnabled(false);
			this.m_activateButton.SetInteractionEnabled(false);
			this.m_disabledTextActiveWrapper.SetActiveFast(false);
			this.m_disabledTextDepositActiveWrapper.SetActiveFast(false);
			this.m_aligningText.SetActiveFast(false);
		}
		else
		{
			if (tractorBeam.IsAligning())
			{
				this.m_aligningText.SetActiveFast(true);
			}
			else
			{
				this.m_aligningText.SetActiveFast(false);
			}
			// Grab is enabled only when the beam can grab and the station is occupied.
			if (tractorBeam.CanGrab())
			{
				this.m_activateButton.SetInteractionEnabled(isOccupied);
				this.m_disabledTextActiveWrapper.SetActiveFast(false);
			}
			else
			{
				this.m_activateButton.SetInteractionEnabled(false);
				this.m_disabledTextActiveWrapper.SetActiveFast(true);
				// Reasons are checked in order: no target, then a blocking item, then a blocked
				// cargo bay dock. If none applies, the previous reason text stays.
				if ((UnityEngine.Object)tractorBeam.GetTarget() == null)
				{
					this.m_disabledTextSet.SetTextFromLanguageString(this.m_reasonNoItem);
				}
				else if (tractorBeam.HasBlockingItem())
				{
					this.m_disabledTextSet.SetTextFromLanguageString(this.m_reasonNoSpace);
				}
				else if (!alignmentBooking.IsAlignmentAvailable(ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock, false))
				{
					this.m_disabledTextSet.SetTextFromLanguageString(this.m_reasonCargoBayBlocked);
				}
			}
			if (tractorBeam.CanEjectOrDeposit())
			{
				// The label reads deposit when the item is unejectable or will be deposited.
				// Otherwise it reads eject.
				if (tractorBeam.IsUnejectable() || tractorBeam.WillDeposit())
				{
					this.m_ejectOrDepositText.SetTextFromLanguageString("tractorbeam_panel_deposit");
					if (tractorBeam.WillDeposit())
					{
						this.m_disabledTextDepositActiveWrapper.SetActiveFast(false);
						this.m_ejectButton.SetInteractionEnabled(isOccupied);
					}
					else
					{
						// When the item can't be deposited yet, the grab reason is also
						// overwritten with the cargo-bay-blocked text.
						this.m_disabledTextDepositActiveWrapper.SetActiveFast(true);
						this.m_disabledTextSet.SetTextFromLanguageString(this.m_reasonCargoBayBlocked);
						this.m_disabledDepositTextSet.SetTextFromLanguageString(this.m_reasonNotAlignedForDeposit);
						this.m_ejectButton.SetInteractionEnabled(false);
					}
				}
				else
				{
					this.m_ejectOrDepositText.SetTextFromLanguageString("tractorbeam_panel_eject");
					// In eject mode, the button also needs CanEject, and otherwise shows the
					// unejectable reason.
					if (tractorBeam.CanEject())
					{
						this.m_disabledTextDepositActiveWrapper.SetActiveFast(false);
						this.m_ejectButton.SetInteractionEnabled(isOccupied);
					}
					else
					{
						this.m_disabledTextDepositActiveWrapper.SetActiveFast(true);
						this.m_disabledDepositTextSet.SetTextFromLanguageString(this.m_reasonUnejectable);
						this.m_ejectButton.SetInteractionEnabled(false);
					}
				}
			}
			else
			{
				// When neither action is possible, the deposit reason is shown. It is the
				// unejectable text if an unejectable item is held, the cargo-bay-blocked text if
				// an item is held and the dock is unavailable, and the no-cargo text otherwise.
				this.m_disabledTextDepositActiveWrapper.SetActiveFast(true);
				if (tractorBeam.HasBlockingItem() && tractorBeam.IsUnejectable())
				{
					this.m_disabledDepositTextSet.SetTextFromLanguageString(this.m_reasonUnejectable);
					this.m_ejectOrDepositText.SetTextFromLanguageString("tractorbeam_panel_deposit");
				}
				else
				{
					if (tractorBeam.HasBlockingItem() && !alignmentBooking.IsAlignmentAvailable(ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock, false))
					{
						this.m_disabledDepositTextSet.SetTextFromLanguageString(this.m_reasonCargoBayBlocked);
					}
					else
					{
						this.m_disabledDepositTextSet.SetTextFromLanguageString(this.m_reasonNoCargo);
					}
					this.m_ejectOrDepositText.SetTextFromLanguageString("tractorbeam_panel_eject");
				}
				this.m_ejectButton.SetInteractionEnabled(false);
			}
		}
		// A charged hyperspace state disables both buttons after everything above, so it must stay
		// the last step.
		if (ContextControl.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charged)
		{
			this.m_activateButton.SetInteractionEnabled(false);
			this.m_ejectButton.SetInteractionEnabled(false);
		}
	}
}
