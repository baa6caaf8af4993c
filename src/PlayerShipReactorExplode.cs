/*
 * Runs the player ship's reactor-explosion sequence. Explode blocks player input and features,
 * switches to cinematic mode with an exterior camera, and starts the ExplodeShip coroutine, which
 * drives the rest over time. ExplodeShip posts a pre-explode audio event and starts
 * DoSmallExplosions in parallel. It then incapacitates on-board crew and, for m_preExplodeTime,
 * ramps hull and engine flashes while damaging every hull section each frame. After a flash fade
 * and a short wait it spawns a huge pooled explosion, applies sphere damage and rumble, hides the
 * ship systems object and calls onFinish; mission-end detection stays paused from the crew
 * incapacitation until the ship is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;
using JalreFen;
using WingroveAudio;

public class PlayerShipReactorExplode : MonoBehaviour
{
    /// <summary>
    /// Matched by index with the activeFlashes array in ExplodeShip, so each flash manager keeps
    /// its own handle across frames.
    /// </summary>
    [SerializeField] private FlashManager[] m_hullAndEngineFlashes;
    [SerializeField] private DamageableShipHullSection[] m_hullDamageSections;
    /// <summary>
    /// Length of the fade-in damage loop in seconds. It also sets the small-explosion duration,
    /// which is this value minus 0.5 s, so a value of 0.5 or less leaves DoSmallExplosions with
    /// nothing to do after its pre-delay.
    /// </summary>
    [SerializeField] private float m_preExplodeTime = 1.0f;
    [SerializeField] private float m_postFlashTime = 0.25f;
    /// <summary>
    /// Delay before the fade-in starts; small explosions begin at half of it, which is 0.25 s with
    /// the default.
    /// </summary>
    [SerializeField] private float m_preFlashTime = 0.5f;
    [SerializeField] private float m_postExplodeHideTime = 0.2f;
    /// <summary>
    /// Damage per second applied to each hull section during the fade-in, scaled by Time.deltaTime
    /// every frame.
    /// </summary>
    [SerializeField] private float m_damagePerSecond = 4000.0f;
    /// <summary>
    /// Checked only inside the fade-in loop, so a value well above m_preExplodeTime leaves the
    /// camera on Exterior02.
    /// </summary>
    [SerializeField] private float m_moveCameraTime = 2.0f;
    /// <summary>
    /// Half-extents of the local box that small explosions are placed in; each axis is drawn from
    /// -value to +value, so x falls in [-8, 8] with the default.
    /// </summary>
    [SerializeField] private Vector3 m_smallExplosionsWithin = new Vector3(8.0f, 3.0f, 15.0f);
    [SerializeField] private WingroveAudio.WingroveAudioVoice m_voice;

    /// <summary>
    /// Returns at once; the sequence runs in a coroutine on this component, so onFinish is called
    /// some frames later, from ExplodeShip.
    /// </summary>
    public void Explode(Action onFinish)
    {
        // Mask fields not set here keep their default values; the mask is pushed onto the
        // feature-block settings below.
        GameFeatureBlockSettings.GameFeatureBlockSettingsMask gfb = new GameFeatureBlockSettings.GameFeatureBlockSettingsMask();
        gfb.m_blockCCTV = true;
        gfb.m_blockCharacterMove = true;
        gfb.m_blockCharacterSelect = true;
        gfb.m_blockPanelInteractions = true;
        gfb.m_blockTagging = true;

        // Tagging, outlines and crew selection are cleared before the block is pushed and
        // cinematic mode is turned on.
        Singleton<ContextControl>.Instance.SetTaggingMode(false);
        Singleton<ContextControl>.Instance.SetShouldShowOutlines(false);
        Singleton<ContextControl>.Instance.SelectCrewCharacter(null);
        Singleton<GameFeatureBlockSettings>.Instance.PushSettings(gfb);
        Singleton<ContextControl>.Instance.SetCinematicMode(true);
        Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCameraController().SetCameraMode(ShipCameraController.CameraMode.Exterior02);

        StartCoroutine(ExplodeShip(onFinish));
    }

    /// <summary>
    /// Waits preDelay, then for forDuration seconds spawns medium pooled explosions at random
    /// 0.2–0.5 s intervals. Both timers drop by one frame's deltaTime per iteration, so at most one
    /// explosion spawns per frame.
    /// </summary>
    private IEnumerator DoSmallExplosions(float preDelay, float forDuration)
    {
        yield return new WaitForSeconds(preDelay);

        float t = forDuration;
        // The first explosion comes 0.2–0.5 s after the pre-delay, not straight away.
        float untilExplode = UnityEngine.Random.Range(0.2f, 0.5f);
        while (t > 0.0f)
        {
            t -= Time.deltaTime;
            untilExplode -= Time.deltaTime;
            if (untilExplode < 0.0f)
            {
                int poolSize;
                GameObject prefab = Singleton<CommonObjectPoolReferences>.Instance.GetFXExplosion(CommonObjectPoolReferences.ExplosionType.Medium, out poolSize);
                GameObject exp = Singleton<PoolManager>.Instance.GetFromPoolNoReparent(prefab, poolSize);
                // Parented to this transform, so the random local position is relative to the
                // ship.
                exp.transform.parent = transform;
                exp.transform.localPosition = new Vector3(UnityEngine.Random.Range(-m_smallExplosionsWithin.x, m_smallExplosionsWithin.x), UnityEngine.Random.Range(-m_smallExplosionsWithin.y, m_smallExplosionsWithin.y), UnityEngine.Random.Range(-m_smallExplosionsWithin.z, m_smallExplosionsWithin.z));
                exp.transform.rotation = transform.rotation;

                // The interval is redrawn rather than added to, so any overshoot from a long frame
                // is discarded.
                untilExplode = UnityEngine.Random.Range(0.2f, 0.5f);
            }

            yield return null;
        }
    }

    /// <summary>
    /// With the defaults the stages take 0.5 s before the fade-in, 1.0 s of fade-in, 0.25 s after
    /// the flash fade and 0.2 s before hiding, about 1.95 s in all plus frame rounding.
    /// </summary>
    private IEnumerator ExplodeShip(Action onFinish)
    {
        WingroveRoot.Instance.PostEventGO("PLAYERSHIP_PRE_EXPLODE", m_voice.GetAudioVoiceTarget());
        // With the defaults this yields small explosions from 0.25 s to 0.75 s, overlapping the
        // start of the fade-in at 0.5 s.
        StartCoroutine(DoSmallExplosions(m_preFlashTime / 2.0f, m_preExplodeTime - 0.5f));

        yield return new WaitForSeconds(m_preFlashTime);

        Singleton<RumbleMixer>.Instance.RegisterAutoRemove(transform, 100.0f, 3.0f, 3.0f, 1.0f);

        Singleton<MissionEndDetection>.Instance.SetPaused(true);

        // Only crew whose movement controller reports them on board are incapacitated; all others
        // are left alone.
        foreach (CharacterAvatar cd in Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
        {
            if (cd.GetMovementController().IsOnBoardShip())
            {
                cd.GetHealthState().InstantIncapacitate(true);
            }
        }

        float t = 0.0f;
        // Each element begins at its default value, and each frame the handle returned by
        // AddOrUpdateFlash is passed back in for the same manager.
        FlashManager.ActiveFlash[] activeFlashes = new FlashManager.ActiveFlash[m_hullAndEngineFlashes.Length];
        // One hit-info value is shared by every section and frame and passed by ref.
        DamageableCollider.DamageHitInfo dhi = new DamageableCollider.DamageHitInfo();
        dhi.m_hasUVs = false;
        while (t < m_preExplodeTime)
        {
            // Fade in
            t += Time.deltaTime;

            // f runs from 0 to 1; with m_preExplodeTime 1 and t 0.25, the flash colour is grey
            // 0.25 and the argument 1 - f is 0.75.
            float f = Mathf.Clamp01(t / m_preExplodeTime);
            // Rebuilt each frame because the amount depends on deltaTime; 4000 per second at 60
            // fps is about 66.7 per section per frame.
            DamageInformation di = new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipImpact, 20.0f, m_damagePerSecond * Time.deltaTime, m_damagePerSecond * Time.deltaTime, DamageInformation.DamageTeam.All, DamageInformation.EffectHintType.NoEffect, null);

            for (int i = 0; i < m_hullAndEngineFlashes.Length; i++)
            {
                activeFlashes[i] = m_hullAndEngineFlashes[i].AddOrUpdateFlash(0.0f, 6.0f, 0.0f, 255, 1.0f - f, new Color(f, f, f), activeFlashes[i]);
            }

            foreach (DamageableShipHullSection dshs in m_hullDamageSections)
            {
                dshs.DoDirectDamage(ref dhi, di);
            }

            if (t > m_moveCameraTime)
            {
                Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCameraController().SetCameraMode(ShipCameraController.CameraMode.Exterior03);
            }


            yield return null;
        }

        for (int i = 0; i < m_hullAndEngineFlashes.Length; i++)
        {
            // Fades each flash through the last handle stored for it during the fade-in.
            m_hullAndEngineFlashes[i].FadeExistingFlash(activeFlashes[i], 1.0f, 1.0f);
        }

        yield return new WaitForSeconds(m_postFlashTime);

        LayerMask mask = new LayerMask();
        mask.value = 268435455;

        int poolSize;
        GameObject prefab = Singleton<CommonObjectPoolReferences>.Instance.GetFXExplosion(CommonObjectPoolReferences.ExplosionType.Huge, out poolSize);
        GameObject exp = Singleton<PoolManager>.Instance.GetFromPoolNoReparent(prefab, poolSize);
        // Unlike the small explosions, this one is parented to the area's spawning hierarchy, not
        // to the ship, and is placed at the ship's world pose.
        exp.transform.parent = Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(false);
        exp.transform.SetPositionAndRotation(transform.position, transform.rotation);

        Singleton<RumbleMixer>.Instance.RegisterAutoRemove(transform, 100.0f, 6.0f, 5.0f, 2.0f);
        Singleton<ControllerRumble>.Instance.GetRumbleMixerShockLong().Kick();

        // A single sphere hit of 5000 at the ship's position, for all teams, filtered by the layer
        // mask.
        Singleton<DamageUtils>.Instance.DoSphereDamageSecondary(transform.position, new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipWeaponStandard, 50.0f, 5000.0f, 5000.0f, DamageInformation.DamageTeam.All, DamageInformation.EffectHintType.NoEffect, null), 1.0f, (DamageableCollider)null, mask);

        yield return new WaitForSeconds(m_postExplodeHideTime);

        // The ship systems object is hidden before mission-end detection resumes, and onFinish
        // runs last.
        Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().gameObject.SetActive(false);
        Singleton<MissionEndDetection>.Instance.SetPaused(false);

        if (onFinish != null)
        {
            onFinish.Invoke();
        }
    }
}
