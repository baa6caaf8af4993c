/*
 * Brings the ship to one of several allowed directions around the navigation object at the maximum
 * orbit distance. It finishes when the ship is within that distance and lines up with one of them.
 * Each Run picks the candidate point nearest the ship and flies toward it, or toward the object,
 * while horizontally outside the orbit. Inside the orbit it orbits with a forced direction toward
 * that point. With no alignments it finishes as soon as the ship is within the maximum distance.
 */
using UnityEngine;
using JalreFen;

public class NavigationInstructionOrbitToAlignment : NavigationInstructionBase
{
    private float m_minOrbit;
    private float m_maxOrbit;
    private Vector3[] m_validAlignments;

    public NavigationInstructionOrbitToAlignment(ShipSystems shipSystems,NavigationObject relatedObject, float minOrbit, float maxOrbit, Vector3[] validAlignments) : base(shipSystems,relatedObject)
    {
        m_minOrbit = minOrbit;
        m_maxOrbit = maxOrbit;
        m_validAlignments = validAlignments;
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoCancel()
    {
        
    }

    public override void DoBegin()
    {
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        Vector3 currentOptimalFly = GetNavigationObject().transform.position;
        Vector3 pointToForce = Vector3.zero;
        // With no alignments this stays at float.MaxValue and currentOptimalFly stays at the
        // object, so the far branch flies to the candidate point, which is then the object itself.
        float shortestLength = float.MaxValue;

        int i = 0;
        if(m_validAlignments != null)
        {
            foreach(Vector3 aligment in m_validAlignments)
            {
                // Each candidate lies at the maximum orbit distance along its normalized
                // direction. For example, alignment (0,0,5) with a maximum of 100 gives a point
                // 100 units along +z from the object.
                Vector3 flyTo = GetNavigationObject().transform.position + aligment.normalized * m_maxOrbit;
                Vector3 difference = flyTo - GetPlayerShip().transform.position;
                if(difference.magnitude < shortestLength)
                {
                    currentOptimalFly = flyTo;
                    shortestLength = difference.magnitude;
                    // Unit vector from the ship to the nearest candidate, used below as the forced
                    // direction for orbiting.
                    pointToForce = difference.normalized;
                }
                i++;
            }
        }

        // xzDrag drops height, so the orbit test uses horizontal distance while the finish test
        // below uses full 3D distance.
        Vector3 dragToAlignment = GetPlayerShip().transform.position - GetNavigationObject().transform.position;
        Vector3 xzDrag = dragToAlignment;
        xzDrag.y = 0.0f;

        if(xzDrag.magnitude > m_maxOrbit)
        {
            // Within 50 units of the nearest candidate but still horizontally outside the orbit,
            // the ship heads for the object itself.
            if(shortestLength > 50.0f)
            {
                GetPlayerShip().GetMotionController().FlyTowards(currentOptimalFly);
            }else
            {
                GetPlayerShip().GetMotionController().FlyTowards(GetNavigationObject().transform.position);
            }
        }else
        {
            GetPlayerShip().GetMotionController().AimTowardsOrbit(GetNavigationObject().transform.position, m_minOrbit, m_maxOrbit, GetNavigationObject(),true,pointToForce,true);
        }

        if(dragToAlignment.magnitude < m_maxOrbit)
        {
            // An empty or missing array finishes here on distance alone, whatever the ship's
            // speed.
            if(m_validAlignments == null || m_validAlignments.Length == 0)
            {
                return InstructionBaseRunResult.IsFinished; //there are no alignment but we are within maximum orbit distance. will returns the same result independant of speed
            }

            foreach(Vector3 aligment in m_validAlignments)
            {
                Vector3 navToPlayer = GetPlayerShip().transform.position - GetNavigationObject().transform.position;
                Vector3 navToPlayerDirection = navToPlayer.normalized;
                // Alignments are not normalized here, so 0.995 works as a cosine, about 5.7
                // degrees, only for unit-length entries. A longer vector passes at a wider angle.
                float dotProduct = Vector3.Dot(navToPlayerDirection, aligment);
                if(dotProduct > 0.995f)
                {
                    return InstructionBaseRunResult.IsFinished;
                }
            }
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
