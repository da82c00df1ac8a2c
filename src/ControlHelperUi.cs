/*
 * Shows a floating panel of control sprites taken from a ControlSet. ActivateControlHelper fills
 * every image, moves the object to the given world position and turns it on.
 * DeactivateControlHelper only turns it off, so the sprites stay until the next activation.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using DungeonsOfLoot.Core;
using UnityEngine.UI;
using TMPro;

public class ControlHelperUi : ManagedObjectBehaviour
{
    [SerializeField] private Image _pause;
    [SerializeField] private Image _up;
    [SerializeField] private Image _down;
    [SerializeField] private Image _left;
    [SerializeField] private Image _right;
    [SerializeField] private Image _select;
    [SerializeField] private Image _background;

    public override void StartMe(GameObject managers)
    {
        
    }

    public override void UpdateMe()
    {
        
    }

    /// <summary>
    /// Every sprite is assigned before SetActive(true), so a reused panel appears already showing
    /// the new set; the set must not be null, since each field is read from it.
    /// </summary>
    public void ActivateControlHelper(Vector3 location, ControlSet set, Sprite background)
    {
        _pause.sprite = set.Pause;
        _up.sprite = set.Up;
        _down.sprite = set.Down;
        _left.sprite = set.Left;
        _right.sprite = set.Right;
        _select.sprite = set.Select;
        _background.sprite = background;
        transform.position = location;
        gameObject.SetActive(true);
    }

    public void DeactivateControlHelper()
    {
        gameObject.SetActive(false);
    }
}
