/*
 * Starts a stage by id and later finishes it with a QTEResult.
 */
namespace GalsaNia.GameCoreLib.GameComponents
{
    public interface IQTESystem
    {
        void StartStage(string stageId);

        void FinishStage(string stageId, QTEResult result);
    }
}
