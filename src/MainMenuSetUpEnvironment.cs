/*
 * Prepares the main menu backdrop from the system save. It picks the music events, toggles object
 * groups by whether the game was completed, poses the crew holograms and puts a ship texture on
 * the hologram renderers. Clear turns every group off, including the demo group, which SetFromSave
 * never enables. The ship texture is leased from the texture pool. Each SetFromSave releases the
 * previous lease before taking a new one, and OnDisable releases it permanently and clears the
 * renderers' textures.
 */
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;
using JalreFen;

public class MainMenuSetUpEnvironment : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_objectsToEnableOnReady;
    [SerializeField]
    private GameObject[] m_objectsToEnableGameComplete;
    [SerializeField]
    private GameObject[] m_objectsToEnableGameNotComplete;
    [SerializeField]
    private GameObject[] m_objectsToEnableDemo;

    [SerializeField]
    private Renderer[] m_hologramRenderers;
    [SerializeField]
    private MainMenuCrewHolograms[] m_crewHolograms;

    private TexturePool.ActiveTexture m_activeTexture;

    public void Clear()
    {
        foreach (GameObject g in m_objectsToEnableOnReady)
        {
            g.SetActive(false);
        }

        foreach (GameObject g in m_objectsToEnableGameComplete)
        {
            g.SetActive(false);
        }

        foreach (GameObject g in m_objectsToEnableGameNotComplete)
        {
            g.SetActive(false);
        }

        foreach (GameObject g in m_objectsToEnableDemo)
        {
            g.SetActive(false);
        }
    }

	public void SetFromSave()
    {
        SystemData save = Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData();
        bool gameHasBeenCompleted = save.HasCompletedGame();

        
        // Music starts only when it is enabled with a volume above zero. Either way the loading
        // drone is stopped: with the plain stop event when music starts, and with the slow one
        // when it does not.
        if (save.GetMusic() && save.GetMusicVolume() > 0)
        {
            if (gameHasBeenCompleted)
            {
                WingroveRoot.Instance.PostEvent("MAINMENU_MUSIC_GOOD");
            }
            else
            {
                WingroveRoot.Instance.PostEvent("MAINMENU_MUSIC_BAD");
            }
            WingroveRoot.Instance.PostEvent("LOADING_DRONE_STOP");
        }
        else
        {
            WingroveRoot.Instance.PostEvent("LOADING_DRONE_STOP_SLOW");
        }

        foreach (GameObject g in m_objectsToEnableOnReady)
        {
            g.SetActive(true);
        }

        foreach (GameObject g in m_objectsToEnableGameComplete)
        {
            g.SetActive(gameHasBeenCompleted);
        }

        foreach (GameObject g in m_objectsToEnableGameNotComplete)
        {
            g.SetActive(!gameHasBeenCompleted);
        }

        // Releasing the texture from an earlier call first keeps each call holding at most one
        // texture.
        if(m_activeTexture != null)
        {
            m_activeTexture.StopUse();
            m_activeTexture = null;
        }

        List<CrewMemberData> statueCrew = save.GetStatueCrew();
        // With no saved statue crew, one default member is built for each role the current game
        // mode requires. A null list is replaced, and an empty list is filled in place.
        if (statueCrew == null || statueCrew.Count == 0)
        {
            if (statueCrew == null)
            {
                statueCrew = new List<CrewMemberData>();
            }
            foreach (CrewRoleTypeData c in Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetRequiredRoles())
            {
                statueCrew.Add(new CrewMemberData(c));
            }
        }

        ShipUpgradeData shud = save.GetStatueShip();

        // Without a saved statue ship, a fresh upgrade set is created and set up instead.
        if (shud == null)
        {
            shud = new ShipUpgradeData();
            shud.SetUpNewOrPatch();
        }

        foreach (MainMenuCrewHolograms mmch in m_crewHolograms)
        {
            mmch.SetUp(statueCrew);
        }

        Singleton<ShipPhotoBooth>.Instance.UpdateFor(shud);

        // Use here is paired with StopUse on the next SetFromSave, or with StopUsePermanent in
        // OnDisable.
        m_activeTexture = Singleton<TexturePool>.Instance.GetAssociatedTexture(shud);
        m_activeTexture.Use();

        foreach (Renderer r in m_hologramRenderers)
        {
            // The material is cloned before its texture is set, so the new texture does not land
            // on a material shared with other renderers.
            r.sharedMaterial = Instantiate(r.sharedMaterial);
            r.sharedMaterial.mainTexture = m_activeTexture.GetTexture();
        }
    }

    private void OnDisable()
    {
        foreach (Renderer r in m_hologramRenderers)
        {
            // Destroyed renderers compare equal to null in Unity and are skipped.
            if (r != null)
            {
                r.sharedMaterial.mainTexture = null;
            }
        }

        if (m_activeTexture != null)
        {
            m_activeTexture.StopUsePermanent();
            m_activeTexture = null;
        }
    }
}
