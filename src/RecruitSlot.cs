/*
 * Represents one recruit offer in town: it rolls and shows a character, opens the showcase when
 * chosen, and performs the purchase. InitializeSlot creates the character and registers it in
 * TownManager.RecruitableList. ShowDetails hands the character to RecruitShowcaseWindow, which
 * dims and undims the slot through DimThis and UnDimThis. RecruitCharacter charges gold, places
 * the character, and leaves the slot empty and non-interactive.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RecruitSlot : MonoBehaviour, ITooltippable, IPointerEnterHandler, IPointerExitHandler
{
    public CharacterTemplate Recruitable;
    public TextMeshProUGUI GoldCost;
    public GameObject GoldIcon;
    public Image PortraitPicture;
    public Image PortraitBorders;
    public Image PortraitBackground;

    /// <summary>
    /// These are the colours UnDimThis restores, so they should match the slot's normal look.
    /// </summary>
    public Color32 OriginalPortraitBackgroundColor = new Color32(99,183,89,255);
    public Color32 OriginalPortraitPictureColor = new Color32(255, 255, 255, 255);
    public Color32 OriginalPortraitBordersColor = new Color32(255, 255, 255, 255);

    /// <summary>
    /// Works on an Instantiate copy of a random table character, so Initialize changes the copy.
    /// The copy stays listed in TownManager.RecruitableList until it is recruited.
    /// </summary>
    public void InitializeSlot(int initRarity = 0)
    {
        Recruitable = Instantiate(DataTables.instance.GetRandomCharacter());
        Recruitable.Initialize(initRarity, false, 0, 5);
        TownManager.instance.RecruitableList.Add(Recruitable);
        UpdateVisuals();
    }

    public void UpdateVisuals()
    {
        PortraitPicture.sprite = Recruitable.Portrait;
        GoldCost.SetText(Recruitable.GetShopValue().ToString());
        // Uncommon or any rarity not listed here gets the common border.
        if(Recruitable.characterRarity == Rarity.Legendary)
        {
            PortraitBorders.sprite = UIManager.instance.BorderLegendary;
        }
        else if (Recruitable.characterRarity == Rarity.Epic)
        {
            PortraitBorders.sprite = UIManager.instance.BorderEpic;
        }
        else if (Recruitable.characterRarity == Rarity.Rare)
        {
            PortraitBorders.sprite = UIManager.instance.BorderRare;
        }
        else if (Recruitable.characterRarity == Rarity.Uncommon)
        {
            PortraitBorders.sprite = UIManager.instance.BorderUncommon;
        }
        else
        {
            PortraitBorders.sprite = UIManager.instance.BorderCommon;
        }

    }

    public void ShowDetails()
    {
        RecruitShowcaseWindow.instance.ShowInfo(Recruitable, this);
    }

    public void DimThis()
    {
        // Selected look: a greyed, semi-transparent portrait with an orange border.
        PortraitPicture.color = new Color32(180,180,180,180);
        PortraitBorders.color = new Color32(255, 190, 0, 255);
        PortraitBackground.color = new Color32(130,130, 130, 255);
    }

    public void UnDimThis()
    {
        PortraitPicture.color = OriginalPortraitPictureColor;
        PortraitBorders.color = OriginalPortraitBordersColor;
        PortraitBackground.color = OriginalPortraitBackgroundColor;
    }

    /// <summary>
    /// Returns true only when the character was both placed and paid for. Affordability is checked
    /// first, then the team is tried before the roster. Either failure shows a localized message
    /// and changes nothing.
    /// </summary>
    public bool RecruitCharacter()
    {
        if (!ProgressManager.instance.CanAfford(Recruitable.GetShopValue()))
        {
            UIManager.instance.ShowErrorMessage(I2.Loc.LocalizationManager.GetTranslation("MESSAGE/MESSAGE_nogold"), 1f);
            return false;
        }

        if (ProgressManager.instance.IsThereRoomInTeam())
        {
            ProgressManager.instance.AddToTeam(Recruitable);
        }
        else if (RosterManager.instance.IsThereRoom())
        {
            RosterManager.instance.AddToRoster(Recruitable);
        }
        else
        {
            UIManager.instance.ShowErrorMessage(I2.Loc.LocalizationManager.GetTranslation("MESSAGE/MESSAGE_teamfull"), 1f);
            return false;
        }

        AudioManager.instance.AudioEffect("Recruit");
        // Gold is deducted and the list entry removed only after placement, and both happen before
        // Recruitable is cleared, since both read it.
        ProgressManager.instance.ChangeGold(-Recruitable.GetShopValue());
        TownManager.instance.RecruitableList.Remove(Recruitable);

        transform.GetComponent<Button>().interactable = false;

        // Clearing Recruitable makes hover and GetDescription show nothing for the emptied slot.
        Recruitable = null;
        GoldCost.gameObject.SetActive(false);
        GoldIcon.SetActive(false);
        PortraitPicture.gameObject.SetActive(false);
        PortraitBorders.color = OriginalPortraitBordersColor;
        PortraitBackground.sprite = null;
        PortraitBackground.color = new Color32(150, 120, 80, 180);
        PortraitBorders.sprite = UIManager.instance.BorderCommon;
        return true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Recruitable != null) UIManager.instance.ShowTooltip(transform.position, this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        UIManager.instance.HideTooltip();
    }

    /// <summary>
    /// Returns an empty string for an emptied slot.
    /// </summary>
    public string GetDescription()
    {
        if (Recruitable != null)
        {
           return Recruitable.GetTooltip();
        }
        else
        {
            return string.Empty;
        }
    }
}
