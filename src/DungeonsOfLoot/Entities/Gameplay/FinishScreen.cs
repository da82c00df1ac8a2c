/*
 * Drives the end-of-run screen. On start it reads the dungeon number and random-loot flag from
 * PlayerPrefs, sets the theme sprites and a result message, and may adjust gold through
 * WorldManager; gold is saved on every outcome. In random-loot mode a win passes the run's gold to
 * TrySetGold and a loss halves the stash; otherwise only the text differs. Each frame a countdown
 * ticks down, and at zero it loads the configured scene asynchronously. A skip input does the
 * same, and a flag stops the load from starting twice.
 */
using System.Collections;
using System.Collections.Generic;
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.General;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DungeonsOfLoot.Entities.Gameplay
{
    /// <summary>
    /// Determines the display and behaviours of the finish screen
    /// </summary>
    public class FinishScreen : ManagedObjectBehaviour
    {
        #region Serialize Fields

        [SerializeField]
        private TextMeshProUGUI _dungeonCompleteText;
        [SerializeField]
        private TextMeshProUGUI _countdownText;
        [SerializeField]
        private int _sceneNumber;
        [SerializeField]
        private bool _isFailed;
        [SerializeField]
        private Image _chestImage;
        [SerializeField]
        private Image _chestBackground;

        #endregion

        #region Private Fields

        /// <summary>
        /// Set by the first LoadGame call, so later calls from the per-frame countdown or the skip
        /// input exit early.
        /// </summary>
        private bool _sceneLoading;
        private AsyncOperation _scene;
        /// <summary>
        /// Seconds left before leaving, reduced by frame time in Countdown.
        /// </summary>
        [SerializeField]
        private float _count = 10f;

        [SerializeField]
        private VisualManager _visuals;
        #endregion


        public override void StartMe(GameObject managers)
        {
            // get random loot state
            bool random = PlayerPrefs.GetInt("RandomLoot") == 1;
            // random is true only when the RandomLoot pref holds 1; an absent key reads as 0,
            // which means off.
            if (!_isFailed) // succesful run
            {
                // get correct theme visuals
                _visuals.SelectDungeonTheme(PlayerPrefs.GetInt("DungeonNumber"));
                DungeonTheme theme = _visuals.GetSelectedDungeonTheme();
                _chestImage.sprite = theme.LootOpen;
                _chestBackground.sprite = theme.EndFloorIcon;

                // appropriate text
                if (random)
                {
                    int goldMade = PlayerPrefs.GetInt("GoldFromRun");
                    // The GoldFromRun value goes to TrySetGold, then the stash is read back so the
                    // message shows the total after the change.
                    WorldManager.TrySetGold(goldMade);
                    WorldManager.TryGetGold(out int goldStashed);
                    _dungeonCompleteText.text = $"You made {goldMade} gold coins, bringing your stash to {goldStashed}!";
                }
                else
                {
                    _dungeonCompleteText.text = "You've found all the secrets to this dungeon...";
                }
                
            }
            else // fail run
            {
                // get correct theme visuals
                _visuals.SelectDungeonTheme(PlayerPrefs.GetInt("DungeonNumber"));
                DungeonTheme theme = _visuals.GetSelectedDungeonTheme();
                // On failure only the floor icon is set; the chest image keeps whatever sprite it
                // had in the scene.
                _chestBackground.sprite = theme.EndFloorIcon;

                if (random)
                {
                    _dungeonCompleteText.text = $"You've fallen into the unknown, you appear at the entrance to the dungeon.\nYou've lost half of your stashed gold as well...";
                    // The stash is halved only in random-loot mode; the other failure branch
                    // changes the text alone.
                    WorldManager.TryHalveGold();
                }
                else
                {
                    _dungeonCompleteText.text = $"You've fallen into the unknown, you appear at the entrance of the dungeon.\nYou've lost all the loot you've collected...";
                }
            }
            // Runs on both outcomes, after any gold change above.
            WorldManager.SaveGold();

        }

        public override void UpdateMe()
        {
            // count down
            Countdown();
        }

        #region Other Methods

        /// <summary>
        /// Counts down
        /// </summary>
        private void Countdown()
        {
            // Once _count reaches zero this runs every frame, but the _sceneLoading check makes
            // each repeat return at once.
            if (_count <= 0)
            {
                StartCoroutine(LoadGame());
            }
            _count -= Time.deltaTime;
            // The "0" format rounds, so 9.6 seconds left displays as 10.
            _countdownText.text = $"Returning to title in {_count:0}\nPress Space to skip";
        }

        /// <summary>
        /// manual call to move on
        /// </summary>
        public void ToMainMenu(InputAction.CallbackContext context)
        {
            // The context is not inspected, so every invocation starts the load at once, whatever
            // the countdown shows.
            StartCoroutine(LoadGame());
        }

        /// <summary>
        /// called to start after text appears
        /// </summary>
        private IEnumerator LoadGame()
        {
            if (_sceneLoading)
            {
                yield break;
            }
            _sceneLoading = true;
            // Loads by build index _sceneNumber without blocking the frame.
            _scene = SceneManager.LoadSceneAsync(_sceneNumber);
            // DifficultyDivider is set to 5 as the load begins, before the coroutine starts
            // waiting.
            PlayerPrefs.SetFloat("DifficultyDivider", 5);
            // Yields one frame per loop until the scene load finishes.
            while (!_scene.isDone)
            { 
                yield return null;
            }
        }

        #endregion
    }
}
