namespace GalsaNia.GameCoreLib.GameComponents
{
    public class ActionSequencePlayer
    {
    }
}
