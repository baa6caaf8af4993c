/*
 * Abstract MonoBehaviour base that lets callers drive any progress bar through SetValue.
 */
using UnityEngine;

namespace GarvoFen
{
   public abstract class IProgressBar : MonoBehaviour
   {
      public abstract void SetValue(float value);
   }
}
