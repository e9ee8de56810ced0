namespace GalsaNia.GameCoreLib.GameComponents
{
    public interface IQTESystem
    {
        void FinishStage(string stageId, QTEResult result);
    }
}
