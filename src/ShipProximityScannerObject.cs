/*
 * Marks an object that the proximity scanner can show; it registers with the scanner held by the
 * context while enabled. Its position comes from its target identifier if one is assigned,
 * otherwise from its taggable item, and otherwise from its own transform. It counts as hostile
 * when its target is on the enemy team, and the blip sprites it supplies depend on whether tagging
 * is complete.
 */
using UnityEngine;

public class ShipProximityScannerObject : MonoBehaviour
{
	[SerializeField]
	private TargetIdentifier m_targetSelf;

	[SerializeField]
	private string m_taggedAboveSpriteName = "UI_ThreatDisplay_ThreatAboveTagged";

	[SerializeField]
	private string m_taggedBelowSpriteName = "UI_ThreatDisplay_ThreatBelowTagged";

	[SerializeField]
	private string m_untaggedAboveSpriteName = "UI_ThreatDisplay_ThreatAbove";

	[SerializeField]
	private string m_untaggedBelowSpriteName = "UI_ThreatDisplay_ThreatBelow";

	[SerializeField]
	private TaggableItem m_taggable;

	[SerializeField]
	private ReusableGradient m_pulseGradient;

	private bool m_isSetUp;

	private bool m_hasTargetSelf;

	private bool m_hasTaggable;

	/// <summary>
	/// Records whether the optional references are assigned, and is called before each use of them.
	/// </summary>
	private void SetUp()
	{
		if (!m_isSetUp)
		{
			m_hasTargetSelf = m_targetSelf != null;
			m_hasTaggable = m_taggable != null;
		}
	}

	public bool IsHostile()
	{
		SetUp();
		return m_hasTargetSelf && m_targetSelf.GetTargetType() == TargetManager.TargetType.EnemyTeam;
	}

	public bool IsTagged()
	{
		SetUp();
		return m_hasTaggable && m_taggable.IsTagComplete();
	}

	public void DoScannerPulse()
	{
		SetUp();
		if (m_hasTaggable)
		{
			m_taggable.DoScannerPulse();
		}
	}

	public Vector3 GetPosition()
	{
		SetUp();
		if (m_hasTargetSelf)
		{
			return m_targetSelf.GetPosition();
		}
		if (m_hasTaggable)
		{
			return m_taggable.GetTransform().position;
		}
		return base.transform.position;
	}

	public string GetSpriteAbove()
	{
		if (IsTagged())
		{
			return m_taggedAboveSpriteName;
		}
		return m_untaggedAboveSpriteName;
	}

	public string GetSpriteBelow()
	{
		if (IsTagged())
		{
			return m_taggedBelowSpriteName;
		}
		return m_untaggedBelowSpriteName;
	}

	public Gradient GetPulseGradient()
	{
		return m_pulseGradient.GetGradient();
	}

	/// <summary>
	/// Registration follows enable and disable, so a disabled object leaves the scanner list and
	/// loses its blip on the next blip update.
	/// </summary>
	private void OnEnable()
	{
		JalreFen.Singleton<ContextControl>.Instance.GetScanner().RegisterObject(this);
	}

	private void OnDisable()
	{
		JalreFen.Singleton<ContextControl>.Instance.GetScanner().RemoveObject(this);
	}
}
