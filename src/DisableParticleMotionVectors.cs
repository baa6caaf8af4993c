/*
 * On Start, sets the attached Renderer to ForceNoMotion so that it generates no motion vectors.
 */
using UnityEngine;

public class DisableParticleMotionVectors : MonoBehaviour
{
    private void Start ()
    {
        // GetComponent returns null when there is no Renderer, and the next line then throws.
        Renderer renderer = GetComponent<Renderer>();
        renderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
    }
}
