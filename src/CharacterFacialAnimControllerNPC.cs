/*
 * Animates an NPC's face by writing Vector4 values into an eye and a mouth shader vector property
 * on a material copy. Start makes that copy from the specified renderer's shared material and
 * assigns it back. From Start, an idle loop blinks at random intervals. Each public expression
 * call, unless the dead flag is set, stops every coroutine on the component, idle loop included.
 * It then starts one timed coroutine that sets its offsets, waits, resets to defaults and restarts
 * the idle loop. A newer call cuts off an older one, and any feature the newer one does not set
 * keeps the older offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterFacialAnimControllerNPC : MonoBehaviour
{
    /// <summary>
    /// Inside this class the name Vector2Int refers to this nested struct, not to
    /// UnityEngine.Vector2Int.
    /// </summary>
    [System.Serializable]
    private struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// Shader vector property that receives the eye offsets; m_mouthTextureOffsetName does the same
    /// for the mouth.
    /// </summary>
    [SerializeField] private string m_eyesTextureOffsetName = "_UVOffset1";

    [SerializeField] private Vector2 m_blinkTime = new Vector2(0.15f, 0.5f);
    /// <summary>
    /// Random range, in seconds, between idle blinks; not serialized, so it stays at 1 to 5.
    /// </summary>
    private Vector2 m_blinkIntervalTime = new Vector2(1, 5);

    [SerializeField] private Vector4 m_eyesDefaultIndex = new Vector4(0, 0, 0, 0);
    [SerializeField] private Vector4 m_eyesBlinkIndex = new Vector4(0.5f, 0, 0, 0);
    [SerializeField] private Vector4 m_lookLeftIndex = new Vector4(0.5f, -0.25f, 0, 0);
    [SerializeField] private Vector4 m_lookRightIndex = new Vector4(0, -0.25f, 0, 0);
    [SerializeField] private Vector4 m_lookUpIndex = new Vector4(0.5f, -0.5f, 0, 0);
    [SerializeField] private Vector4 m_eyesWideIndex = new Vector4(0, -0.5f, 0, 0);
    [SerializeField] private Vector4 m_eyesClenchedIndex = new Vector4(0.5f, -0.75f, 0, 0);
    [SerializeField] private Vector4 m_eyesFrownIndex = new Vector4(0, -0.75f, 0, 0);

    [SerializeField] private string m_mouthTextureOffsetName = "_UVOffset2";

    [SerializeField] private Vector4 m_mouthDefaultIndex = new Vector4(0, 0, 0, 0);
    [SerializeField] private Vector4 m_mouthTalkIndex = new Vector4(0.5f, -0.25f, 0, 0);
    [SerializeField] private Vector4 m_mouthSmileIndex = new Vector4(0, -0.25f, 0, 0);
    [SerializeField] private Vector4 m_mouthFrownIndex = new Vector4(0.5f, -0.5f, 0, 0);
    [SerializeField] private Vector4 m_mouthShockIndex = new Vector4(0, -0.5f, 0, 0);
    [SerializeField] private Vector4 m_mouthClenchTeethIndex = new Vector4(0.5f, -0.75f, 0, 0);

    /// <summary>
    /// Read by DoWaitForSeconds on every wait; real time keeps the face moving while Time.timeScale
    /// is zero.
    /// </summary>
    [SerializeField] private bool m_useRealtimeWaitForSeconds = false;
    [SerializeField] private Renderer m_specifiedRenderer;
    private Material m_specifiedRendererMaterial;

    private bool m_dead = false;

    /// <summary>
    /// Created in Start, and both setters write only to it, so no blink or expression can set
    /// offsets before Start has run.
    /// </summary>
    private Material m_instancedMaterial;

    /// <summary>
    /// Ensures the material copy is made at most once for this component.
    /// </summary>
    private bool m_hasSetMaterial = false;

    void Start()
    {
        // Instantiating the shared material and assigning the copy back gives this renderer its
        // own material, so offsets set here do not reach other renderers that shared the original.
        if(!m_hasSetMaterial)
        {
            m_instancedMaterial = Instantiate(m_specifiedRenderer.sharedMaterial);
            m_specifiedRenderer.sharedMaterial = m_instancedMaterial;
            m_hasSetMaterial = true;
        }
        StartCoroutine("PlayBaseBlink");
        // Set after the loop starts, so a SetDead call made before Start is undone here.
        m_dead = false;
    }

    public void SetUseRealtimeWaitForSeconds(bool useRealtime)
    {
        m_useRealtimeWaitForSeconds = useRealtime;
    }

    /// <summary>
    /// Runs until stopped: waits a random interval, holds the blink offset for a random time from
    /// m_blinkTime, then restores the default eyes; the mouth is never touched.
    /// </summary>
    IEnumerator PlayBaseBlink()
    {
        while(true)
        {
            yield return DoWaitForSeconds(Random.Range(m_blinkIntervalTime.x,
                                                        m_blinkIntervalTime.y));

            SetEyesTextureOffsetToIndex(m_eyesBlinkIndex);
            yield return DoWaitForSeconds(Random.Range(m_blinkTime.x, m_blinkTime.y));
            SetEyesTextureOffsetToIndex(m_eyesDefaultIndex);
        }
    }

    public void Blink(float time)
    {
        if(!m_dead)
        {
            // StopAllCoroutines also ends nested waits and the idle loop; the new expression
            // restarts the loop when it finishes.
            StopAllCoroutines();
            StartCoroutine(PlayExpressionEyes(m_eyesBlinkIndex, time));
        }
    }

    public void LookLeft(float time)
    {
        if(!m_dead)
        {
            StopAllCoroutines();
            StartCoroutine(PlayExpressionWithBlinks(m_lookLeftIndex, time));
        }
    }

    public void LookRight(float time)
    {
        if(!m_dead)
        {
            StopAllCoroutines();
            StartCoroutine(PlayExpressionWithBlinks(m_lookRightIndex, time));
        }
    }

    public void LookUp(float time)
    {
        if(!m_dead)
        {
            StopAllCoroutines();
            StartCoroutine(PlayExpressionWithBlinks(m_lookUpIndex, time));
        }
    }

    public void Grimace(float time)
    {
        if(!m_dead)
        {
            StopAllCoroutines();
            StartCoroutine(PlayGrimace(time));
        }
    }

    public void Frown(float time)
    {
        if(!m_dead)
        {
            StopAllCoroutines();
            StartCoroutine(PlayFrown(time));
        }
    }

    public void EyesWide(float time)
    {
        if(!m_dead)
        {
            StopAllCoroutines();
            StartCoroutine(PlayEyesWide(time));
        }
    }

    public void Talk(float time)
    {
        if(!m_dead)
        {
            StopAllCoroutines();
            StartCoroutine(PlayTalk(time));
        }
    }

    public void Smile(float time)
    {
        if(!m_dead)
        {
            StopAllCoroutines();
            StartCoroutine(PlaySmile(time));
        }
    }

    public void Scowl(float time)
    {
        if(!m_dead)
        {
            StopAllCoroutines();
            StartCoroutine(PlayScowl(time));
        }
    }

    /// <summary>
    /// Waits on scaled or real time as configured, then one further frame, so each wait lasts a
    /// frame longer than asked.
    /// </summary>
    IEnumerator DoWaitForSeconds(float time)
    {
        if(m_useRealtimeWaitForSeconds == true)
        {
            yield return new WaitForSecondsRealtime(time);
        }
        else
        {
            yield return new WaitForSeconds(time);
        }
        
        yield return null;
    }

    /// <summary>
    /// Holds the given eye offset for time seconds, then restores the default eyes and restarts the
    /// idle loop.
    /// </summary>
    IEnumerator PlayExpressionEyes(Vector4 index, float time)
    {
        SetEyesTextureOffsetToIndex(index);

        yield return DoWaitForSeconds(time);
        
        SetEyesTextureOffsetToIndex(m_eyesDefaultIndex);
        
        StartCoroutine("PlayBaseBlink");
        
        yield return null;
    }

    /// <summary>
    /// Eyes closed 0.15 s, the look for time seconds, closed 0.1 s, then default. With time 2 the
    /// eyes are off default for about 2.25 s plus one extra frame per wait.
    /// </summary>
    IEnumerator PlayExpressionWithBlinks(Vector4 index, float time)
    {
        SetEyesTextureOffsetToIndex(m_eyesBlinkIndex);

        yield return DoWaitForSeconds(0.15f);

        SetEyesTextureOffsetToIndex(index);

        yield return DoWaitForSeconds(time);

        SetEyesTextureOffsetToIndex(m_eyesBlinkIndex);

        yield return DoWaitForSeconds(0.1f);

        SetEyesTextureOffsetToIndex(m_eyesDefaultIndex);

        StartCoroutine("PlayBaseBlink");
        
        yield return null;
    }

    /// <summary>
    /// Stops everything and leaves the eyes at the blink offset with nothing to reopen them;
    /// expression calls are ignored while the flag holds.
    /// </summary>
    public void SetDead()
    {
        m_dead = true;
        StopAllCoroutines();

        SetEyesTextureOffsetToIndex(m_eyesBlinkIndex);
    }

    /// <summary>
    /// Clenched eyes and teeth for time seconds, then frown eyes for 0.033 s, then both reset.
    /// </summary>
    IEnumerator PlayGrimace(float time)
    {
        SetEyesTextureOffsetToIndex(m_eyesClenchedIndex);
        SetMouthTextureOffsetToIndex(m_mouthClenchTeethIndex);

        yield return DoWaitForSeconds(time);

        SetEyesTextureOffsetToIndex(m_eyesFrownIndex);

        yield return DoWaitForSeconds(0.033f);

        SetEyesTextureOffsetToIndex(m_eyesDefaultIndex);
        SetMouthTextureOffsetToIndex(m_mouthDefaultIndex);

        StartCoroutine("PlayBaseBlink");
        
        yield return null;
    }

    IEnumerator PlayFrown(float time)
    {
        SetEyesTextureOffsetToIndex(m_eyesFrownIndex);
        SetMouthTextureOffsetToIndex(m_mouthFrownIndex);

        yield return DoWaitForSeconds(time);
        
        SetEyesTextureOffsetToIndex(m_eyesDefaultIndex);
        SetMouthTextureOffsetToIndex(m_mouthDefaultIndex);

        StartCoroutine("PlayBaseBlink");
        
        yield return null;
    }

    IEnumerator PlayEyesWide(float time)
    {
        SetEyesTextureOffsetToIndex(m_eyesWideIndex);

        yield return DoWaitForSeconds(time);

        SetEyesTextureOffsetToIndex(m_eyesDefaultIndex);

        StartCoroutine("PlayBaseBlink");
        
        yield return null;
    }

    /// <summary>
    /// Toggles the mouth between talk and default offsets, each held a random 0.05 to 0.2 s, and
    /// subtracts each hold from counter. With time 0.2, a first hold of 0.2 brings counter to
    /// exactly 0, which also ends the loop after one open step. Extra frames from each wait are not
    /// counted, so real time runs longer.
    /// </summary>
    IEnumerator PlayTalk(float time)
    {
        SetEyesTextureOffsetToIndex(m_eyesDefaultIndex);

        float counter = time;
        bool mouthOpen = false;

        float mouthTime = 0.0f;

        // Play until the designated time has passed
        while (counter > 0.0f)
        {
            if (mouthOpen == false)
            {
                SetMouthTextureOffsetToIndex(m_mouthTalkIndex);
                mouthOpen = true;
            }
            else
            {
                SetMouthTextureOffsetToIndex(m_mouthDefaultIndex);
                mouthOpen = false;
            }

            mouthTime = Random.Range(0.05f, 0.2f);

            yield return DoWaitForSeconds(mouthTime);

            counter -= mouthTime;

            yield return null;
        }

        // The last step may have left the mouth open, so it is reset here.
        SetMouthTextureOffsetToIndex(m_mouthDefaultIndex);

        StartCoroutine("PlayBaseBlink");

        yield return null;
    }

    /// <summary>
    /// Wide eyes with the smile mouth for time seconds, then both reset.
    /// </summary>
    IEnumerator PlaySmile(float time)
    {
        SetEyesTextureOffsetToIndex(m_eyesWideIndex);
        SetMouthTextureOffsetToIndex(m_mouthSmileIndex);

        yield return DoWaitForSeconds(time);

        SetMouthTextureOffsetToIndex(m_mouthDefaultIndex);
        SetEyesTextureOffsetToIndex(m_eyesDefaultIndex);

        StartCoroutine("PlayBaseBlink");
        
        yield return null;
    }

    /// <summary>
    /// Same offsets as PlayFrown; only the reset order differs.
    /// </summary>
    IEnumerator PlayScowl(float time)
    {
        SetEyesTextureOffsetToIndex(m_eyesFrownIndex);
        SetMouthTextureOffsetToIndex(m_mouthFrownIndex);

        yield return DoWaitForSeconds(time);

        SetMouthTextureOffsetToIndex(m_mouthDefaultIndex);
        SetEyesTextureOffsetToIndex(m_eyesDefaultIndex);

        StartCoroutine("PlayBaseBlink");
        
        yield return null;
    }

    /// <summary>
    /// m_instancedMaterial is null until Start has made the copy.
    /// </summary>
    private void SetEyesTextureOffsetToIndex(Vector4 index)
    {
        m_instancedMaterial.SetVector(m_eyesTextureOffsetName, index);
    }

    private void SetMouthTextureOffsetToIndex(Vector4 index)
    {
        m_instancedMaterial.SetVector(m_mouthTextureOffsetName, index);
    }

    /// <summary>
    /// Stops the idle blink and any running expression, so the blink loop is not restarted.
    /// </summary>
    public void SetStatue()
    {
        StopAllCoroutines();
        enabled = false;
    }

    /// <summary>
    /// Only sets the flag: it neither stops a running expression nor closes the eyes, and passing
    /// false does not restart the idle loop.
    /// </summary>
    public void SetDead(bool dead)
    {
        m_dead = dead;
    }
}
