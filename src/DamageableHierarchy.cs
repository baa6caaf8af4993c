/*
 * Swaps between an intact and a destroyed child hierarchy by polling a hull each frame, and keeps
 * the target registry in step with it. Update compares the hull's state with the cached
 * m_isDestroyed and acts only when they differ. On destruction it shows the destroyed hierarchy,
 * unregisters the target, raises OnDestroyed, and can also play an explosion and audio. On
 * recovery it registers the target again and restores the intact hierarchy. OnEnable and OnDisable
 * touch the registry only while the object is not destroyed.
 */
using System;
using UnityEngine;
using WingroveAudio;

public class DamageableHierarchy : MonoBehaviour
{
	[SerializeField] private DamageableFighterShipHull m_damageable;
	[SerializeField] private GameObject m_activeHierarchy;
	[SerializeField] private GameObject m_destroyedHierarchy;
	[SerializeField] private TaggableItem m_taggableItem;
	[SerializeField] private TargetIdentifier m_targetIdentifier;
	[SerializeField] private bool m_doExplosionOnDestroy;
	[SerializeField] private CommonObjectPoolReferences.ExplosionType m_explosionOnDestroy;
	[SerializeField] private WingroveAudioVoice m_audioVoice;
	[SerializeField] [AudioEventName] private string m_destroyAudio;

	public event Action OnDestroyed;

	private bool m_isDestroyed = false;

	public bool IsDestroyed()
	{
		return m_damageable.IsDestroyed ();
	}

	public void ForceDestroyed()
	{
		m_damageable.ForceDestroy ();
	}

	public float GetHealthRemaining()
	{
		return m_damageable.GetHealthNormalised ();
	}

	/// <summary>
	/// Health is reported normalised, so the maximum is fixed at 1.
	/// </summary>
	public float GetMaxHealth()
	{
		return 1f;
	}

	public void ClearTag()
	{
		m_taggableItem.ClearTag ();
	}

	void Awake ()
	{
		m_activeHierarchy.SetActive (true);
		m_destroyedHierarchy.SetActive (false);
	}

	private void OnEnable ()
	{
		// A destroyed target was already removed in Update, so it is not registered again when
		// enabled.
		if (!m_isDestroyed)
		{
			JalreFen.Singleton<TargetManager>.Instance.RegisterTarget (m_targetIdentifier);
		}
	}

	private void OnDisable ()
	{
		if (!m_isDestroyed)
		{
			JalreFen.Singleton<TargetManager>.Instance.RemoveTarget (m_targetIdentifier);
		}
	}

	void Update ()
	{
		bool isDestroyed = IsDestroyed ();

		if (isDestroyed != m_isDestroyed)
		{
			m_isDestroyed = isDestroyed;
			if (m_isDestroyed)
			{
				m_destroyedHierarchy.SetActive (true);
				m_activeHierarchy.SetActive (false);

				JalreFen.Singleton<TargetManager>.Instance.RemoveTarget (m_targetIdentifier);

				if (OnDestroyed != null)
				{
					OnDestroyed ();
				}

				if (m_doExplosionOnDestroy)
				{
					JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxExplosion (m_explosionOnDestroy, transform.position, 1f);
				}

				if (!String.IsNullOrEmpty (m_destroyAudio))
				{
					WingroveRoot.Instance.PostEventGO (m_destroyAudio, m_audioVoice.GetAudioVoiceTarget ());
				}
			}
			else
			{
				JalreFen.Singleton<TargetManager>.Instance.RegisterTarget (m_targetIdentifier);
				m_activeHierarchy.SetActive (true);
				m_destroyedHierarchy.SetActive (false);
			}
		}
	}
}
