namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input
{
	public enum FooterElementType
	{
		// shown while the layer is not blocked
		Always,
		OnlyTopLayer
	}
}
