// Stand-in for the Rewired input package's controller template interfaces, which the game's own
// IFlightPedalsTemplate extends.
namespace Rewired
{
    public interface IControllerTemplate
    {
        string name { get; }
    }

    public interface IControllerTemplateAxis
    {
        float value { get; }
    }
}
