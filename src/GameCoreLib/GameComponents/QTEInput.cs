/*
 * The four inputs the QTE code tells apart.
 */
namespace GalsaNia.GameCoreLib.GameComponents
{
    public enum QTEInput
    {
        QTEA,
        QTEB,
        QTEX,
        QTEY
    }
}
