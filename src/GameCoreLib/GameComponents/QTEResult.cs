/*
 * Outcome passed to IQTESystem.FinishStage: success or failure.
 */
namespace GalsaNia.GameCoreLib.GameComponents
{
    public enum QTEResult
    {
        Success,
        Fail
    }
}
