/*
 * Each frame mirrors the ship reactor's power units as pip objects spread over one or two layout
 * grids, and swaps the reactor sprite between its OK and alert images. Pips are made from the
 * prefab as needed and kept afterwards, so each column's list only grows and pips it doesn't need
 * are hidden. In the Normal state the units are sorted with SortForDisplay, and each sorted index
 * is matched to a pip to show it as empty, full or deactivated. In any other state every pip is
 * hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ReactorStatusDisplayCurrentPips : MonoBehaviour
{
	[SerializeField]
	private GameObject m_powerUnitPrefab;

	[SerializeField]
	private LayoutGrid m_layoutGrid1;

	[SerializeField]
	private LayoutGrid m_layoutGrid2;

	[SerializeField]
	private Transform m_movementTransform;

	[SerializeField]
	private Vector3 m_offsetForTwoGrids = new Vector3(-12f, 0f, 0f);

	[SerializeField]
	private tk2dBaseSprite m_reactorSprite;

	[SerializeField]
	private string m_reactorSpriteOK;

	[SerializeField]
	private string m_reactorSpriteAlert;

	private List<GameObject> m_createdPowerUnitsColumn1 = new List<GameObject>();

	private List<GameObject> m_createdPowerUnitsColumn2 = new List<GameObject>();

	private void Update()
	{
		ShipReactor shipReactor = ContextControl.Instance.GetShipSpawner().GetShipSystems().GetShipReactor();
		List<ShipReactor.ShipReactorPowerUnit> allPowerUnits = shipReactor.GetAllPowerUnits();
		if (shipReactor.GetHealthStatus().GetCurrentState() == ShipSystemHealthReactor.CurrentState.Normal)
		{
			this.m_reactorSprite.SetSprite(this.m_reactorSpriteOK);
		}
		else
		{
			this.m_reactorSprite.SetSprite(this.m_reactorSpriteAlert);
		}
		bool addedPips = false;
		// With 10 or more units, column 2 takes half, rounded down, and column 1 takes the rest.
		// For example, 11 units give column2Count 5 and column1Count 6. Below 10, every unit goes
		// in column 1.
		int column1Count = allPowerUnits.Count;
		int column2Count = 0;
		if (column1Count >= 10)
		{
			column2Count = column1Count / 2;
			column1Count -= column2Count;
		}
		// Pips are only ever added here, so each list stays at the largest count seen so far.
		while (column1Count > this.m_createdPowerUnitsColumn1.Count)
		{
			GameObject newPip = Instantiate<GameObject>(this.m_powerUnitPrefab);
			newPip.transform.parent = this.m_layoutGrid1.transform;
			this.m_createdPowerUnitsColumn1.Add(newPip);
			addedPips = true;
		}
		while (column2Count > this.m_createdPowerUnitsColumn2.Count)
		{
			GameObject newPip = Instantiate<GameObject>(this.m_powerUnitPrefab);
			newPip.transform.parent = this.m_layoutGrid2.transform;
			this.m_createdPowerUnitsColumn2.Add(newPip);
			addedPips = true;
		}
		if (shipReactor.GetHealthStatus().GetCurrentState() == ShipSystemHealthReactor.CurrentState.Normal)
		{
			for (int i = 0; i < this.m_createdPowerUnitsColumn1.Count; i++)
			{
				if (i < column1Count)
				{
					this.m_createdPowerUnitsColumn1[i].SetActive(true);
				}
				else
				{
					this.m_createdPowerUnitsColumn1[i].SetActive(false);
				}
			}
			for (int j = 0; j < this.m_createdPowerUnitsColumn2.Count; j++)
			{
				if (j < column2Count)
				{
					this.m_createdPowerUnitsColumn2[j].SetActive(true);
				}
				else
				{
					this.m_createdPowerUnitsColumn2[j].SetActive(false);
				}
			}
			// The shared parent shifts by the two-grid offset only while the second column has
			// pips, and sits at zero otherwise.
			if (column2Count != 0)
			{
				this.m_movementTransform.localPosition = this.m_offsetForTwoGrids;
			}
			else
			{
				this.m_movementTransform.localPosition = Vector3.zero;
			}
			// The sort reorders the list returned by the reactor in place. Each index then maps to
			// a pip: column 1 first, then column 2 starting at column1Count.
			allPowerUnits.Sort(new Comparison<ShipReactor.ShipReactorPowerUnit>(this.SortForDisplay));
			// The grids are repositioned only in frames that added children, because layout does
			// not change otherwise.
			if (addedPips)
			{
				this.m_layoutGrid1.RepositionChildren();
				this.m_layoutGrid2.RepositionChildren();
			}
			for (int k = 0; k < allPowerUnits.Count; k++)
			{
				// Indexes past column1Count go to column 2. With column1Count 6, k = 7 maps to
				// m_createdPowerUnitsColumn2[1].
				GameObject pip = (k < column1Count) ? this.m_createdPowerUnitsColumn1[k] : this.m_createdPowerUnitsColumn2[k - column1Count];
				if (allPowerUnits[k].IsCurrentlyActive())
				{
					// An active unit that is registered to a system shows as an empty pip, and an
					// unregistered active unit shows as full.
					if (allPowerUnits[k].IsRegisteredToSystem())
					{
						pip.GetComponent<ReactorPowerUnitDisplay>().SetEmpty();
					}
					else
					{
						pip.GetComponent<ReactorPowerUnitDisplay>().SetFull(false, allPowerUnits[k].IsAdditionalBoostUnit());
					}
				}
				else
				{
					pip.GetComponent<ReactorPowerUnitDisplay>().SetDeactivated(false);
				}
			}
		}
		else
		{
			// Outside the Normal state the counts are ignored and every created pip is hidden.
			for (int l = 0; l < this.m_createdPowerUnitsColumn1.Count; l++)
			{
				this.m_createdPowerUnitsColumn1[l].SetActive(false);
			}
			for (int m = 0; m < this.m_createdPowerUnitsColumn2.Count; m++)
			{
				this.m_createdPowerUnitsColumn2[m].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Orders units as inactive first, then unregistered before registered, then boost units before
	/// others within each group. Returning 1 places a after b, so an active a sorts after an
	/// inactive b. Ties return 0, and List.Sort is not stable, so the order of equal units may
	/// change between frames.
	/// </summary>
	private int SortForDisplay(ShipReactor.ShipReactorPowerUnit a, ShipReactor.ShipReactorPowerUnit b)
	{
		if (a.IsCurrentlyActive() != b.IsCurrentlyActive())
		{
			if (a.IsCurrentlyActive())
			{
				return 1;
			}
			return -1;
		}
		else
		{
			if (a.IsRegisteredToSystem() != b.IsRegisteredToSystem())
			{
				if (a.IsRegisteredToSystem())
				{
					return 1;
				}
				return -1;
			}
			else
			{
				if (a.IsAdditionalBoostUnit() != b.IsAdditionalBoostUnit())
				{
					if (a.IsAdditionalBoostUnit())
					{
						return -1;
					}
					return 1;
				}
				return 0;
			}
		}
	}
}
