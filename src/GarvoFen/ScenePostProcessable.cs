/*
 * Abstract MonoBehaviour base whose subclasses implement a scene post-process step.
 */
using UnityEngine;

namespace GarvoFen
{
   public abstract class ScenePostProcessable : MonoBehaviour
   {
      public abstract void DoScenePostProcess();
   }
}
