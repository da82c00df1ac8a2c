/*
 * Shows one loot item's name, description and icon, with a scrollable list of effect slots, and
 * forwards take and drop input to callbacks the caller supplies. StartMe subscribes to the scroll
 * action and OnDestroy unsubscribes; while the action is held, UpdateMe scrolls the content every
 * frame. Setup must come after StartMe because it reads the theme from the VisualManager. Setup
 * arms the take and drop handlers, and HideUI disarms them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.General;

public class ItemPickupUi : ManagedObjectBehaviour
{
    [SerializeField] private TextMeshProUGUI _itemTitle;
    [SerializeField] private TextMeshProUGUI _itemDescription;
    [SerializeField] private Image _itemImage;
    [SerializeField] private Image _panelImage;
    [SerializeField] private GameObject _buffDebuffSlot;
    [SerializeField] private Transform _buffDebuffHolder;
    [SerializeField] private Button _takeItemButton;
    private System.Action _dropAction;
    private System.Action _takeAction;

    private VisualManager _visuals;

    /// <summary>
    /// Gates TakeItem and DropItem: Setup sets it and HideUI clears it, so input after hiding does
    /// nothing.
    /// </summary>
    private bool _isActive;
    // scroll
    [SerializeField] private RectTransform _scrollContent;
    [SerializeField] private InputActionReference _scrollAction;
    /// <summary>
    /// True from the scroll action's started phase until its canceled phase.
    /// </summary>
    private bool _scrolling;

    public override void StartMe(GameObject managers)
    {
        managers.TryGetComponent(out _visuals);
        _scrollAction.action.started += StartScrolling;
        _scrollAction.action.canceled += StopScrolling;
    }

    private void StartScrolling(InputAction.CallbackContext context) => _scrolling = true;
    private void StopScrolling(InputAction.CallbackContext context) => _scrolling = false;

    private void OnDestroy()
    {
        _scrollAction.action.started -= StartScrolling;
        _scrollAction.action.canceled -= StopScrolling;
    }

    public override void UpdateMe()
    {
        if (_scrolling)
        {
            ScrollAction(_scrollAction.action.ReadValue<float>());
        }
    }

    public void Setup(Loot loot, System.Action dropAction, System.Action takeAction)
    {
        _panelImage.sprite = _visuals.GetSelectedDungeonTheme().UiBorder;

        _itemTitle.text = loot.Name;
        _itemDescription.text = loot.Description;
        _itemImage.sprite = loot.Icon;
        // Setting the pivot y to 1 puts the content back at the upper end of the 0 to 1 range that
        // ScrollAction moves within, so each new item starts scrolled to the same place.
        var pivot = _scrollContent.pivot;
        pivot.y = 1f;
        _scrollContent.pivot = pivot;

        // The previous item's effect slots go before this item's are added.
        foreach (Transform oldSlot in _buffDebuffHolder)
            Destroy(oldSlot.gameObject);

        // Unity's Destroy takes effect at the end of the frame, so the loop above is not disturbed
        // by removing children, and the new slots sit beside the old ones until then.
        foreach (var effect in loot.Effects)
        {
            // Each slot is started by hand, with the VisualManager's GameObject as its managers
            // object, before it is given its effect.
            var buffDebuff = Instantiate(_buffDebuffSlot, _buffDebuffHolder).GetComponent<BuffDebuffSlot>();
            buffDebuff.StartMe(_visuals.gameObject);
            buffDebuff.SetupSlot(effect);
        }

        _dropAction = dropAction;
        _takeAction = takeAction;
        _isActive = true;
    }

    public void HideUI()
    {
        _isActive = false;
    }

    public void TakeItem(InputAction.CallbackContext context)
    {
        if (!context.performed)
            return;

        if (_isActive)
            _takeAction();
    }

    public void DropItem(InputAction.CallbackContext context)
    {
        if (!context.performed)
            return;

        if (_isActive)
            _dropAction();
    }

    public void ScrollAction(float scrollVal)
    {
        // The speed is in pivot units per second, clamped to 0 to 1; for example, a value of 0.5
        // at 60 fps moves the pivot about 0.0083 per frame.
        var amount = scrollVal * Time.deltaTime;
        var pivot = _scrollContent.pivot;
        if ((amount + pivot.y) > 1f)
        {
            pivot.y = 1;
        }
        else if ((amount + pivot.y) < 0)
        {
            pivot.y = 0;
        }
        else
        {
            pivot.y += amount;
        }
        _scrollContent.pivot = pivot;
    }
}
