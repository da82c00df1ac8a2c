/*
 * Fills a UI slot from an Effect with its generated description text and a buff or debuff icon
 * taken from the current dungeon theme.
 */
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.General;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class BuffDebuffSlot : ManagedObjectBehaviour
{
    [SerializeField] Text _description;
    [SerializeField] Image _icon;
    VisualManager _visuals;

    public override void StartMe(GameObject managers)
    {
        // SetupSlot reads the theme through _visuals, so StartMe must run first with a managers
        // object that has a VisualManager.
        managers.TryGetComponent(out _visuals);
    }

    public override void UpdateMe()
    {
    }

    public void SetupSlot(Effect effect)
    {
        _description.text = effect.Description;
        _icon.sprite = effect.Type == BuffOrDebuff.Buff ? _visuals.GetSelectedDungeonTheme().BuffIcon : _visuals.GetSelectedDungeonTheme().DebuffIcon;
    }

}
