/*
 * Reports from the IsCompanion property whether its asset is a companion.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class CompanionComponent : AssetComponent, ICompanionComponent
    {
        public bool IsCompanion
        {
            get { return GetBool("IsCompanion"); }
        }
    }
}
