/*
 * Builds a list of unlock entries from the UnlockManager. Unlocked items show their own title,
 * description and icon, and the rest share one hidden placeholder. StartMe must find both managers
 * on the managers object before InitialiseScreen runs. InitialiseScreen destroys any views from an
 * earlier call and rebuilds the list from scratch.
 */
using System.Collections.Generic;
using System.Linq;
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.General;
using TMPro;
using UnityEngine;

public class UnlockScreen : ManagedObjectBehaviour
{
    private VisualManager _visualManager;
    private UnlockManager _unlockManager;
    [SerializeField] private string _hiddenTitle;
    [SerializeField] private string _hiddenDescription;
    [SerializeField] private Sprite _hiddenIcon;
    [SerializeField] private Transform _unlockViewParent;
    [SerializeField] private GameObject _unlockItemPrefab;

    /// <summary>
    /// Null until the first InitialiseScreen; after that it holds the views made by the most recent
    /// call.
    /// </summary>
    private List<UnlockItemView> _unlockViews;

    public override void StartMe(GameObject managers)
    {
        managers.TryGetComponent(out _visualManager);
        managers.TryGetComponent(out _unlockManager);
    }

    public override void UpdateMe()
    {
        
    }
    
    public void InitialiseScreen()
    {
        var unlockItems = _unlockManager.GetItems();
        var unlockedIds = _unlockManager.GetUnlockedIds;
        // Old views are destroyed before the rebuild, so repeated calls do not stack duplicate
        // entries.
        if (_unlockViews != null)
        {
            foreach (var unlockView in _unlockViews)
            {
                Destroy(unlockView.gameObject);
            }
        }
        
        _unlockViews = new List<UnlockItemView>();

        foreach (var unlockItem in unlockItems)
        {
            // An item counts as unlocked when its Id is among the unlocked ids. Placeholders pass
            // false as the last argument and real entries pass true, and both use the theme's
            // button sprite.
            if (!unlockedIds.Contains(unlockItem.Id))
            {
                Instantiate(_unlockItemPrefab, _unlockViewParent).TryGetComponent(out UnlockItemView unlockView);
                unlockView.Initialize(_hiddenTitle,_hiddenDescription,_hiddenIcon, _visualManager.GetSelectedDungeonTheme().Button, false);
                _unlockViews.Add(unlockView);
            }
            else
            {
                Instantiate(_unlockItemPrefab, _unlockViewParent).TryGetComponent(out UnlockItemView unlockView);
                unlockView.Initialize(unlockItem.Title,unlockItem.Description,unlockItem.Icon, _visualManager.GetSelectedDungeonTheme().Button, true);
                _unlockViews.Add(unlockView);
            }
        }
        
    }
}
