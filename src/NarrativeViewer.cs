/*
 * Keeps an array of narrative loot from Initialize, plus the VisualManager found in StartMe.
 */
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.General;
using TMPro;
using UnityEngine;

public class NarrativeViewer : ManagedObjectBehaviour
{
    private NarrativeLoot[] _narrativeLoot;
    private int _currentIndex;
    /// <summary>
    /// Holds the array length, which is one past the last valid index; three entries give 3, while
    /// the valid indices are 0 to 2.
    /// </summary>
    private int _maxIndex;

    private VisualManager _visuals;

    [SerializeField] private GameObject _narrativeButtonPrefab;
    [SerializeField] private TextMeshProUGUI _contentView;

    public void Initialize(NarrativeLoot[] narrativeLoot)
    {
        _narrativeLoot = narrativeLoot;
        // A null array throws here, because Length is read.
        _maxIndex = narrativeLoot.Length;
    }
    
    public override void StartMe(GameObject managers)
    {
        managers.TryGetComponent(out _visuals);
    }

    public override void UpdateMe()
    {
        
    }
}
