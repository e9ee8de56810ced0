/*
 * An interface with no members, declared for an attachment system.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AttachmentSystem
{
    public interface IAttachmentSystem
    {
    }
}
