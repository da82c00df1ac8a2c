/*
 * Shows a prompt to pet or do nothing, and its input handlers forward to callbacks the caller
 * supplies. StartMe must run before Setup, because Setup reads the dungeon theme from the
 * VisualManager found on the managers object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.General;

public class DogLootPickupUi : ManagedObjectBehaviour
{
    [SerializeField] private Image _panelImage;
    [SerializeField] private Button _doNothingButton;
    private System.Action _petAction;
    private System.Action _doNothingAction;
    private VisualManager _visuals;

    public override void StartMe(GameObject managers)
    {
        managers.TryGetComponent(out _visuals);
    }

    public override void UpdateMe()
    {

    }

    /// <summary>
    /// Each call replaces both callbacks, so Pet and DoNothing always invoke the pair stored last;
    /// Setup must run before either handler fires, since invoking an unset callback throws.
    /// </summary>
    public void Setup(System.Action petAction, System.Action doNothingAction)
    {
        _panelImage.sprite = _visuals.GetSelectedDungeonTheme().UiBorder;

        _petAction = petAction;
        _doNothingAction = doNothingAction;
    }

    public void Pet(InputAction.CallbackContext context)
    {
        // Only the performed phase acts, so the started and canceled callbacks from the same press
        // are ignored.
        if (!context.performed)
            return;

        _petAction();
    }

    public void DoNothing(InputAction.CallbackContext context)
    {
        if (!context.performed)
            return;

        _doNothingAction();
    }
}
