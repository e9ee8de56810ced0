/*
 * Message naming the asset id of a solved puzzle.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public class PuzzleSolvedMessage : MessageBase
    {
        public PuzzleSolvedMessage(object sender, string assetId) : base(sender)
        {
            AssetId = assetId;
        }

        public string AssetId { get; private set; }
    }
}
