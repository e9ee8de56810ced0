using GalsaNia.GameCoreLib.Assets;

namespace GalsaNia.GameCoreLib.GameComponents
{
    // Hands the chosen dialog option to the logic of its asset as the event "selected".
    public class DefaultDialogSystem : IDialogSystem
    {
        private readonly AssetPool _pool;

        public DefaultDialogSystem(AssetPool pool)
        {
            _pool = pool;
        }

        public void SelectOption(string id)
        {
            var option = _pool.GetAssetById(id);
            if (option == null || option.Logic.Component == null)
            {
                Logger.Log("Dialog option '" + id + "' has no logic");
                return;
            }
            option.Logic.Component.SendEvent("selected", id);
        }
    }
}
