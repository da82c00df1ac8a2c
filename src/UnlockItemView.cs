/*
 * Displays one unlock entry: Initialize fills in its text and sprites and records whether it is
 * unlocked, and Show and Hide switch its whole GameObject on or off.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnlockItemView : DungeonsOfLoot.Core.ManagedObjectBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _title;
    [SerializeField]
    private TextMeshProUGUI _description;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Image _background;

    /// <summary>
    /// Only Initialize sets this.
    /// </summary>
    public bool Unlocked { get; private set; }

    public override void StartMe(GameObject managers)
    {
    }

    public override void UpdateMe()
    {
        
    }

    public void Initialize(string title, string description, Sprite icon,  Sprite background, bool unlocked)
    {
        _title.text = title;
        _description.text = description;
        _icon.sprite = icon;
        _background.sprite = background;
        Unlocked = unlocked;
        // Locked entries tint the background sprite gray, and unlocked ones draw it untinted with
        // white.
        _background.color = !unlocked ? Color.gray : Color.white;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    
}
