/*
 * Triggers a music rule while enabled and fades a global audio parameter between 0 and 1. It fades
 * up when every monitored hierarchy is destroyed and down while any survives.
 */
using UnityEngine;
using WingroveAudio;

public class MothershipMusic : MonoBehaviour
{
	[SerializeField] private MusicSelectionRuleTriggerName m_triggerName;
	[SerializeField] private DamageableHierarchy[] m_damageablesToMonitor;
	[SerializeField] [AudioParameterName] private SerialisedParameter m_serialisedParameter;

	private float m_t = 0f;

	private GlobalParameter m_parameter;

	private void OnEnable ()
	{
		// The parameter is looked up on enable, before Update writes to it.
		m_parameter = WingroveRoot.Instance.GetGlobalParameter (m_serialisedParameter.m_parameterLookupName);
		JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger (m_triggerName);
	}

	private void OnDisable ()
	{
		JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger (m_triggerName);
	}

	private void Update ()
	{
		int activeDamageables = 0;

		foreach (DamageableHierarchy damageableHierarchy in m_damageablesToMonitor)
		{
			if (!damageableHierarchy.IsDestroyed ())
			{
				activeDamageables++;
			}
		}

		if (activeDamageables == 0)
		{
			// The rate is one unit per second, so a full fade takes one second.
			m_t += Time.deltaTime;

			if (m_t > 1f)
			{
				m_t = 1f;
			}
		}
		else
		{
			m_t -= Time.deltaTime;

			if (m_t < 0f)
			{
				m_t = 0f;
			}
		}

		WingroveRoot.Instance.SetParameterGlobal (m_parameter, m_t);
	}
}
