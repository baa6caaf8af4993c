/*
 * Turns a taggable item into a navigation beacon that the ship orbits. Completing the tag selects
 * this object in the ship's navigation system and fires a crew speech trigger. StartNavigateUsing
 * then queues an orbit between the minimum and maximum radius. Tick drops this tag once another
 * option is chosen.
 */
using System;
using JalreFen;
using UnityEngine;

public class ShipNavigationTaggableItem : NavigationObject {
    [SerializeField]
    private TaggableItem m_taggableItem;

    [SerializeField]
    private float m_minOrbit = 120f;

    [SerializeField]
    private float m_maxOrbit = 240f;

    [SerializeField]
    [NamedText]
    private string m_namedTextKey;

    private void Awake() {
        m_taggableItem.OnTagComplete += new Action(OnNavigationTagged);
        if (m_namedTextKey != null) {
            m_taggableItem.SetText(Singleton<LanguageCatalogue>.Instance.GetNamedText(m_namedTextKey).GetProcessed());
        }
    }

    private void OnNavigationTagged() {
        Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().SetNavigationObject(this);
        // The beacon-tagged speech line is passed no extra arguments.
        Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.NavigationBeaconTagged, null, null);
    }

    public override void Tick() {
        base.Tick();
        // This keeps at most this one beacon showing as tagged while another navigation option is
        // current.
        if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() != this && m_taggableItem.IsTagComplete()) {
            m_taggableItem.ClearTag();
        }
    }

    public override void StartNavigateUsing(ShipSystems shipSystems) {
        shipSystems.GetNavigationSystem().AddInstruction(new NavigationInstructionOrbit(shipSystems, this, m_minOrbit, m_maxOrbit), true);
    }

    /// <summary>
    /// If the beacon is disabled while it is the current navigation option, every instruction is
    /// cleared so the ship does not keep orbiting something that is gone.
    /// </summary>
    private void OnDisable() {
        UpdateList.DeregisterUpdate(this);
        ShipNavigationSystem navigationSystem = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem();
        if (navigationSystem.GetCurrentlyTaggedNavigationOption() == this) {
            navigationSystem.ClearAll();
        }
    }
}
