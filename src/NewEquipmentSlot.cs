using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One equipment slot of a hero's equipment bar. Child 0 is the placeholder icon and child 1 the
/// item worn there (see EquipmentManager.RecheckGear). Only equipment made for this slot can be
/// dropped on it.
/// </summary>
public class NewEquipmentSlot : MonoBehaviour, IDropHandler
{
    public EquipmentSlot equipSlot;

    public void OnDrop(PointerEventData eventData)
    {
        if (eventData.pointerDrag.GetComponent<DragHandlerItem>())
        {
            Item DraggedItem = eventData.pointerDrag.GetComponent<ItemDetails>().containeditem;
            if (!(DraggedItem is Equipment)) return;
            if (((Equipment)DraggedItem).equipSlot != equipSlot) return;

            // A worn item swaps places with the dragged one, as in Slot.OnDrop.
            if (transform.childCount > 1)
            {
                Transform ItemStartParent = eventData.pointerDrag.GetComponent<DragHandlerItem>().startParent;
                GameObject ItemSwitchingSlot = transform.GetChild(1).gameObject;
                ItemSwitchingSlot.transform.position = ItemStartParent.position;
                ItemSwitchingSlot.transform.SetParent(ItemStartParent);
            }
            DragHandlerItem.itemBeingDragged.transform.SetParent(transform);
            DragHandlerItem.itemBeingDragged.transform.position = transform.position;

            InventoryManager.instance.RefreshInventory();

            if (TownManager.instance.SellWindow.gameObject.activeSelf)
            {
                SellWindowManager.instance.RefreshSellWindow();
            }
        }
    }
}
