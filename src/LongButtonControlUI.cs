/*
 * Shows a single control sprite with a title; InitialiseVisuals sets both, and the managed
 * lifecycle hooks do nothing.
 */
using UnityEngine;
using DungeonsOfLoot.Core;
using TMPro;
using UnityEngine.UI;

public class LongButtonControlUI : ManagedObjectBehaviour
{
    [SerializeField] private TMP_Text _title;
    [SerializeField] private Image _buttonImage;

    public override void StartMe(GameObject managers)
    {
        
    }

    public override void UpdateMe()
    {
        
    }

    public void InitialiseVisuals(Sprite buttonImage, string title)
    {
        _title.text = title;
        _buttonImage.sprite = buttonImage;
    }
}
