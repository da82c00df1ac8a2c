using DungeonsOfLoot.Core;
using UnityEngine;

namespace DungeonsOfLoot.UI.Options
{
    /// <summary>
    /// An options entry whose value is kept in PlayerPrefs under its key. A click changes the value
    /// by the click type and stores it back.
    /// </summary>
    public class OptionsButton : ManagedObjectBehaviour
    {
        [SerializeField] private string _playerPrefsKey;
        [SerializeField] private OnClickType _onClickType;
        [SerializeField] private int _defaultValue;
        [SerializeField] private int _minValue;
        [SerializeField] private int _maxValue = 1;
        [SerializeField] private int _step = 1;

        public int CurrentValue { get; private set; }

        public override void StartMe(GameObject managers)
        {
            CurrentValue = PlayerPrefs.GetInt(_playerPrefsKey, _defaultValue);
        }

        public override void UpdateMe()
        {
        }

        /// <summary>
        /// Toggle flips between 0 and 1; Increment and Double go back to the minimum once past the
        /// maximum; Blank changes nothing.
        /// </summary>
        public void Click()
        {
            switch (_onClickType)
            {
                case OnClickType.Toggle:
                    CurrentValue = CurrentValue == 0 ? 1 : 0;
                    break;
                case OnClickType.Increment:
                    CurrentValue += _step;
                    break;
                case OnClickType.Double:
                    CurrentValue *= 2;
                    break;
                case OnClickType.Blank:
                    return;
            }

            if (CurrentValue > _maxValue)
                CurrentValue = _minValue;

            PlayerPrefs.SetInt(_playerPrefsKey, CurrentValue);
        }
    }
}
