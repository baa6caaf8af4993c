/*
 * Captures a picture of the current campaign's ship and crew for the active save slot, and returns
 * saved pictures per slot. A capture asks the ship-and-crew booth to render into a pooled render
 * texture keyed by a fresh token. It waits until that texture reports ready, copies it into a
 * Texture2D, caches it by filename and writes it out as PNG. Loading checks the in-memory cache
 * first, then the file, and falls back to the default image.
 */
using JalreFen;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhotoBoothManager : Singleton<PhotoBoothManager>
{
    [SerializeField]
    string m_crewPhotoFilenameFormat = "SpaceCrew_ShipAndCrewPhoto_{0}.png";

    [SerializeField]
    ShipAndCrewPhotoBooth m_shipCrewPhotoBooth;
    [SerializeField]
    CharacterAvatarPhotoBooth m_avatarPhotobooth;
    [SerializeField]
    ShipPhotoBooth m_shipPhotoBooth;
    /// <summary>
    /// Keyed by the formatted filename, so there is one texture per slot; an entry is destroyed
    /// before it is replaced.
    /// </summary>
    Dictionary<string, Texture2D> m_cachedSaveSlotPictures = new Dictionary<string, Texture2D>();
    [SerializeField]
    Texture2D m_defaultShipAndCrewImage;

    bool m_isProcessing;
    /// <summary>
    /// Only one capture runs at a time; calls made while one is in progress are dropped, not
    /// queued.
    /// </summary>
    public void UpdateShipAndCrewPhoto()
    {
        if (!m_isProcessing)
        {
            StartCoroutine(DoShipCrewPhotoUpdate());
        }
    }

    public bool IsProcessing()
    {
        return m_isProcessing;
    }

    IEnumerator DoShipCrewPhotoUpdate()
    {
        m_isProcessing = true;
        
        int targetWidth = 256;
        int targetHeight = 256;

        List<CrewMemberData> cwd = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetAllCrew();
        ShipUpgradeData sud = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData();

        // A new object on each call means the pool has no texture for it yet, so the booth creates
        // a fresh render texture for this capture.
        object token = new object();

        m_shipCrewPhotoBooth.UpdateFor(cwd, sud, token, targetWidth, targetHeight);

        TexturePool.ActiveTexture at = TexturePool.Instance.GetAssociatedTexture(token);
        at.Use();
        
        // Polls once per frame until the pooled texture reports ready.
        while (!at.IsReady())
        {
            yield return null;
        }

        Texture2D snapshot = new Texture2D(targetWidth, targetHeight, TextureFormat.RGBA32, false);

        // ReadPixels copies from whichever render texture is active, so it must be set first and
        // cleared afterwards.
        RenderTexture.active = at.GetRenderTexture();
        snapshot.ReadPixels(new Rect(0, 0, targetWidth, targetHeight), 0, 0, false);
        snapshot.Apply(false, false);
        snapshot.wrapMode = TextureWrapMode.Clamp;

        RenderTexture.active = null;
        
        int targetSlot = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetCurrentSlot();
        string filename = GetShipAndCrewPhotoName(targetSlot);
        // Destroys the previous picture for this slot so the old texture is not left alive once
        // the cache points at the new one.
        if (m_cachedSaveSlotPictures.ContainsKey(filename)) { GameObject.Destroy(m_cachedSaveSlotPictures[filename]);}
        m_cachedSaveSlotPictures[filename] = snapshot;
        
        FileSystem.WriteAllBytes(filename, snapshot.EncodeToPNG());
        at.StopUsePermanent();
        TexturePool.Instance.ClearPermanentTextures();
        m_isProcessing = false;
    }

    public Texture2D LoadShipAndCrewPhoto(int slot)
    {
        Texture2D ret = m_defaultShipAndCrewImage;

        string filename = GetShipAndCrewPhotoName(slot);
        // On a miss TryGetValue leaves ret null, so every branch below assigns it again.
        if (!m_cachedSaveSlotPictures.TryGetValue(filename, out ret))
        {
            if (FileSystem.Exists(filename))
            {
                try
                {
                    byte[] data = FileSystem.ReadAllBytes(filename);
                    // The 4x4 size is only a placeholder; LoadImage resizes the texture to the
                    // decoded image.
                    Texture2D snapshot = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                    snapshot.LoadImage(data);
                    snapshot.wrapMode = TextureWrapMode.Clamp;
                    ret = snapshot;
                    m_cachedSaveSlotPictures[filename] = ret;
                }
                catch (System.Exception)
                {
                    // A failed read or decode returns the default image without caching anything,
                    // so the file is tried again on the next call.
                    ret = m_defaultShipAndCrewImage;
                }
            }
            else
            {
                ret = m_defaultShipAndCrewImage;
            }
        }

        return ret;
    }

    string GetShipAndCrewPhotoName(int slot)
    {
        // With the default format, slot 2 gives "SpaceCrew_ShipAndCrewPhoto_2.png".
        return string.Format(m_crewPhotoFilenameFormat, slot);
    }
}
