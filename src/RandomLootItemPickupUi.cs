/*
 * Shows a compact view of a loot item's name, icon and rarity background, and forwards take and
 * drop input to callbacks given in Setup. Setup reads the dungeon theme from the VisualManager
 * found in StartMe, so StartMe must run first. HideUI turns both inputs off until the next Setup.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.General;

public class RandomLootItemPickupUi : ManagedObjectBehaviour
{
    [SerializeField] private Text _itemTitle;
    [SerializeField] private Image _itemImage;
    [SerializeField] private Image _itemRarityImage;
    [SerializeField] private Image _panelImage;
    [SerializeField] private Button _takeItemButton;
    private System.Action _dropAction;
    private System.Action _takeAction;

    private VisualManager _visuals;
    private bool _isActive;

    public override void StartMe(GameObject managers)
    {
        managers.TryGetComponent(out _visuals);
    }

    public override void UpdateMe()
    {

    }

    public void Setup(Loot loot, System.Action dropAction, System.Action takeAction)
    {
        _panelImage.sprite = _visuals.GetSelectedDungeonTheme().UiBorder;

        _itemTitle.text = loot.Name;
        _itemImage.sprite = loot.Icon;
        // The rarity image gets both the loot's value colour and its rarity sprite, so the colour
        // tints that sprite.
        _itemRarityImage.color = loot.ValueBackgroundColour;
        _itemRarityImage.sprite = loot.RarityBackground;

        _dropAction = dropAction;
        _takeAction = takeAction;
        _isActive = true;
    }

    public void HideUI()
    {
        _isActive = false;
    }

    public void TakeItem(InputAction.CallbackContext context)
    {
        if (!context.performed)
            return;
        // Checks the performed phase first and then _isActive, so a press acts only after Setup
        // and before HideUI.
        if (_isActive)
            _takeAction();
    }

    public void DropItem(InputAction.CallbackContext context)
    {
        if (!context.performed)
            return;

        if (_isActive)
            _dropAction();
    }
}
