/// <summary>
/// Light kinds for fog volumes; None is zero, so it is the default value.
/// </summary>
public enum EFogVolumeLightType
{
  None,
  FogVolumePointLight,
  FogVolumeSpotLight,
  PointLight,
  SpotLight,
}
