/*
 * Runs a single sell window whose panel slots hold item views, while SellList holds the items
 * counted for sale. Adding or removing an item reprices the list at once. SellItems turns the
 * total into gold and destroys the slot contents. ReturnItems first rebuilds the list from the
 * panel slots through RefreshSellWindow, then moves those items back into the inventory, so the
 * list and the slots match before anything is moved.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class SellWindowManager : MonoBehaviour
{
    public static SellWindowManager instance;
    public List<Item> SellList = new List<Item>();
    public Transform SellWindowPanel;  
    public TextMeshProUGUI SellPriceText;

    private int SellPrice;

  private void Awake()
    {
        // A second copy destroys its whole game object, so only the first instance stays
        // registered.
        if (instance != null)
        {
            Destroy(this.gameObject);
        }
        else
        { 
            instance = this; 
        }
    }

    public void AddToSellList(Item item)
    {
        SellList.Add(item);
        UpdatePrice();
    }

    public void RemoveFromSellList(Item item)
    {
        SellList.Remove(item);
        UpdatePrice();

    }

    public void UpdatePrice()
    {
        SellPriceText.SetText(CountSellPrice() + " G");
    }

    public int CountSellPrice()
    {
        // The total is reset on each call so repeated counts don't pile up. Each item's shop value
        // times the sell factor is rounded on its own, so values 10 and 15 at 0.6 give 6 + 9 = 15.
        SellPrice = 0;
        float sellVariable = ChangingVariables.instance.SellVariable;

        foreach (Item sellitem in SellList)
        {
            SellPrice += Mathf.RoundToInt(sellitem.GetShopValue() * sellVariable);
        }

        return SellPrice;
    }

    public void SellItems()
    {
        // An empty or zero-value list does nothing, so no sound plays and no gold changes.
        if (CountSellPrice() > 0){
        AudioManager.instance.AudioEffect("Coin");
        ProgressManager.instance.ChangeGold(CountSellPrice());

        foreach (Transform itemslot in SellWindowPanel){
            if (itemslot.childCount > 0 ){
            Destroy(itemslot.GetChild(0).gameObject);
            }
        }
        SellList.Clear();
        UpdatePrice();
        }
    }

    public bool ReturnItems()
    {
        RefreshSellWindow();
        if (SellList.Count == 0) return true;
        // Room is checked for the whole list up front, so items are never split between inventory
        // and window. On failure nothing moves and false is returned.
        if (!InventoryManager.instance.IsThereRoom(SellList.Count))
        {
            UIManager.instance.ShowErrorMessage(LocalizationManager.GetTranslation("MESSAGE/MESSAGE_clearsell"), 1f);
            return false;
        }
        foreach (Item item in SellList)
        {
            InventoryManager.instance.AddToInventory(item);
        }

        foreach (Transform itemslot in SellWindowPanel)
        {
            if (itemslot.childCount > 0)
            {
                Destroy(itemslot.GetChild(0).gameObject);
            }
        }
        SellList.Clear();
        UpdatePrice();
        return true;
    }

    public void RefreshSellWindow() 
    {
        int i = 0;
        // Clearing first and re-adding through AddToSellList rebuilds the list from the slots.
        SellList.Clear();
        foreach (Transform itemslot in SellWindowPanel){
            if (itemslot.childCount > 0 ){
            AddToSellList(itemslot.GetChild(0).GetComponent<ItemDetails>().containeditem);
            }
            i++;
        }
        UpdatePrice();
    }
}
