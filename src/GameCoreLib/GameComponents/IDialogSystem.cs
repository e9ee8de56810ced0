/*
 * Receives the id of a chosen dialog option; DefaultDialogSystem sends it to that option's logic.
 */
namespace GalsaNia.GameCoreLib.GameComponents
{
    public interface IDialogSystem
    {
        void SelectOption(string id);
    }
}
