using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A character's portrait in town: a roster bar, a team slot's portrait or the trainer's seat.
/// Shows the character's tooltip on hover and can be dragged onto a team slot, the trainer's seat
/// or the roster. The drop is carried out by ProgressManager, RosterManager and Trainer, whose
/// redraws then rebuild the portraits.
/// </summary>
public class DragHandlerCharacter : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    public CharacterTemplate Character;
    public Image Borders;
    private Vector3 startPosition;

    /// <summary>
    /// Sets the border sprite for the character's rarity.
    /// </summary>
    public void AdjustBorders()
    {
        switch (Character.characterRarity)
        {
            case Rarity.Common:
                Borders.sprite = UIManager.instance.BorderCommon;
                break;
            case Rarity.Uncommon:
                Borders.sprite = UIManager.instance.BorderUncommon;
                break;
            case Rarity.Rare:
                Borders.sprite = UIManager.instance.BorderRare;
                break;
            case Rarity.Epic:
                Borders.sprite = UIManager.instance.BorderEpic;
                break;
            case Rarity.Legendary:
                Borders.sprite = UIManager.instance.BorderLegendary;
                break;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Character != null)
        {
            UIManager.instance.ShowCharacterTooltip(transform.position, Character, false);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        UIManager.instance.HideTooltip();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        startPosition = transform.position;
        // The dragged portrait must not catch the drop itself.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        UIManager.instance.DragActive = true;
        UIManager.instance.DraggedCharacter = Character;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = Input.mousePosition;
    }

    /// <summary>
    /// The portrait goes back to its place, then the drop target is found by walking up from the
    /// object under the pointer: a child of the team panel (a team slot), the trainer's bar or the
    /// roster panel. Anywhere else nothing happens.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        transform.position = startPosition;
        GetComponent<CanvasGroup>().blocksRaycasts = true;
        UIManager.instance.DragActive = false;
        UIManager.instance.DraggedCharacter = null;

        // Kept aside: the redraws below clear this portrait's Character.
        CharacterTemplate Dragged = Character;
        if (Dragged == null || eventData.pointerEnter == null) return;

        Transform target = eventData.pointerEnter.transform;
        while (target != null)
        {
            if (target.parent == TownManager.instance.TeamPanel)
            {
                for (int i = 0; i < TownManager.instance.TeamPanel.childCount; i++)
                {
                    if (TownManager.instance.TeamPanel.GetChild(i) == target)
                    {
                        DropOnTeamSlot(Dragged, i);
                    }
                }
                return;
            }
            if (target == Trainer.instance.TrainBar)
            {
                DropOnTrainerSeat(Dragged);
                return;
            }
            if (target == RosterManager.instance.RosterPanel)
            {
                DropOnRoster(Dragged);
                return;
            }
            target = target.parent;
        }
    }

    /// <summary>
    /// A team member changes slots (a filled slot swaps). Anyone else only takes an empty slot,
    /// since AddToTeam expects the slot checked here.
    /// </summary>
    private void DropOnTeamSlot(CharacterTemplate Dragged, int slot)
    {
        if (ProgressManager.instance.Team.Contains(Dragged))
        {
            ProgressManager.instance.SwitchSlotsWithinTeam(Dragged, slot);
            return;
        }
        if (ProgressManager.instance.Team[slot] != null) return;

        if (Trainer.instance.Character == Dragged)
        {
            Trainer.instance.CharacterRemovedByDragging();
        }
        else if (RosterManager.instance.Roster.Contains(Dragged))
        {
            RosterManager.instance.RemoveFromRoster(Dragged);
        }
        else
        {
            return;
        }
        ProgressManager.instance.AddToTeam(Dragged, slot);
    }

    /// <summary>
    /// The seat holds one character, so it takes one only while empty.
    /// </summary>
    private void DropOnTrainerSeat(CharacterTemplate Dragged)
    {
        if (Trainer.instance.Character != null) return;

        if (ProgressManager.instance.Team.Contains(Dragged))
        {
            ProgressManager.instance.RemoveFromTeam(Dragged);
        }
        else if (RosterManager.instance.Roster.Contains(Dragged))
        {
            RosterManager.instance.RemoveFromRoster(Dragged);
        }
        else
        {
            return;
        }
        Trainer.instance.AddCharacterToSeat(Dragged);
    }

    /// <summary>
    /// A team member or the trainer's character goes to the roster while it has room.
    /// </summary>
    private void DropOnRoster(CharacterTemplate Dragged)
    {
        if (!RosterManager.instance.IsThereRoom()) return;

        if (ProgressManager.instance.Team.Contains(Dragged))
        {
            ProgressManager.instance.RemoveFromTeam(Dragged);
        }
        else if (Trainer.instance.Character == Dragged)
        {
            Trainer.instance.CharacterRemovedByDragging();
        }
        else
        {
            return;
        }
        RosterManager.instance.AddToRoster(Dragged);
    }
}
