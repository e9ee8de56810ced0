/*
 * Holds the id of the active camera, both readable and settable.
 */
namespace GalsaNia.GameCoreLib.GameComponents
{
    public interface ICameraManagerCore
    {
        string ActiveCameraId { get; set; }
    }
}
