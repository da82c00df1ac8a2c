/*
 * Other scripts call in, since UpdateMe does nothing. StartMe must run before ShowItemPickup and
 * ShowConvosation, which read the gameplay and visual managers it fetches. Every pickup Show hides
 * all pickup panels first, so only one is shown at a time. A conversation's data and position stay
 * in fields between ShowConvosation and the input-driven NextConvosationSegment.
 * TransitionCallback and HideControllerUIDelayed are coroutines and do nothing unless started as
 * one.
 */
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Entities.Gameplay;
using DungeonsOfLoot.Managers.General;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace DungeonsOfLoot.Managers.CoreGame
{
    /// <summary>
    /// The dungeon's screen: room name, minimap, control helper, pause menu, fades, item pickups,
    /// conversations and the inventory slots.
    /// </summary>
    public class UIManager : ManagedObjectBehaviour
    {
        [SerializeField] private TextMeshProUGUI _roomName;
        [SerializeField] private RawImage _minimap;
        [SerializeField] private ControlHelperUi _controlHelper;
        [SerializeField] private CanvasGroup _pauseMenu;
        [SerializeField] private CanvasGroup _fade;
        /// <summary>
        /// Length of each half of a room transition, so a full transition lasts twice this.
        /// </summary>
        [SerializeField] private float _fadeTime = 0.5f;
        [SerializeField] private RandomLootItemPickupUi _randomLootPickup;
        [SerializeField] private ItemPickupUi _itemPickup;
        [SerializeField] private DogLootPickupUi _dogLootPickup;
        [SerializeField] private ConvosationDisplay _convosationDisplay;
        /// <summary>
        /// Filled in inventory order. Items past the last slot are not shown.
        /// </summary>
        [SerializeField] private InventorySlot[] _inventorySlots;

        private GameplayManager _gameplayManager;
        private VisualManager _visualManager;

        private ConvosationData _convosation;
        private NPC _npc;
        /// <summary>
        /// Index of the segment now on display.
        /// </summary>
        private int _convosationSegment;

        public override void StartMe(GameObject managers)
        {
            managers.TryGetComponent(out _gameplayManager);
            managers.TryGetComponent(out _visualManager);
        }

        public override void UpdateMe()
        {
        }

        /// <summary>
        /// One pixel per layout cell, coloured by its state; the colours come in MiniMapState's
        /// order.
        /// </summary>
        public void UpdateMinimap(MiniMapState[,] map, Color unexplored, Color explored, Color current, Color end, Color empty, Color hasLoot, Color hasStatueNpc)
        {
            // Indexed by MiniMapState's integer value, so the enum's order must match these
            // parameters. A value outside 0 to 6 is out of range.
            Color[] colours = { unexplored, explored, current, end, empty, hasLoot, hasStatueNpc };
            // A new texture is built on every call.
            var texture = new Texture2D(map.GetLength(0), map.GetLength(1));

            for (int x = 0; x < map.GetLength(0); x++)
                for (int y = 0; y < map.GetLength(1); y++)
                    texture.SetPixel(x, y, colours[(int)map[x, y]]);

            // Apply uploads the set pixels. Until it runs, the texture shows none of them.
            texture.Apply();
            _minimap.texture = texture;
        }

        public void UpdateRoomName(string roomName)
        {
            _roomName.text = roomName;
        }

        public void ShowControllerUI(Vector3 location, VisualManager visuals)
        {
            var controlSet = visuals.GetControlSet(WorldManager.DisplayControllerIcons, WorldManager.CurrentInputType);
            _controlHelper.ActivateControlHelper(location, controlSet, visuals.GetSelectedDungeonTheme().UiBorder);
        }

        public void HideControllerUI()
        {
            _controlHelper.DeactivateControlHelper();
        }

        public IEnumerator HideControllerUIDelayed(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            HideControllerUI();
        }

        public void UpdatePauseMenu(bool isPaused)
        {
            if (isPaused)
                _pauseMenu.Show();
            else
                _pauseMenu.Hide();
        }

        /// <summary>
        /// Fades out, builds the new room, fades back in, then gives the controls back.
        /// </summary>
        public IEnumerator TransitionCallback(Action loadNewRoom, Action enableControls)
        {
            // Raises alpha from 0 toward 1 over _fadeTime: at 0.5 s and 60 frames a second, that
            // is about 30 frames. A _fadeTime of 0 or less skips both loops.
            for (float time = 0; time < _fadeTime; time += Time.deltaTime)
            {
                _fade.alpha = time / _fadeTime;
                yield return null;
            }

            // The loop stops short of 1, so full cover is set here before the room is built under
            // it.
            _fade.alpha = 1;
            loadNewRoom();

            for (float time = 0; time < _fadeTime; time += Time.deltaTime)
            {
                _fade.alpha = 1 - time / _fadeTime;
                yield return null;
            }

            // Likewise set fully clear before the controls come back.
            _fade.alpha = 0;
            enableControls();
        }

        /// <summary>
        /// Random runs show the generated item's panel, story runs the one with its description.
        /// </summary>
        public void ShowItemPickup(Loot loot, Action dropAction, Action takeAction)
        {
            // Hides every panel first, the dog one included.
            HideItemPickup();

            if (_gameplayManager.StoryMode)
            {
                _itemPickup.gameObject.SetActive(true);
                _itemPickup.Setup(loot, dropAction, takeAction);
            }
            else
            {
                _randomLootPickup.gameObject.SetActive(true);
                _randomLootPickup.Setup(loot, dropAction, takeAction);
            }
        }

        public void ShowDogLootPickup(Action petAction, Action doNothingAction)
        {
            HideItemPickup();
            _dogLootPickup.gameObject.SetActive(true);
            _dogLootPickup.Setup(petAction, doNothingAction);
        }

        public void HideItemPickup()
        {
            // The two item panels have HideUI called before they are deactivated. The dog panel is
            // only deactivated.
            _randomLootPickup.HideUI();
            _randomLootPickup.gameObject.SetActive(false);
            _itemPickup.HideUI();
            _itemPickup.gameObject.SetActive(false);
            _dogLootPickup.gameObject.SetActive(false);
        }

        public void ShowConvosation(ConvosationData convosation, NPC npc)
        {
            _convosation = convosation;
            _npc = npc;
            // A new conversation always starts from its first segment, whatever was showing
            // before.
            _convosationSegment = 0;

            var controlSet = _visualManager.GetControlSet(WorldManager.DisplayControllerIcons, WorldManager.CurrentInputType);
            _convosationDisplay.SetBackgrounds(_visualManager.GetSelectedDungeonTheme().UiBorder);
            _convosationDisplay.SetCommand("Next", controlSet.Select);
            // This needs the conversation to have at least one segment.
            _convosationDisplay.SetDetails(convosation.Convosation[0], npc);
            _convosationDisplay.gameObject.SetActive(true);
        }

        /// <summary>
        /// Shows the next segment, and closes the conversation after the last one.
        /// </summary>
        public void NextConvosationSegment(InputAction.CallbackContext context)
        {
            if (!context.performed)
                return;

            // With three segments, segment 0 is already shown. The first press shows 1, the second
            // shows 2, and the third reaches 3 and closes the display.
            _convosationSegment++;

            if (_convosationSegment < _convosation.Length)
                _convosationDisplay.SetDetails(_convosation.Convosation[_convosationSegment], _npc);
            else
                _convosationDisplay.gameObject.SetActive(false);
        }

        public void UpdateInventory(List<Loot> inventory)
        {
            // Slots past the inventory's count get null, which clears them.
            for (int i = 0; i < _inventorySlots.Length; i++)
                _inventorySlots[i].SetInventorySlot(i < inventory.Count ? inventory[i] : null);
        }
    }
}
