/*
 * Renders a scene of the ship plus up to one character per placement node into pooled render
 * textures on request. Each request is queued with its target texture, and a coroutine handles
 * them one at a time. For each one it dresses the ship and character instances and waits for the
 * ship's livery texture to be ready. It then renders the camera into the request's texture and
 * marks it finished. The ship and characters are created once in Awake and reused for every
 * request.
 */
using JalreFen;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ShipAndCrewPhotoBooth : Singleton<ShipAndCrewPhotoBooth>
{
    [SerializeField]
    Transform m_shipGraphicsNode;
    [SerializeField]
    Transform[] m_characterGraphicsNodes;
    [SerializeField]
    Camera m_camera;

    [SerializeField]
    GameObject m_shipPrefab;
    [SerializeField]
    GameObject m_characterPrefab;

    [SerializeField]
    GameObject m_enableWhenCapturing;

    /// <summary>
    /// First-in, first-out list of pending renders.
    /// </summary>
    List<QueueItem> m_queue = new List<QueueItem>();
    /// <summary>
    /// Parallel to m_characterGraphicsNodes: entry i is the character placed under node i.
    /// </summary>
    List<GameObject> m_createdCrew = new List<GameObject>();

    bool m_isProcessing;

    public class QueueItem
    {
        public List<CrewMemberData> m_crew;
        public ShipUpgradeData m_ship;
        public TexturePool.ActiveTexture m_renderTexture;
    }

    GameObject m_shipInstance;
    
    public void UpdateFor(List<CrewMemberData> crewMemberData, ShipUpgradeData sud, object token, int width, int height)
    {
        TexturePool.ActiveTexture target = TexturePool.Instance.GetAssociatedTexture(token);

        // Reuses the texture already pooled for this token; otherwise creates one at the requested
        // size with a 16-bit depth buffer and 8x multisampling.
        if (target == null)
        {
            RenderTexture newTarget = new RenderTexture(width, height, 16, RenderTextureFormat.ARGB32);
            newTarget.autoGenerateMips = false;
            newTarget.filterMode = FilterMode.Bilinear;
            newTarget.antiAliasing = 8;
            newTarget.Create();

            target = TexturePool.Instance.AssociateRenderTexture(token, newTarget);
        }

        target.SetWaitingInQueue();

        QueueItem qi = new QueueItem();
        qi.m_crew = crewMemberData;
        qi.m_ship = sud;
        qi.m_renderTexture = target;
        m_queue.Add(qi);

        // Started for every request, but a second coroutine exits at once while one is running.
        // The running loop picks up items added later because it rechecks the count on each pass.
        StartCoroutine(ProcessQueue());
    }

    void SetUpForRender(List<CrewMemberData> crewMemberData, ShipUpgradeData sud)
    {
        m_shipInstance.GetComponent<ShipGraphics>().OverrideWith(sud, true, gameObject.layer);

        // Driven by the node count, so crew beyond it are not shown and unused nodes are hidden;
        // for example, 4 nodes and 3 crew hide the fourth.
        for (int i = 0; i < m_characterGraphicsNodes.Length; i++)
        {
            if (i < crewMemberData.Count)
            {
                m_createdCrew[i].SetActive(true);
                CrewMemberData cmd = crewMemberData[i];
                CharacterGraphics graphics = m_createdCrew[i].GetComponent<CharacterGraphics>();
                graphics.SetFromEquipment(cmd.GetEquipment());
                graphics.SetFromAppearanceSetUp(cmd.GetAppearance());
            }
            else
            {
                m_createdCrew[i].SetActive(false);
            }
        }
    }

    public bool IsProcessing()
    {
        return m_isProcessing;
    }

    IEnumerator ProcessQueue()
    {
        if (!m_isProcessing)
        {
            m_isProcessing = true;

            while (m_queue.Count > 0)
            {
                QueueItem qi = m_queue[0];
                m_queue.RemoveAt(0);

                SetUpForRender(qi.m_crew, qi.m_ship);

                TexturePool.ActiveTexture livery = TexturePool.Instance.GetAssociatedTexture(qi.m_ship.GetLiveryWrapper());
                // The livery stays in use while waiting and is released after the render.
                livery.Use();

                // Gives at least one frame after setup before the livery is checked.
                yield return null;

                while (!livery.IsReady())
                {
                    yield return null;
                }

                m_camera.targetTexture = qi.m_renderTexture.GetRenderTexture();

                yield return null; // Let one frame pass to ensure the animators init correctly

                // Renders after the frame's own rendering is done, with the extra object shown
                // only for the capture itself.
                yield return new WaitForEndOfFrame();

                m_enableWhenCapturing.SetActive(true);
                m_camera.Render();
                m_enableWhenCapturing.SetActive(false);

                // Cleared so the camera no longer points at a pooled texture.
                m_camera.targetTexture = null;
                livery.StopUse();

                qi.m_renderTexture.SetQueueFinished();
            }

            m_isProcessing = false;
        }
    }

    private void Awake()
    {
        GameObject shipGraphics = (GameObject)Instantiate(m_shipPrefab);
        shipGraphics.transform.parent = m_shipGraphicsNode;
        shipGraphics.transform.localPosition = Vector3.zero;
        shipGraphics.transform.localRotation = Quaternion.identity;
        shipGraphics.transform.localScale = Vector3.one;
        // Put on the booth's layer and stripped of active colliders, so the copy takes no part in
        // collisions.
        shipGraphics.SetLayerRecursively(gameObject.layer);

        foreach (Collider c in shipGraphics.GetComponentsInChildren<Collider>(true))
        {
            c.enabled = false;
        }

        m_shipInstance = shipGraphics;

        for (int i = 0; i < m_characterGraphicsNodes.Length; i++)
        {
            GameObject c = (GameObject)Instantiate(m_characterPrefab);
            c.transform.parent = m_characterGraphicsNodes[i].transform;
            c.transform.localPosition = Vector3.zero;
            c.transform.localRotation = Quaternion.identity;
            c.transform.localScale = Vector3.one;
            m_createdCrew.Add(c);
            c.SetLayerRecursively(gameObject.layer);
        }

        // Hidden until a capture; ProcessQueue shows it only around Render.
        m_enableWhenCapturing.SetActive(false);
    }
}
