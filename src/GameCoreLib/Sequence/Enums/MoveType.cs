namespace GalsaNia.GameCoreLib.Sequence.Enums
{
    public enum MoveType
    {
        // no move type given: the character keeps the one it has
        Undefined = 0,
        Walk = 1,
        Run = 2,
        Sneak = 3,
        Crawl = 4,
        None = Undefined,
        Idle = Undefined
    }
}
