/*
 * Animates a character's face by writing Vector4 values into two shader vector properties, one for
 * the eyes and one for the mouth, on either a CharacterGraphics material or the material of a
 * chosen renderer. From Start, an idle loop in PlayBaseBlink blinks at random intervals. Each
 * public expression call does nothing once the dead flag is set. Otherwise it stops every
 * coroutine on this component, idle loop included, and starts one timed coroutine that sets its
 * offsets, waits through DoWaitForSeconds, resets to the defaults and restarts the idle loop. A
 * newer call cuts off an older one, and any feature the newer one does not set keeps the older
 * offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterFacialAnimController : MonoBehaviour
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

    [SerializeField] private CharacterGraphics m_graphics = null;

    [SerializeField] private bool m_useSpecifiedRenderer = false;
    [SerializeField] private Renderer m_specifiedRenderer = null;

    /// <summary>
    /// Cached in Awake from Renderer.material, which gives that renderer its own material instance,
    /// so offsets written here affect only that renderer. It stays null when m_useSpecifiedRenderer
    /// is false, so that flag must be set before Awake and not switched on later.
    /// </summary>
    private Material m_specifiedRendererMaterial;

    /// <summary>
    /// Read by DoWaitForSeconds on every wait; with real time, blinks and expressions keep
    /// advancing while Time.timeScale is zero.
    /// </summary>
    [SerializeField] private bool m_useRealtimeWaitForSeconds = false;

    [SerializeField] private string m_eyesTextureOffsetName = "_UVOffset1";

    /// <summary>
    /// Random range, in seconds, that the eyes stay at the blink offset during an idle blink.
    /// </summary>
    [SerializeField] private Vector2 m_blinkTime = new Vector2(0.15f, 0.5f);
    /// <summary>
    /// Random range, in seconds, between idle blinks; it is not serialized, so the Inspector cannot
    /// change it.
    /// </summary>
    private Vector2 m_blinkIntervalTime = new Vector2(1, 5);

    /// <summary>
    /// Each eye value is passed unchanged to the shader property named by m_eyesTextureOffsetName.
    /// </summary>
    [SerializeField] private Vector4 m_eyesDefaultIndex = new Vector4(0, 0, 0, 0);
    [SerializeField] private Vector4 m_eyesBlinkIndex = new Vector4(0.5f, 0, 0, 0);
    [SerializeField] private Vector4 m_lookLeftIndex = new Vector4(0.5f, -0.25f, 0, 0);
    [SerializeField] private Vector4 m_lookRightIndex = new Vector4(0, -0.25f, 0, 0);
    [SerializeField] private Vector4 m_lookUpIndex = new Vector4(0.5f, -0.5f, 0, 0);
    [SerializeField] private Vector4 m_eyesWideIndex = new Vector4(0, -0.5f, 0, 0);
    [SerializeField] private Vector4 m_eyesClenchedIndex = new Vector4(0.5f, -0.75f, 0, 0);
    [SerializeField] private Vector4 m_eyesFrownIndex = new Vector4(0, -0.75f, 0, 0);

    [SerializeField] private string m_mouthTextureOffsetName = "_UVOffset2";

    /// <summary>
    /// Each mouth value is passed unchanged to the shader property named by
    /// m_mouthTextureOffsetName.
    /// </summary>
    [SerializeField] private Vector4 m_mouthDefaultIndex = new Vector4(0, 0, 0, 0);
    [SerializeField] private Vector4 m_mouthTalkIndex = new Vector4(0.5f, -0.25f, 0, 0);
    [SerializeField] private Vector4 m_mouthSmileIndex = new Vector4(0, -0.25f, 0, 0);
    [SerializeField] private Vector4 m_mouthFrownIndex = new Vector4(0.5f, -0.5f, 0, 0);
    [SerializeField] private Vector4 m_mouthShockIndex = new Vector4(0, -0.5f, 0, 0);
    [SerializeField] private Vector4 m_mouthClenchTeethIndex = new Vector4(0.5f, -0.75f, 0, 0);

    /// <summary>
    /// When set, Start skips the idle blink, but any expression that finishes still restarts it.
    /// </summary>
    [SerializeField] private bool m_isPhotobooth = false;

    private bool m_dead = false;

    private void Awake()
    {
        if(m_useSpecifiedRenderer)
        {
            m_specifiedRendererMaterial = m_specifiedRenderer.material;
        }
    }

    void Start()
    {
        if(!m_isPhotobooth)
        {
            StartCoroutine("PlayBaseBlink");
        }
        // Cleared after the loop starts, so a SetDead call made before Start is undone here.
        m_dead = false;
    }

    public void SetUseRealtimeWaitForSeconds(bool useRealtime)
    {
        m_useRealtimeWaitForSeconds = useRealtime;
    }

    /// <summary>
    /// Runs until stopped: each pass waits a random interval, shows the blink offset for a random
    /// time, then restores the default eyes. It only touches the eye property, so a mouth offset
    /// left by an interrupted expression stays.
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
    /// Waits the given seconds on the chosen clock, then one further frame, so each wait lasts a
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
    /// idle loop; the mouth is left as it was.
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
    /// Frames a look with short blinks: eyes closed 0.15 s, the look for time seconds, closed 0.1
    /// s, then default. With time 1 the eyes are off default for about 1.25 s plus the extra frame
    /// each wait adds.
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
    /// Stops everything and leaves the eyes at the blink offset with no coroutine to reopen them;
    /// expression calls are ignored while the flag holds.
    /// </summary>
    public void SetDead()
    {
        m_dead = true;
        StopAllCoroutines();

        SetEyesTextureOffsetToIndex(m_eyesBlinkIndex);
    }

    /// <summary>
    /// Clenched eyes and teeth for time seconds, then frown eyes for a further 0.033 s before both
    /// features reset.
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
    /// Alternates the mouth between talk and default offsets, each held for a random 0.05 to 0.2 s,
    /// and subtracts each hold from counter. With time 0.3: open 0.12 leaves 0.18, closed 0.1
    /// leaves 0.08, open 0.15 leaves -0.07, so the loop ends. Real time is longer, since each step
    /// also waits frames that counter does not count. With time zero or less, the loop is skipped.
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
    /// Uses the same eye and mouth offsets as PlayFrown; only the reset order differs.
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
    /// Uses the CharacterGraphics material unless a specified renderer is in use, in which case the
    /// material cached in Awake receives the value.
    /// </summary>
    private void SetEyesTextureOffsetToIndex(Vector4 index)
    {
        if(m_useSpecifiedRenderer == false)
        {
            m_graphics.GetMaterial().SetVector(m_eyesTextureOffsetName, index);
        }
        else
        {
            m_specifiedRendererMaterial.SetVector(m_eyesTextureOffsetName, index);
        }
    }

    private void SetMouthTextureOffsetToIndex(Vector4 index)
    {
        if(m_useSpecifiedRenderer == false)
        {
            m_graphics.GetMaterial().SetVector(m_mouthTextureOffsetName, index);
        }
        else
        {
            m_specifiedRendererMaterial.SetVector(m_mouthTextureOffsetName, index);
        }
    }

    /// <summary>
    /// Stops the idle blink and any running expression, so the blink loop is not restarted, and
    /// disables the component.
    /// </summary>
    public void SetStatue()
    {
        StopAllCoroutines();
        enabled = false;
    }

    /// <summary>
    /// Only sets the flag. Unlike SetDead(), it neither stops a running expression nor closes the
    /// eyes. Passing false lets expression calls through again, but the idle loop is not restarted
    /// here.
    /// </summary>
    public void SetDead(bool dead)
    {
        m_dead = dead;
    }
}
