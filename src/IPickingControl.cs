/*
 * Gives access to the current picking provider and lets callers set or read the picking type.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking
{
    public interface IPickingControl
    {
        AbstractPickingProvider CurrentPickingProvider { get; }

        void SetPickingType(PickingType type);

        PickingType GetPickingType();
    }
}
