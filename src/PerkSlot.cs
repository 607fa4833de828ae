using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A perk icon in a character's window. Shows the perk's tooltip while the pointer is over it.
/// </summary>
public class PerkSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Perk ContainsPerk;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (ContainsPerk != null)
        {
            UIManager.instance.ShowPerkTooltip(transform.position, ContainsPerk);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (ContainsPerk != null)
        {
            UIManager.instance.HideTooltip();
        }
    }
}
