/*
 * Message telling that an achievement unlocked, with the achievement component as Content, fixed
 * at construction.
 */
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.Messages
{
    public class AchievementUnlockedMessage : MessageBase
    {
        public AchievementUnlockedMessage(object sender, IAchievementComponent content) : base(sender)
        {
            Content = content;
        }

        public IAchievementComponent Content { get; private set; }
    }
}
