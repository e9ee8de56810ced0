namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input
{
	public enum MappingsGroup
	{
		// mappings not shown in the controls menu
		Unassigned,
		Default = Unassigned,
		NotShown = Unassigned,

		UI,
		Ingame,
		Inventory,
		Debug
	}
}
