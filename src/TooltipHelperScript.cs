using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Sits on a tooltip window and tells UIManager whether the pointer is over it, so a tooltip
/// stays open while it is being read. A window opened over the character sheet is the second
/// level; leaving a window goes through HideTooltip, which peels the level off again.
/// </summary>
public class TooltipHelperScript : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public bool MouseOverthis;

    public void OnPointerEnter(PointerEventData eventData)
    {
        MouseOverthis = true;
        UIManager ui = UIManager.instance;
        if (ui.CharTooltip.activeSelf && ui.CharTooltip != gameObject)
        {
            ui.MouseOverSecondTooltip = true;
        }
        else
        {
            ui.MouseOverTooltip = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        MouseOverthis = false;
        UIManager.instance.HideTooltip();
    }
}
