using System.Collections.Generic;
using System.Linq;
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.CoreGame;
using UnityEngine;
using UnityEngine.InputSystem;

namespace DungeonsOfLoot.Entities.Gameplay
{
    /// <summary>
    /// The player: steps one tile per move input and holds the inventory.
    /// </summary>
    public class PlayerObject : ManagedObjectBehaviour
    {
        [SerializeField] private AudioSource _audioSource;

        private GameplayManager _gameplayManager;
        private UIManager _uiManager;
        private List<Loot> _inventory = new List<Loot>();
        private bool _controlsEnabled = true;

        public override void StartMe(GameObject managers)
        {
            managers.TryGetComponent(out _gameplayManager);
            managers.TryGetComponent(out _uiManager);
        }

        public override void UpdateMe()
        {
        }

        /// <summary>
        /// Steps one tile in the input's direction, while the run is not paused and no room change
        /// is under way, onto a tile the player can move to.
        /// </summary>
        public void Move(InputAction.CallbackContext context)
        {
            if (!context.performed || _gameplayManager.IsPaused || !_controlsEnabled)
                return;

            Vector2 step = context.ReadValue<Vector2>();
            int x = (int)transform.position.x;
            int y = (int)transform.position.y;
            int newX = x + (int)step.x;
            int newY = y + (int)step.y;

            if (!_gameplayManager.CanMoveToTile(newX, newY))
                return;

            _gameplayManager.OnTileExit(x, y, this);
            transform.position = new Vector3(newX, newY, 0);
            _audioSource.PlayOneShot(_gameplayManager.GetFootStepClip());
            _gameplayManager.OnTileEnter(newX, newY, this);
            _gameplayManager.PlayerMoved();
        }

        public void Pause(InputAction.CallbackContext context)
        {
            if (!context.performed)
                return;

            _gameplayManager.UpdatePauseState();
        }

        public void SetControlsEnabled(bool enabled) => _controlsEnabled = enabled;

        public bool InventoryFull(int amount) => _inventory.Count >= amount;

        /// <summary>
        /// Adds the item, shows it in its slot, and hands the run the inventory's value and the
        /// effects it holds.
        /// </summary>
        public void AddLoot(Loot loot)
        {
            _inventory.Add(loot);
            _uiManager.UpdateInventory(_inventory);
            _gameplayManager.UpdateCurrentInventoryValue(_inventory.Sum(l => l.Value));
            _gameplayManager.WipeEffectBonuses();

            foreach (var effect in _inventory.SelectMany(l => l.Effects))
                _gameplayManager.UpdateEffectModifiers(effect);
        }
    }
}
