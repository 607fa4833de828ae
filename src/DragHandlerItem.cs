using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lets an item be dragged between inventory, sell window and equipment slots. The slot it is
/// dropped on (Slot or NewEquipmentSlot) moves it; if nothing took it, it goes back to where it
/// started.
/// </summary>
public class DragHandlerItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static GameObject itemBeingDragged;
    public Transform startParent;
    private Vector3 startPosition;

    public void OnBeginDrag(PointerEventData eventData)
    {
        itemBeingDragged = gameObject;
        startPosition = transform.position;
        startParent = transform.parent;
        // The dragged item must not catch the drop itself.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        UIManager.instance.DragActive = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = Input.mousePosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        itemBeingDragged = null;
        GetComponent<CanvasGroup>().blocksRaycasts = true;
        UIManager.instance.DragActive = false;

        if (transform.parent == startParent)
        {
            transform.position = startPosition;
        }
        else if (startParent.GetComponent<NewEquipmentSlot>() || transform.parent.GetComponent<NewEquipmentSlot>())
        {
            // Gear was put on or taken off: the heroes' gear lists are read again from the bars.
            EquipmentManager.instance.RecheckGear();
        }
    }
}
