/// <summary>
/// Ship camera with only the base behaviour.
/// </summary>
public class ShipCameraExteriorLanded : ShipCamera
{
}
