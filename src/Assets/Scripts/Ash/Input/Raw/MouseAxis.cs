namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    // the value is the number of the Unity input axis "MouseAxisN"
    public enum MouseAxis
    {
        X = 0,
        Y = 1
    }
}
