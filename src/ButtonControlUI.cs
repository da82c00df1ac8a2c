/*
 * UI element whose only work is InitialiseVisuals, which writes the given title into the TMP text
 * and the given sprite into the button image; StartMe and UpdateMe do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DungeonsOfLoot.Core;
using TMPro;

public class ButtonControlUI : ManagedObjectBehaviour
{
    [SerializeField] TMP_Text _title;
    [SerializeField] Image _buttonImage;
    public override void StartMe(GameObject managers)
    {
        
    }

    public override void UpdateMe()
    {
        
    }

    public void InitialiseVisuals(Sprite buttonImage, string title){
        _title.text = title;
        _buttonImage.sprite = buttonImage;
    }
}
