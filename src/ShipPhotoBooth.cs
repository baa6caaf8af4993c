/*
 * Renders the ship on its own into a pooled 512 by 256 render texture keyed by the ship's upgrade
 * data. Requests are queued with their texture, and a single coroutine works through them in
 * order. For each one it applies the upgrades to one reusable ship instance and waits for the
 * livery texture to be ready. It then renders the camera into the request's texture.
 */
using JalreFen;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ShipPhotoBooth : Singleton<ShipPhotoBooth>
{
    [SerializeField]
    Transform m_shipGraphicsNode;
    [SerializeField]
    Camera m_camera;
    [SerializeField]
    Camera m_cameraMemorialShip;

    [SerializeField]
    GameObject m_shipPrefab;

    [SerializeField]
    GameObject m_enableWhenCapturing;

    List<QueueItem> m_queue = new List<QueueItem>();

    bool m_isProcessing;

    public class QueueItem
    {
        public ShipUpgradeData m_ship;
        public TexturePool.ActiveTexture m_renderTexture;
    }

    GameObject m_shipInstance;

    public void UpdateFor(ShipUpgradeData sud)
    {
        // The upgrade data object itself is the pool key, so repeated requests for the same data
        // reuse one texture.
        TexturePool.ActiveTexture target = TexturePool.Instance.GetAssociatedTexture(sud);

        if (target == null)
        {
            // Uses a 24-bit depth buffer and 8x multisampling.
            RenderTexture newTarget = new RenderTexture(512, 256, 24, RenderTextureFormat.ARGB32);
            newTarget.autoGenerateMips = false;
            newTarget.filterMode = FilterMode.Bilinear;
            newTarget.antiAliasing = 8;
            newTarget.Create();
            
            target = TexturePool.Instance.AssociateRenderTexture(sud, newTarget);
        }

        target.SetWaitingInQueue();

        QueueItem qi = new QueueItem();
        qi.m_ship = sud;
        qi.m_renderTexture = target;
        m_queue.Add(qi);

        // Extra starts exit at once while the loop is running, and the loop picks up requests
        // added in the meantime.
        StartCoroutine(ProcessQueue());
    }
    
    void SetUpForRender(ShipUpgradeData sud)
    {
        m_shipInstance.GetComponent<ShipGraphics>().OverrideWith(sud, true, gameObject.layer);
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

                SetUpForRender(qi.m_ship);

                // Keeps the livery texture in use from before the wait until after the render.
                TexturePool.ActiveTexture livery = TexturePool.Instance.GetAssociatedTexture(qi.m_ship.GetLiveryWrapper());
                livery.Use();

                yield return null;

                while (!livery.IsReady())
                {
                    yield return null;
                }

                m_camera.targetTexture = qi.m_renderTexture.GetRenderTexture();
                
                yield return null; // Let one frame pass to ensure the animators init correctly

                // Waits until the frame's normal rendering has finished before capturing.
                yield return new WaitForEndOfFrame();

                // Shown only for this capture and hidden straight after.
                m_enableWhenCapturing.SetActive(true);
                m_camera.Render();
                m_camera.targetTexture = null;
                livery.StopUse();
                m_enableWhenCapturing.SetActive(false);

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

        m_shipInstance = shipGraphics;
        // Put on the booth's layer with its colliders disabled, so the model takes no part in
        // collisions.
        shipGraphics.SetLayerRecursively(gameObject.layer);

        foreach (Collider c in shipGraphics.GetComponentsInChildren<Collider>(true))
        {
            c.enabled = false;
        }

        m_enableWhenCapturing.SetActive(false);
    }
}
