/*
 * Base component for on-board grenades; subclasses implement detonation for a damage team.
 */
using UnityEngine;

public abstract class IOnBoardGrenadeDetonation : MonoBehaviour {

    public abstract void Detonate(DamageInformation.DamageTeam team);
}
