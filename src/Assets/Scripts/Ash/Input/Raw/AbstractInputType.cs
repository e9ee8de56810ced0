namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public enum AbstractInputType
    {
        Unknown,
        Digital,
        DigitalInverting,
        FullAxis,
        FullAxisInverted,
        HalfAxisPositive,
        HalfAxisNegative,
        CombinedInput,

        // a button used as the positive or negative half of an axis
        ButtonPositive = Digital,
        ButtonNegative = DigitalInverting
    }
}
