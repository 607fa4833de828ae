/*
 * Shows a perk tooltip at this object's position while the pointer hovers over it, and hides it on
 * exit; both do nothing when no perk is assigned.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class TooltipPerkLine : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Perk perk;
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (perk != null)
        {
            UIManager.instance.ShowPerkTooltip(transform.position, perk);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (perk != null)
        {
            UIManager.instance.HideTooltip();
        }
    }
}
