using UnityEngine;

/// <summary>
/// done by the cruisers flee from player
/// </summary>
public class NonPlayerShipInstructionFleeAndDisappear : NonPlayerShipInstructionBase
{
    // Fields
    [SerializeField]
    private NonPlayerShip m_ship;

    [SerializeField]
    private FighterWingMember m_fighterWingDetails;

    [SerializeField]
    private FriendlyShipSpeech m_friendlyShipFleeSpeech;

    [SerializeField]
    [NamedText]
    private string[] m_fleeSpeechText;

    //How much we bias the flight direction towards straight up/down. 1.0 == fully up/down, 0.0 == no vertical bias
    [SerializeField]
    private float m_verticalBalance = 0.75f;

    //Methods Public/Private
    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        //Only applicable for these ones but i have a lot of shared instructions
        if(m_fighterWingDetails != null)
        {
            m_fighterWingDetails.RemoveFromWing();
        }

        if(m_friendlyShipFleeSpeech != null)
            m_friendlyShipFleeSpeech.DoSpeech(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_fleeSpeechText[Random.Range(0, m_fleeSpeechText.Length)]).GetProcessed(), 0.0f, 10.0f);
    }

    public override void DoCancel()
    {
        m_ship.GetTargetIdentifier().SetFleeingMidDistance(false);
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        //Nothing needed to be moved in position hold here simple never return finished
        TargetIdentifier playership = JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();
        m_ship.GetMovementBehaviour().DoFlyAway(playership.GetPosition(), 1.25f);

        Vector3 deltaPlayerShip = playership.GetPosition() - base.transform.position;
        // The object is destroyed beyond 1500 units, yet the rest of this call still runs.
        if(deltaPlayerShip.magnitude > 1500.0f)
        {
            Destroy(gameObject);
        }

        // Below 750 units the flag is cleared every frame, so coming back into range restores
        // targeting.
        if(deltaPlayerShip.magnitude > 750.0f)
        {
            //Remove the 'Can't target' msg icon to make it feel more dynamic that they're leaving
            m_ship.GetTargetIdentifier().SetFleeingMidDistance(true);
        }
        else
        {
            //Restore it remove it this is to prevent it barking at you as it winds down to the 'too far' state in case its exactly on a ring
            m_ship.GetTargetIdentifier().SetFleeingMidDistance(false);
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
