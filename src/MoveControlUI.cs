/*
 * Shows four direction sprites under a title, all set in one call to InitialiseVisuals.
 */
using UnityEngine;
using DungeonsOfLoot.Core;
using TMPro;
using UnityEngine.UI;

public class MoveControlUI : ManagedObjectBehaviour
{
    [SerializeField] private TMP_Text _title;
    [SerializeField] private Image _up;
    [SerializeField] private Image _down;
    [SerializeField] private Image _left;
    [SerializeField] private Image _right;

    public override void StartMe(GameObject managers)
    {
        
    }

    public override void UpdateMe()
    {
        
    }

    /// <summary>
    /// Sprites come in up, down, left, right order and are assigned to the matching images exactly
    /// as given, with no checks.
    /// </summary>
    public void InitialiseVisuals(
        Sprite up, Sprite down,
        Sprite left,
        Sprite right,
        string title)
    {
        _title.text = title;
        _up.sprite = up;
        _down.sprite = down;
        _left.sprite = left;
        _right.sprite = right;
    }
}
