/*
 * Serves as the abstract base for holster item detail assets, each of which reports the
 * HolsterType it describes.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class CrewEquipmentHolsterItemDetails : ScriptableObject
{
    public enum HolsterType
    {
        PhasePistol,
        PersonalShield,
        PersonalCloak,
        Defibrillator,
        EngineeringTool
    }

    public abstract HolsterType GetHolsterItemType();
}
