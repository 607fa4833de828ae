/*
 * Accepts an inventory item dropped onto this slot. If the slot already holds an item, that item
 * moves to the dragged item's starting parent. The swap is refused when that parent is an
 * equipment slot and the held item is not Equipment for that same slot. The dragged item then
 * takes this slot, and the inventory is refreshed, along with the sell window if it is open.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Slot : MonoBehaviour, IDropHandler {
    public string SlotType;

    public void OnDrop(PointerEventData eventData) {
        if (eventData.pointerDrag.GetComponent<DragHandlerItem>()) {
            if (transform.childCount > 0) {
                // if there is an item in the slot, switch places

                Transform ItemStartParent = eventData.pointerDrag.GetComponent<DragHandlerItem>().startParent;
                // Only the first child is swapped out.
                GameObject ItemSwitchingSlot = transform.GetChild(0).gameObject;

                if (ItemStartParent.GetComponent<NewEquipmentSlot>()) {
                    Item GetContainedItem = ItemSwitchingSlot.GetComponent<ItemDetails>().containeditem;
                    // Returning here ends the drop, so neither item moves.
                    if (!(GetContainedItem is Equipment)) return;

                    Equipment GetContainedEquipment = (Equipment)GetContainedItem;
                    EquipmentSlot AssignedEquipmentSlot = ItemStartParent.GetComponent<NewEquipmentSlot>().equipSlot;
                    if (GetContainedEquipment.equipSlot != AssignedEquipmentSlot) return;
                }
                ItemSwitchingSlot.transform.position = ItemStartParent.position;
                ItemSwitchingSlot.transform.SetParent(ItemStartParent);
           }
            // move the dragged item to the slot that item was dropped onto
            DragHandlerItem.itemBeingDragged.transform.SetParent(transform);
            DragHandlerItem.itemBeingDragged.transform.position = transform.position;

            InventoryManager.instance.RefreshInventory();
            
            if (TownManager.instance.SellWindow.gameObject.activeSelf) {
                SellWindowManager.instance.RefreshSellWindow();
            }
        }
    }
}
