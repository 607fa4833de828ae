using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Sits on a tooltip window and tells UIManager whether the pointer is over it, so a tooltip
/// stays open while it is being read.
/// </summary>
public class TooltipHelperScript : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public bool MouseOverthis;

    public void OnPointerEnter(PointerEventData eventData)
    {
        MouseOverthis = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        MouseOverthis = false;
    }
}
