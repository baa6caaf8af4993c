namespace GarvoFen
{
   /// <summary>
   /// Carries no data; it only tags a field for an editor drawer.
   /// </summary>
   public class InputLayerIdentifier : UnityEngine.PropertyAttribute
   {
      //Intentionally left blank, to be used for property drawers
   }
}
