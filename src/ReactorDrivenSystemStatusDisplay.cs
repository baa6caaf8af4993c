/*
 * Shows one reactor-driven system's power allocation as a row of pip objects, plus an icon sprite
 * and routing sprite colours. Start binds the system by index into the reactor's system list,
 * unless the index is -1. It then creates one pip per maximum unit under the layout grid.
 * SetOverrideSystem rebinds to another system and rebuilds the pips. Update sorts the system's
 * current units each frame and maps each pip slot to a display state.
 */
using UnityEngine;
using System.Collections.Generic;
using JalreFen;

public class ReactorDrivenSystemStatusDisplay : MonoBehaviour
{
	[SerializeField]
	private int m_systemIndex;

	[SerializeField]
	private GameObject m_powerUnitPipPrefab;

	[SerializeField]
	private LayoutGrid m_layoutGrid;

	[SerializeField]
	private tk2dSprite m_iconSprite;

	[SerializeField]
	private string m_spriteNameEnabled;

	[SerializeField]
	private string m_spriteNameDisabled;

	[SerializeField]
	private tk2dBaseSprite[] m_routingSprites;

	[SerializeField]
	private Color m_routingEnabledColour;

	[SerializeField]
	private Color m_routingDisabledColour;

	private ReactorDrivenSystem m_thisSystem;

	private List<GameObject> m_currentPowerUnits = new List<GameObject>();

	private void Start()
	{
		// -1 skips binding by index, leaving the system to be supplied through SetOverrideSystem.
		if (m_systemIndex != -1)
		{
			m_thisSystem = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetAllSystems()[m_systemIndex];

			for (int i = 0; i < m_thisSystem.GetMaxUnits(); i++)
			{
				GameObject newPip = GameObject.Instantiate(m_powerUnitPipPrefab);
				newPip.transform.parent = m_layoutGrid.transform;

				m_currentPowerUnits.Add(newPip);
			}

			m_layoutGrid.RepositionChildren();
		}
	}

	public void SetOverrideSystem(ReactorDrivenSystem rds)
	{
		// Passing the already bound system leaves the existing pips untouched.
		if (rds != m_thisSystem)
		{
			m_thisSystem = rds;

			foreach (GameObject oldPip in m_currentPowerUnits)
			{
				// Unity's Destroy takes effect later in the frame. Detaching first keeps the old
				// pip out of the grid's children when RepositionChildren runs below.
				oldPip.transform.parent = null;
				GameObject.Destroy(oldPip);
			}
			m_currentPowerUnits.Clear();

			// Pips from any previously bound system are removed first, and the list is indexed from
			// 0 up to the new system's max units.
			for (int i = 0; i < m_thisSystem.GetMaxUnits(); i++)
			{
				GameObject newPip = GameObject.Instantiate(m_powerUnitPipPrefab);
				newPip.transform.parent = m_layoutGrid.transform;

				m_currentPowerUnits.Add(newPip);
			}

			m_layoutGrid.RepositionChildren();
		}
	}

	private void Update()
	{
		// The returned list is sorted in place, so active units come first and line up with the
		// leading pip slots.
		List<ShipReactor.ShipReactorPowerUnit> currentPowerUnits = m_thisSystem.GetCurrentUnits();

		bool hasOne = false;

		currentPowerUnits.Sort(SortForDisplay);

		// Slots past the current unit count, and slots holding inactive units, show empty. Active
		// units show locked when the system is locked, otherwise full. Any active unit sets
		// hasOne, which drives the icon and routing colours.
		for (int i = 0; i < m_thisSystem.GetMaxUnits(); i++)
		{
			if (currentPowerUnits.Count <= i)
			{
				m_currentPowerUnits[i].GetComponent<ReactorPowerUnitDisplay>().SetEmpty();
			}
			else
			{
				if (currentPowerUnits[i].IsCurrentlyActive())
				{
					if (m_thisSystem.IsLocked())
					{
						m_currentPowerUnits[i].GetComponent<ReactorPowerUnitDisplay>().SetLocked();
					}
					else
					{
						m_currentPowerUnits[i].GetComponent<ReactorPowerUnitDisplay>().SetFull(false, currentPowerUnits[i].IsAdditionalBoostUnit());
					}

					hasOne = true;
				}
				else
				{
					m_currentPowerUnits[i].GetComponent<ReactorPowerUnitDisplay>().SetEmpty();
				}
			}
		}

		if (m_iconSprite != null)
		{
			if (hasOne)
			{
				m_iconSprite.SetSprite(m_spriteNameEnabled);
			}
			else
			{
				m_iconSprite.SetSprite(m_spriteNameDisabled);
			}
		}

		foreach (tk2dBaseSprite routingSprite in m_routingSprites)
		{
			if (hasOne)
			{
				routingSprite.color = m_routingEnabledColour;
			}
			else
			{
				routingSprite.color = m_routingDisabledColour;
			}
		}

	}

	/// <summary>
	/// Comparator for List.Sort: active units come before inactive ones, then boost units before
	/// non-boost units; otherwise 0. Example: [inactive, active, active boost] sorts to [active
	/// boost, active, inactive].
	/// </summary>
	private int SortForDisplay(ShipReactor.ShipReactorPowerUnit a, ShipReactor.ShipReactorPowerUnit b)
	{
		if (a.IsCurrentlyActive() != b.IsCurrentlyActive())
		{
			if (a.IsCurrentlyActive())
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}

		if (a.IsAdditionalBoostUnit() != b.IsAdditionalBoostUnit())
		{
			if (a.IsAdditionalBoostUnit())
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}

		return 0;
	}
}
