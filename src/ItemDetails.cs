/*
 * Shows an item's icon on this object's Image and, while the pointer hovers with an item present,
 * asks UIManager for a tooltip chosen by the item's exact type. MouseOverThis records that this
 * slot opened a tooltip, so that leaving or destroying the slot closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ItemDetails : MonoBehaviour, ITooltippable, IPointerEnterHandler, IPointerExitHandler
{
    public Item containeditem;


    /// <summary>
    /// Set only when OnPointerEnter showed a tooltip, and cleared again on exit.
    /// </summary>
    private bool MouseOverThis;

    public string GetDescription()
    {
        return containeditem.GetTooltip();
    }

    void Start()
    {
        UpdateSprite();
    }

    /// <summary>
    /// With no item the current sprite is left as it is rather than cleared.
    /// </summary>
    public void UpdateSprite()
    {
        if (containeditem != null) GetComponent<Image>().sprite = containeditem.icon;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

        if (containeditem != null)
        {
            Equipment tempEquip = null;
            // Exact type comparison: a subclass of Equipment or Spellbook matches none of these
            // checks and gets the plain tooltip with null skill and perk.
            if (containeditem.GetType() == typeof(Equipment))
            {
                tempEquip = (Equipment)containeditem;

            }
            Spellbook tempSpell = null;
            if (containeditem.GetType() == typeof(Spellbook))
            {
                tempSpell = (Spellbook)containeditem;

            }

            // A spellbook held in the inventory gets the dedicated spellbook tooltip; any other
            // spellbook shows its taught skill through the general tooltip.
            if (containeditem.GetType() == typeof(Spellbook) && InventoryManager.instance.IsThisInInventory(containeditem))
            {
                UIManager.instance.ShowSpellbookTooltip(transform.position, this, gameObject, (Spellbook)containeditem);
            }
            else
                if (containeditem.GetType() == typeof(Spellbook))
            {
                UIManager.instance.ShowTooltip(transform.position, this, tempSpell.TeachesSkill, null, true, false);
            }
            else if (containeditem.GetType() == typeof(Equipment))
            {
                UIManager.instance.ShowTooltip(transform.position, this, tempEquip.givesSkill, tempEquip.givesPerk, false, false);
            }
            else
            { UIManager.instance.ShowTooltip(transform.position, this, null, null, false, false); }
            MouseOverThis = true;
        }
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        // Only a slot that opened a tooltip hides it, even if its item has gone since.
        if (MouseOverThis)
        {
            UIManager.instance.HideTooltip();
            MouseOverThis = false;
        }
    }

    private void OnDestroy()
    {
        // Closes the tooltips on destruction so that one opened by this slot does not stay up once
        // the slot is gone.
        if (MouseOverThis)
        {
            UIManager.instance.CloseAllTooltips(3);
        }
    }
}
