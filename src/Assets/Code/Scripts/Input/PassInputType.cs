namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input
{
	public enum PassInputType
	{
		// blocks all lower layers and groups
		KeepAllInput,
		// blocks the lower layers of the same group only
		PassToNextInputGroup,
		PassToNextLayer
	}
}
