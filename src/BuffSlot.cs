/*
 * Shows a buff's tooltip while the pointer is over this slot; UIManager gets the slot itself and
 * can read the text through GetDescription.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class BuffSlot : MonoBehaviour, ITooltippable, IPointerEnterHandler, IPointerExitHandler
    {
    public Buff ContainsBuff;
    public string GetDescription()
    {
        return ContainsBuff.GetTooltip();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Empty slots show no tooltip, so GetDescription is not reached without a buff.
        if (ContainsBuff != null)
        {
            UIManager.instance.ShowTooltip(transform.position, this);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        UIManager.instance.HideTooltip();
    }

}
