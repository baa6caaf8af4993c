/// <summary>
/// Fog volume shapes; None is declared last, so the default value is Box.
/// </summary>
public enum EFogVolumePrimitiveType
{
  Box,
  Sphere,
  None,
}
