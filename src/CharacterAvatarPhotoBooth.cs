using JalreFen;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Renders crew portraits into pooled render textures keyed by the CrewMemberData, one queued
/// request at a time.
/// </summary>
public class CharacterAvatarPhotoBooth : Singleton<CharacterAvatarPhotoBooth>
{
    [SerializeField]
    Transform m_characterGraphicsNode;
    [SerializeField]
    Camera m_camera;
    [SerializeField]
    GameObject m_characterPrefab;
    [SerializeField]
    int m_textureWidth = 256;
    [SerializeField]
    int m_textureHeight = 256;

    List<QueueItem> m_queue = new List<QueueItem>();

    bool m_isProcessing;

    GameObject m_characterInstance;

    public class QueueItem
    {
        public CrewMemberData m_crewman;
        public TexturePool.ActiveTexture m_renderTexture;
    }

    /// <summary>
    /// The texture is associated with the crewman at once, so it can be fetched straight away; it
    /// reports ready once the queued render has run.
    /// </summary>
    public void RenderForCrewman(CrewMemberData cmd)
    {
        TexturePool.ActiveTexture target = TexturePool.Instance.GetAssociatedTexture(cmd);

        if (target == null)
        {
            RenderTexture newTarget = new RenderTexture(m_textureWidth, m_textureHeight, 16, RenderTextureFormat.ARGB32);
            newTarget.autoGenerateMips = false;
            newTarget.filterMode = FilterMode.Bilinear;
            newTarget.antiAliasing = 8;
            newTarget.Create();

            target = TexturePool.Instance.AssociateRenderTexture(cmd, newTarget);
        }

        target.SetWaitingInQueue();

        QueueItem qi = new QueueItem();
        qi.m_crewman = cmd;
        qi.m_renderTexture = target;
        m_queue.Add(qi);

        StartCoroutine(ProcessQueue());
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

                CharacterGraphics graphics = m_characterInstance.GetComponent<CharacterGraphics>();
                graphics.SetFromEquipment(qi.m_crewman.GetEquipment());
                graphics.SetFromAppearanceSetUp(qi.m_crewman.GetAppearance());

                m_camera.targetTexture = qi.m_renderTexture.GetRenderTexture();

                yield return null; // Let one frame pass to ensure the animators init correctly

                yield return new WaitForEndOfFrame();

                m_camera.Render();
                m_camera.targetTexture = null;

                qi.m_renderTexture.SetQueueFinished();
            }

            m_isProcessing = false;
        }
    }

    private void Awake()
    {
        GameObject c = (GameObject)Instantiate(m_characterPrefab);
        c.transform.parent = m_characterGraphicsNode;
        c.transform.localPosition = Vector3.zero;
        c.transform.localRotation = Quaternion.identity;
        c.transform.localScale = Vector3.one;
        c.SetLayerRecursively(gameObject.layer);

        foreach (Collider col in c.GetComponentsInChildren<Collider>(true))
        {
            col.enabled = false;
        }

        m_characterInstance = c;
    }
}
