/*
 * Buys the item shown in one shop slot, which needs enough gold and then inventory room, or else a
 * localized error is shown. On success the item goes into the inventory and leaves the town's shop
 * list, its price is deducted, and the slot's item and price display are removed or hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using I2.Loc;

public class ShopSlot : MonoBehaviour
{
  public Button BuyButton;
  public GameObject SaleIcon;
  public GameObject GoldIcon;
  public TextMeshProUGUI GoldCost;
  public Transform ItemSlot;
  public ItemDetails Item;

  public void BuyItem() 
  {
    // Gold is checked before room, so a player short on both sees only the no-gold message.
    if (ProgressManager.instance.CanAfford(GetComponentInChildren<ItemDetails>().containeditem.GetShopValue()))
    {
      if (InventoryManager.instance.IsThereRoom(1))
      {
        AudioManager.instance.AudioEffect("Buy");
        InventoryManager.instance.AddToInventory(GetComponentInChildren<ItemDetails>().containeditem);
        TownManager.instance.ShopList.Remove(GetComponentInChildren<ItemDetails>().containeditem);
        ProgressManager.instance.ChangeGold(-GetComponentInChildren<ItemDetails>().containeditem.GetShopValue());

        Destroy(ItemSlot.gameObject);

        BuyButton.gameObject.SetActive(false);
        SaleIcon.gameObject.SetActive(false);
        GoldIcon.gameObject.SetActive(false);
        GoldCost.gameObject.SetActive(false);
      }
      else
      {
        UIManager.instance.ShowErrorMessage(LocalizationManager.GetTranslation("MESSAGE/MESSAGE_invfull"), 1f);
      }
    }
    else
    {
      UIManager.instance.ShowErrorMessage(LocalizationManager.GetTranslation("MESSAGE/MESSAGE_nogold"), 1f);
    }
  }

}
