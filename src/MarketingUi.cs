/*
 * Keeps a panel's border in line with the selected dungeon theme.
 */
using TMPro;
using UnityEngine;
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.General;
using UnityEngine.UI;

public class MarketingUi : ManagedObjectBehaviour
{
    [SerializeField] private Image _panelImage;

    private VisualManager _manager;

    public override void StartMe(GameObject managers)
    {
        managers.TryGetComponent(out _manager);
    }

    public override void UpdateMe()
    {
        // The theme is read again every frame, so a theme change shows at once; StartMe must have
        // found the VisualManager before the first update.
        _panelImage.sprite = _manager.GetSelectedDungeonTheme().UiBorder;
    }
}
