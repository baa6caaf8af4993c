/*
 * Holds three animation rigs, serialized so they can be set in the Unity inspector, and exposes
 * each through a getter: the player ship's hyperjump tracking animation and two non-player rigs,
 * one of them for arrival.
 */
using UnityEngine;

public class PlayerShipAnims : JalreFen.Singleton<PlayerShipAnims> {
    [SerializeField]
    private PlayerShipTrackingAnimation m_hyperjumpAnimRig; // animator version of player ship
    [SerializeField]
    private NonPlayerShipHyperspaceAnimRig m_nonPlayerAnimRig;
    [SerializeField]
    private NonPlayerShipHyperspaceAnimRig m_nonPlayerArriveAnimRig;

    public PlayerShipTrackingAnimation GetHyperjumpAnim() {
        return m_hyperjumpAnimRig;
    }

    public NonPlayerShipHyperspaceAnimRig GetNonPlayerHyperjumpAnim() {
        return m_nonPlayerAnimRig;
    }

    public NonPlayerShipHyperspaceAnimRig GetNonPlayerHyperjumpArriveAnim() {
        return m_nonPlayerArriveAnimRig;
    }
}
