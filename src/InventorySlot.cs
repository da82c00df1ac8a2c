/*
 * Shows one inventory cell: a theme frame set once by InitialiseInventorySlot, plus a loot icon
 * and rarity background that SetInventorySlot fills or clears.
 */
using UnityEngine;
using DungeonsOfLoot.Core;
using UnityEngine.UI;

public class InventorySlot : ManagedObjectBehaviour
{
    [SerializeField] private Image _inventoryIcon;
    [SerializeField] private Image _lootBackground;
    [SerializeField] private Image _inventoryTheme;
    private Loot _loot;

    public void InitialiseInventorySlot(Sprite themeIcon)
    {
        _inventoryTheme.sprite = themeIcon;
    }
    /// <summary>
    /// A null loot empties the slot: the icon and background sprites become null and the tint goes
    /// back to white, so a cleared slot carries no rarity colour from the previous item.
    /// </summary>
    public void SetInventorySlot(Loot loot)
    {
        if (loot != null)
        {
            _inventoryIcon.sprite = loot.Icon;
            _lootBackground.color = loot.ValueBackgroundColour;
            _lootBackground.sprite = loot.RarityBackground;
            _loot = loot;
        }
        else
        {
            _inventoryIcon.sprite = null;
            _lootBackground.color = Color.white;
            _lootBackground.sprite = null;
            _loot = null;
        }
    }

    public override void StartMe(GameObject managers)
    {
        
    }

    public override void UpdateMe()
    {
        
    }
}
