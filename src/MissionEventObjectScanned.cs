/*
 * Polls the scannable object each frame and fires its event once, on the first frame it reports
 * being scanned.
 */
using UnityEngine;

public class MissionEventObjectScanned : MissionEvent
{
    [SerializeField]
    private ScannableObject m_scannableObject;

    private bool m_hasFired;

    private void Update()
    {
        if(!m_hasFired){
            if (m_scannableObject.IsScanned()){
                m_hasFired = true;
                TriggerEvent();
            }
        }
    }
}
