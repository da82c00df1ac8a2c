/*
 * Shows a help text over a background that takes the theme's border and a tint.
 */
using UnityEngine;
using DungeonsOfLoot.Core;
using TMPro;
using UnityEngine.UI;
using DungeonsOfLoot.Managers.General;

public class HelpControlUI : ManagedObjectBehaviour
{
    [SerializeField] private TMP_Text _help;
    [SerializeField] private Image _background;
    [SerializeField] private Color _shading;
    private VisualManager _visuals;

    public override void StartMe(GameObject managers)
    {
        managers.TryGetComponent(out _visuals);
        _background.sprite = _visuals.GetSelectedDungeonTheme().UiBorder;
        _background.color = _shading;
    }

    public override void UpdateMe()
    {

    }

    /// <summary>
    /// The border and tint are applied again on each call, so a theme chosen after StartMe shows up
    /// the next time help text is set.
    /// </summary>
    public void SetHelp(string help)
    {
        _background.sprite = _visuals.GetSelectedDungeonTheme().UiBorder;
        _background.color = _shading;
        _help.text = help;
    }
}
