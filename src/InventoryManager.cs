/*
 * Keeps the inventory as a fixed-length list, one entry per slot, where null means an empty slot.
 * The list is mirrored by slot GameObjects under InventoryPanel. Start builds InventoryMaxSize
 * empty slots before any save data loads. RedrawInventory rebuilds the UI from the list, and
 * RefreshInventory copies the UI back into the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using TMPro;

public class InventoryManager : MonoBehaviour
{

	public Transform InventoryPanel;
	public GameObject InventorySlot;
	public GameObject ItemTemplate;
	public TextMeshProUGUI InventoryCount;

	public List<Item> InventoryList = new List<Item>();

	public static InventoryManager instance;

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			instance = this;
		}

		DontDestroyOnLoad(transform.gameObject);
	}

	void Start()
	{
		CreateInventory();

		if (SaveManager.instance.LoadActive)
			SaveManager.instance.LoadComponent("InventoryManager");
	}

	/// <summary>
	/// For example, with a maximum of 20 and 18 items, asking for 2 slots gives 20 &lt;= 20, which
	/// is true.
	/// </summary>
	public bool IsThereRoom(int slots = 1)
	{
		if (GetInventorySize() + slots <= GlobalVariables.instance.InventoryMaxSize)
			return true;
		return false;
	}

	/// <summary>
	/// Puts Item into the first null entry; when none is null, the loop ends without storing it.
	/// </summary>
	public void AddToInventory(Item Item)
	{
		int i = 0;
		foreach (Item slot in InventoryList)
		{
			if (slot == null)
			{
				InventoryList[i] = Item;
				break;
			}
			i++;
		}
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Town")
			RedrawInventory();
	}

	/// <summary>
	/// The Nth child of the panel writes list index N, so the panel may not have more children than
	/// the list has entries.
	/// </summary>
	public void RefreshInventory()
	{
		int i = 0;
		foreach (Transform slot in InventoryPanel)
		{
			if (slot.childCount > 0)
			{
				InventoryList[i] = slot.GetChild(0).GetComponent<ItemDetails>().containeditem;
			}
			else
			{
				InventoryList[i] = null;
			}
			i++;
		}
		InventoryCount.SetText(GetInventorySize() + " / " + GlobalVariables.instance.InventoryMaxSize);
	}

	[Button(Name = "Create Inventory")]
	public void CreateInventory()
	{
		for (int i = 0; i < GlobalVariables.instance.InventoryMaxSize; i++)
		{
			Instantiate(InventorySlot).transform.SetParent(InventoryPanel, false);
			InventoryList.Add(null);
		}
	}

	[Button(Name = "Redraw", ButtonSizes = ButtonSizes.Large), GUIColor(0.5f, 0.1f, 0.4f), TabGroup("Inventory")]
	public void RedrawInventory()
	{
		// Destroy takes effect at the end of the frame, so until then the old slots sit under the
		// panel beside the new ones.
		foreach (Transform childs in InventoryPanel)
			Destroy(childs.gameObject);
		foreach (Item slot in InventoryList)
		{
			GameObject tempslot = Instantiate(InventorySlot);
			tempslot.transform.SetParent(InventoryPanel, false);
			if (slot != null)
			{
				GameObject tempitem = Instantiate(ItemTemplate);
				tempitem.transform.SetParent(tempslot.transform, false);
				tempitem.GetComponent<ItemDetails>().containeditem = slot;
			}
		}
		InventoryCount.SetText(GetInventorySize() + " / " + GlobalVariables.instance.InventoryMaxSize);
	}

	public int GetInventorySize()
	{
		int count = 0;

		foreach (Item slot in InventoryList)
            if (slot != null)
				count++;
		
		return count;
	}

	public bool IsThisInInventory(Item Item)
	{
		foreach (Item slot in InventoryList)
		{
			if (Item == slot)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Clears only the first entry holding Item and leaves the slot UI untouched, updating just the
	/// count label.
	/// </summary>
	public bool RemoveFromInventory(Item Item)
    {
        if (InventoryList.Contains(Item))
        {
			InventoryList[InventoryList.IndexOf(Item)] = null;
			InventoryCount.SetText(GetInventorySize() + " / " + GlobalVariables.instance.InventoryMaxSize);
			return true;
		}
        else
        {
			return false;
		}
	}

}
