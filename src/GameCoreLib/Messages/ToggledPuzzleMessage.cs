/*
 * Message telling whether the puzzle is now shown or hidden.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class ToggledPuzzleMessage : MessageBase
    {
        public ToggledPuzzleMessage(object sender, bool shown) : base(sender)
        {
            Shown = shown;
        }

        public bool Shown { get; private set; }
    }
}
