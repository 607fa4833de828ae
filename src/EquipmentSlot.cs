/// <summary>
/// The body-armour slot is named Armor in some files and Chest in others; both names are the same
/// slot. Random is only a request to DataTables for any slot.
/// </summary>
public enum EquipmentSlot
{
    Weapon,
    Armor,
    Chest = Armor,
    Accessory,
    Random
}
