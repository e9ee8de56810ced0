/*
 * Button that plays its configured UI sound through the service-located sound manager whenever it
 * becomes selected.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GalsaNia.GameCoreLib;
using GalsaNia.Audio;

public class UIButton : Button
{
	public UISoundType Sound = UISoundType.Select;

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        ServiceLocator.GetService<ISoundManager>().PlayUISound(Sound);
    }
}
