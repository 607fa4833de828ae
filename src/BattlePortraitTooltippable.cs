/*
 * Shows a character tooltip at this object's position while the pointer is over it and hides it on
 * exit. GetDescription returns the character's tooltip text, or an empty string when no character
 * is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BattlePortraitTooltippable : MonoBehaviour, ITooltippable, IPointerEnterHandler, IPointerExitHandler
{
    public CharacterTemplate Character;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(Character != null)
            UIManager.instance.ShowCharacterTooltip(transform.position, Character, false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        UIManager.instance.HideTooltip();
    }

    public string GetDescription()
    {
        if (Character != null)
            return Character.GetTooltip();
        else
            return string.Empty;
    }
}
