/*
 * Three causes passed to INotificationManager's AddBlockCause and RemoveBlockCause.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public enum BlockCause
    {
        Initialization,
        ContextChange,
        LoadingScreen
    }
}
