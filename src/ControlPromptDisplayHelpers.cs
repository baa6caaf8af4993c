/// <summary>
/// Remembers which kind of controller was last used, so prompts and images can show that
/// controller's buttons.
/// </summary>
public static class ControlPromptDisplayHelpers
{
    public enum ControllerMapSpriteType
    {
        STEAM,
        PS4,
        XBOX,
        SWITCH
    }

    private static ControllerMapSpriteType s_lastControllerType = ControllerMapSpriteType.STEAM;

    public static void SetLastControllerType(ControllerMapSpriteType type)
    {
        s_lastControllerType = type;
    }

    public static ControllerMapSpriteType GetMapSpriteType()
    {
        return s_lastControllerType;
    }
}
