/*
 * Shows a tooltip for the enemy character held in this UI slot. Hovering asks the shared UIManager
 * for a character tooltip at the slot's position, but only when a character is set. Leaving always
 * hides the tooltip, and GetDescription returns the same character's text or an empty string.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;

public class EnemyTeamSlot : MonoBehaviour, ITooltippable, IPointerEnterHandler, IPointerExitHandler
{
    public CharacterTemplate Character;

    #region Tooltip
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Character != null)
            UIManager.instance.ShowCharacterTooltip(transform.position, Character, false);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        UIManager.instance.HideTooltip();
    }

    public string GetDescription()
    {
        if (Character != null)
        {
            return Character.GetTooltip();
        }
        else
        {
            return string.Empty;
        }
    }
    #endregion
}
