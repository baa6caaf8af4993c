/*
 * Rewired controller template contract that adds left pedal, right pedal and slide axes.
 */
namespace Rewired
{
  public interface IFlightPedalsTemplate : IControllerTemplate
  {
    IControllerTemplateAxis leftPedal { get; }

    IControllerTemplateAxis rightPedal { get; }

    IControllerTemplateAxis slide { get; }
  }
}
