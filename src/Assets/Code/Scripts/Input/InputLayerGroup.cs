namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input
{
	// the declaration order is the priority: the layers of the first group get the input first
	public enum InputLayerGroup
	{
		Debug,
		Notification,
		BlockAllExceptNotification,
		MenuToggle,
		UI,
		Ingame
	}
}
