/*
 * Shows a plain content string through a single method of the stub view.
 */
namespace GalsaNia.GameCoreLib.Views
{
    public interface IStubView
    {
        void ShowStubText(string content);
    }
}
