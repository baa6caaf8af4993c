/*
 * Plays a staged destruction of a large object. It hides parts, flashes, fires chained huge
 * explosions with audio, then releases physics debris and destroys itself. DoDestroy starts the
 * coroutine once, and the coroutine ends in FinishDestroy. OnDisable also calls FinishDestroy, so
 * the debris is still released if the object is disabled partway through. The two flags make the
 * finish run at most once, and only after destruction has begun.
 */
using UnityEngine;
using WingroveAudio;

public class LargeObjectDestroyDivider : MonoBehaviour
{
    [SerializeField]
    private FlashManager m_flashManager;
    [SerializeField]
    private Transform[] m_hugeExplosionTransforms;
    [SerializeField]
    private GameObject[] m_toDeactivate;
    [SerializeField]
    private GameObject m_nodeToEnableReparent;
    [SerializeField]
    private GameObject m_nodeToEnableReparentMisison;
    [SerializeField]
    private WingroveAudioVoice m_audioVoice;
    [SerializeField]
    private GameObject m_explosionsEnabler;
    [SerializeField]
    private float m_explosionForceScaleMin;
    [SerializeField]
    private float m_explosionForceScaleMax;

    private int m_orDetachablePrefab;

    private bool m_isDestroying;
    private bool m_finishedDestroying;

    private FlashManager.ActiveFlash m_activeFlash;

    /// <summary>
    /// Gathered from the debris node including inactive children, because the node stays inactive
    /// until the finish.
    /// </summary>
    private Rigidbody[] m_allRigidBodies;

    private void FinishDestroy()
    {
        if(m_isDestroying && !m_finishedDestroying)
        { 
            m_finishedDestroying = true;

            if (m_nodeToEnableReparent != null)
            {
                // Moving the debris into the spawning hierarchy keeps it alive after
                // Destroy(gameObject) below.
                m_nodeToEnableReparent.SetActive(true);
                m_nodeToEnableReparent.transform.parent = AreaManager.Instance.GetCurrentSpawningHierarchy(true);
            }

            foreach (var r in m_allRigidBodies)
            {
                float explodeForce = UnityEngine.Random.Range(m_explosionForceScaleMin, m_explosionForceScaleMax);
                // Each body is pushed away from its parent's origin along its local position, with
                // a random velocity change between the configured min and max. It also gets a
                // random spin.
                r.AddForce(r.transform.localPosition.normalized * explodeForce, ForceMode.VelocityChange);
                r.angularVelocity = UnityEngine.Random.insideUnitSphere * 2f;
            }

            Destroy(gameObject);
        }
    }

    private void Start()
    {
        m_allRigidBodies = m_nodeToEnableReparent != null ? m_nodeToEnableReparent.GetComponentsInChildren<Rigidbody>(true) : new Rigidbody[0];
    }

    private void OnDisable()
    {
        // Disabling stops the coroutine, so the finish runs here instead. Before DoDestroy,
        // m_isDestroying is false and nothing happens.
        FinishDestroy();
    }

    public void DoDestroy()
    {
        if(!m_isDestroying)
        { 
            m_isDestroying = true;
            StartCoroutine(DoDestroyCoroutine());
        }
    }

    private System.Collections.IEnumerator DoDestroyCoroutine()
    {
        foreach(GameObject g in m_toDeactivate)
        {
            g.SetActive(false);
        }

        if(m_nodeToEnableReparentMisison != null)
        {
            m_nodeToEnableReparentMisison.SetActive(true);
            // The mission-side node is released at the start of the sequence, while the debris
            // node waits for the finish.
            m_nodeToEnableReparentMisison.transform.parent = AreaManager.Instance.GetCurrentSpawningHierarchy(true);
        }

        WingroveRoot.Instance.PostEventGO("MOTHERSHIP_EXPLODE_PRE", m_audioVoice.GetAudioVoiceTarget());

        yield return new WaitForSeconds(0.5f);

        m_explosionsEnabler.SetActive(true);

        float explodeDuration = 2f;

        float minFlashFrequency = 12f;
        float maxFlashFrequency = 12f;
        float normalisedTimeStartLerpingFlashWhite = 0.8f;

        float timeAlive = 0f;

        // This two-second loop updates the same flash handle every frame. The colour rises from
        // black toward mid grey; at n = 0.5 it is (0.25, 0.25, 0.25).
        while(timeAlive<explodeDuration)
        {
            timeAlive += Time.deltaTime;
            float n = timeAlive / explodeDuration;

            m_activeFlash = m_flashManager.AddOrUpdateFlash(0f, Mathf.Lerp(minFlashFrequency, maxFlashFrequency, n), 0f, 255, 0.5f - n / explodeDuration / normalisedTimeStartLerpingFlashWhite * 0.5f, new Color(n * 0.5f, n * 0.5f, n * 0.5f), m_activeFlash);

            yield return null;
        }

        m_flashManager.FadeExistingFlash(m_activeFlash, 0.5f, 1f);

        yield return new WaitForSeconds(0.25f);

        m_explosionsEnabler.SetActive(false);
        // After the fade and the explosions switch off, the same handle is reused for a white
        // flash.
        m_activeFlash = m_flashManager.AddOrUpdateFlash(0f, 0f, 0f, 255, 0f, Color.white, m_activeFlash);

        int index = 0;

        foreach(Transform t in m_hugeExplosionTransforms)
        {
            CommonObjectPoolReferences.Instance.DoFxExplosion(CommonObjectPoolReferences.ExplosionType.ExtraHuge, t.position, 2f);

            // The first transform gets the main explosion sound and the rest get the secondary
            // one, spaced 0.2 s apart.
            WingroveRoot.Instance.PostEventGO(index == 0 ? "MOTHERSHIP_EXPLODE_MAIN" : "MOTHERSHIP_EXPLODE_SECONDARY", m_audioVoice.GetAudioVoiceTarget());

            index++;

            yield return new WaitForSeconds(0.2f);
        }

        // Reached only when the whole sequence has played; the flags stop OnDisable from finishing
        // a second time.
        FinishDestroy();
    }
}
