/*
 * Three stage difficulties, with larger values for harder levels.
 */
namespace GalsaNia.GameCoreLib.GameComponents
{
    public enum QTEStageDifficulty
    {
        Easy,
        Normal,
        Hard
    }
}
