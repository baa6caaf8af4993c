/*
 * MonoBehaviour with no members, so adding it to an object adds no behavior.
 */
using UnityEngine;

namespace GarvoFen
{
   public class TwitchSDKImplementation : MonoBehaviour
   {
   }
}
