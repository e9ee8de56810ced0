// Stand-in for the Unity engine: MaskableGraphic, the base of Image, RawImage and Text.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
