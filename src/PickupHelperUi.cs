/*
 * Shows a floating hint with one control sprite, a title and a background. ActivateHelper places
 * it at a world position, and DeactivateHelper hides it.
 */
using UnityEngine;
using DungeonsOfLoot.Core;
using TMPro;
using UnityEngine.UI;

public class PickupHelperUi : ManagedObjectBehaviour
{
    [SerializeField] private TMP_Text _title;
    [SerializeField] private Image _button;
    [SerializeField] private Image _background;

    public override void StartMe(GameObject managers)
    {
        
    }

    public override void UpdateMe()
    {
        
    }

    /// <summary>
    /// All content is set before SetActive(true), so reusing the helper fully replaces the previous
    /// prompt.
    /// </summary>
    public void ActivateHelper(Vector3 location, string title, Sprite control, Sprite background)
    {
        _button.sprite = control;
        gameObject.transform.position = location;
        _title.text = title;
        _background.sprite = background;
        gameObject.SetActive(true);
    }

    public void DeactivateHelper()
    {
        gameObject.SetActive(false);
    }
}
