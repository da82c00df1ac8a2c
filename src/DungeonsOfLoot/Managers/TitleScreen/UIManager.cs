/*
 * Drives the title screen. StartMe initialises WorldManager from saved gold, applies the saved
 * volumes to the audio mixer, themes the buttons and loads unlocks into the UnlockManager on the
 * managers object. Public methods, wired to UI events, switch between the title, dungeon
 * selection, unlocks and options canvas groups, and store the chosen dungeon, difficulty and loot
 * mode in PlayerPrefs. Starting a game loads the scene in the background and holds its activation
 * until a minimum time has passed and OnStartClicked is received. Device pairing events update
 * WorldManager's input type so the control icons match.
 */
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.General;
using DungeonsOfLoot.UI.Options;
using Extensions;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DungeonsOfLoot.Managers.TitleScreen
{
	public class UIManager : ManagedObjectBehaviour
	{
		[SerializeField]
		private int _startGameScene;
		[SerializeField]
		private CanvasGroup _optionsMenu;
		[SerializeField]
		private UnlockScreen _unlockScreen;
		[SerializeField]
		private Button _startGameButton, _backButton;

		[SerializeField]
		private Button[] _buttons;

		[SerializeField]
		private CanvasGroup _title, _dungeonSelection;

		[SerializeField]
		[Header("Unlock View")]
		private CanvasGroup _unlockView;
		[SerializeField]
		private Button _unlockButton;
		[SerializeField]
		private GameObject _demoText;
		[SerializeField]
		private TextMeshProUGUI _versionText, _stashedGold;

		[SerializeField]
		[Header("Level Selection")]
		private Button _eastDungeonButton;
		[SerializeField]
		private Button _southDungeonButton, _westDungeonButton; [SerializeField]
		private TextMeshProUGUI _levelSelectTitle;
		[SerializeField]
		private TextMeshProUGUI _levelSelectObjective;

		[SerializeField]
		private GameObject _unlockNotification;

		// Options View
		[SerializeField]
		private View _activeView;
		[SerializeField]
		private ViewController _viewController;
		[SerializeField]
		private TabControl _tabController;

		[SerializeField]
		private AudioMixer _mixer;

		private VisualManager _visuals;
		private UnlockManager _unlockManager;

		[SerializeField]
		private CanvasGroup _openingTextCanvas;
		[SerializeField]
		private TextMeshProUGUI _openingTextHeader, _openingTextMain;
		[SerializeField]
		private Image _openingTextSelectImage;
		[SerializeField]
		[Header("Scene Loading")]
		private float _minLoadTime = 1.0f;
		[SerializeField]
		private GameObject _selectHelpObject;
		private bool _loading;
		private bool _waitingForInput;

		public override void StartMe(GameObject managers)
		{
			WorldManager.Initialise(PlayerPrefs.GetInt("PlayerGold"));

			// Remap takes each 0–100 setting into the mixer's -80 to 0 range, the same mapping
			// UpdateMixer applies later.
			_mixer.SetFloat("Sfx Volume", Math.Remap(WorldManager.SoundEffectsVolume, 0, 100, -80, 0));
			_mixer.SetFloat("Music Volume", Math.Remap(WorldManager.BackgroundMusicVolume, 0, 100, -80, 0));

			// Random Mode by default
			PlayerPrefs.SetInt("RandomLoot", 1);

			// StartMe and the show methods use both components, so the managers object must carry
			// them.
			managers.TryGetComponent(out _visuals);
			managers.TryGetComponent(out _unlockManager);

			// Dungeon 1 is used when none has been chosen yet. The selected theme supplies the
			// button sprites below.
			_visuals.SelectDungeonTheme(PlayerPrefs.GetInt("DungeonNumber", 1));
			var visualSet = _visuals.GetSelectedDungeonTheme();

			WorldManager.TryGetGold(out int gold);

			_versionText.text = "Version: " + Application.version;
			_stashedGold.text = $"Stashed Gold: {gold}";

			// Set Button Theme
			foreach(var btn in _buttons)
			{
				// SpriteState is a struct, so the copy is edited and then assigned back for the
				// change to take effect.
				var colourStates = btn.spriteState;
				btn.image.sprite = visualSet.Button;
				colourStates.highlightedSprite = visualSet.ButtonSelected;
				colourStates.selectedSprite = visualSet.ButtonSelected;
				btn.spriteState = colourStates;
			}

			_demoText.SetActive(false);

			// Unlocks must be loaded here before ShowDungeonSelection queries IsUnlocked.
			_unlockManager.Initialise(WorldManager.LoadUnlocks());

			_startGameButton.Select();

			// The event is static, so the matching unsubscribe in OnDestroy stops it from calling
			// into a destroyed screen.
			InputUser.onChange += UpdateCurrentControllerSetup;
			_unlockNotification.SetActive(WorldManager.HasUnreadNotification("Unlocks"));
		}

		private void OnDestroy()
		{
			InputUser.onChange -= UpdateCurrentControllerSetup;
		}

		private void UpdateCurrentControllerSetup(InputUser user, InputUserChange userEvent, InputDevice device)
		{
			// Only pairing changes the input type; other changes keep the last one.
			if (userEvent == InputUserChange.DevicePaired)
			{
				switch (device.name)
				{
					case "Keyboard":
					case "Keyboard&Mouse":
					case "Mouse":
						WorldManager.UpdateInputType(Entities.General.DisplayInputType.Keyboard);
						break;
					// DualShock 3 pads use DualShock 4 icons, and unlisted devices fall back to
					// keyboard icons.
					case "DualShock4GamepadHID":
					case "DualShock3GamepadHID":
						WorldManager.UpdateInputType(Entities.General.DisplayInputType.DualShock4GamepadHID);
						break;
					case "XInputControllerWindows":
					case "XInputControllerWindows1":
					case "XInputControllerWindows2":
					case "XInputControllerWindows3":
					case "XInputControllerWindows4":
						WorldManager.UpdateInputType(Entities.General.DisplayInputType.XInputControllerWindows);
						break;
					default:
						WorldManager.UpdateInputType(Entities.General.DisplayInputType.Keyboard);
						break;
				}

			}
		}


		public override void UpdateMe()
		{
			// Polled every frame, so an unlock flagged by TryUnlock shows the badge right away.
			_unlockNotification.SetActive(WorldManager.HasUnreadNotification("Unlocks"));

			// Update the loading time
			if (_loading)
			{
				// Counts down only after ShowOpeningText sets _loading. OnStartClicked accepts
				// input once this reaches 0.
				_minLoadTime -= Time.deltaTime;
			}
		}

		public void StartGame()
		{
			StartCoroutine(LoadScene());
		}

		public void SetDungeon(int dungeonNumber)
		{
			PlayerPrefs.SetInt("DungeonNumber", dungeonNumber);
		}

		public void SetDifficulty(float difficultyLevel)
		{
			PlayerPrefs.SetFloat("DifficultyDivider", difficultyLevel);
		}

		public void ShowDungeonSelection(bool storyMode)
		{
			// Random mode gates the three dungeon buttons on unlock ids 1–3 and story mode on ids
			// 5–7. RandomLoot is recorded as 1 or 0 to match.
			if (!storyMode)
			{
				// Random mode
				_eastDungeonButton.interactable = _unlockManager.IsUnlocked(1);
				_southDungeonButton.interactable = _unlockManager.IsUnlocked(2);
				_westDungeonButton.interactable = _unlockManager.IsUnlocked(3);

				_levelSelectTitle.text = "Random Mode";
				_levelSelectObjective.text = "Collect the entirely random loot that appears in these dungeons. Get as much as you can then make your exit, just don't fall into the emptiness and have it taken from you.";
				PlayerPrefs.SetInt("RandomLoot", 1);
			}
			else
			{
				// Story mode
				_eastDungeonButton.interactable = _unlockManager.IsUnlocked(5);
				_southDungeonButton.interactable = _unlockManager.IsUnlocked(6);
				_westDungeonButton.interactable = _unlockManager.IsUnlocked(7);

				_levelSelectTitle.text = "Story Mode";
				_levelSelectObjective.text = "Uncover the secrets behind these dungeons and reveal the stories of what they contain. Just be sure to make it out, lest you fall into the emptiness and lose it all.";
				PlayerPrefs.SetInt("RandomLoot", 0);
			}
			_title.Hide();
			_dungeonSelection.Show();
			_backButton.Select();
		}

		public void ShowTitle()
		{
			_title.Show();
			_dungeonSelection.Hide();
			_unlockView.Hide();
			_optionsMenu.Hide();
			_startGameButton.Select();
		}


		public void ShowOpeningText(string description)
		{
			// The select prompt icon follows the current input type, so it matches the device last
			// paired.
			_openingTextSelectImage.sprite = _visuals.GetControlSet(WorldManager.DisplayControllerIcons, WorldManager.CurrentInputType).Select;
			_openingTextHeader.text = GetDungeonName(PlayerPrefs.GetInt("DungeonNumber"));
			_openingTextMain.text = description;

			_dungeonSelection.Hide();
			_openingTextCanvas.Show();
			_loading = true;
		}

		private string GetDungeonName(int dungeonNumber)
		{
			// Dungeon numbers outside 1–4 give an empty header.
			return dungeonNumber switch
			{
				1 => "Tomb of Queen Lilium",
				2 => "Dungeon of the Sealed Prophecy",
				3 => "Tomb of Queen Daphne",
				4 => "Cavern of the Royals",
				_ => string.Empty,
			};
		}

		/// <summary>
		/// Lets event-system callbacks that pass BaseEventData reuse ShowTitle.
		/// </summary>
		public void ShowTitle(BaseEventData d)
		{
			ShowTitle();
		}

		public void ShowUnlocks()
		{
			// Clears and saves the unread flag first, then reloads unlocks from disk so the screen
			// includes any saved since StartMe.
			WorldManager.SetUnreadNotificationState("Unlocks", false, () =>
			{
				_unlockNotification.SetActive(false);
			});
			_unlockManager.Initialise(WorldManager.LoadUnlocks());
			_title.Hide();
			_unlockScreen.InitialiseScreen();
			_unlockButton.Select();
			_unlockView.Show();
		}

		public void ShowOptions()
		{
			// Both controllers are initialised before the view is shown, on every open.
			_viewController.Initialize();
			_tabController.Initialize();
			_title.Hide();
			_optionsMenu.Show();
			_viewController.Show(_activeView);
		}

		public void ShowNarrativeItems()
		{
		}

		public void FocusTitleScreen()
		{
			_startGameButton.Select();
		}

		public void ExitGame()
		{
			Application.Quit();
		}

		public void UpdateMixer(string propertyName, float volume)
		{
			_mixer.SetFloat(propertyName, Math.Remap(volume, 0, 100, -80, 0));
		}

		public void UpdateModifiers()
		{
			WorldManager.UpdateModifiers();
		}

		public void OnStartClicked()
		{
			// Clicks are ignored while minimum time remains. Once it reaches 0, a click ends the
			// wait loop in LoadScene.
			if (_minLoadTime <= 0)
			{
				_waitingForInput = false;
			}
		}

		IEnumerator LoadScene()
		{
			// Loading starts at once, but activation is held so the opening text stays up until
			// the player confirms.
			AsyncOperation scene = SceneManager.LoadSceneAsync(_startGameScene);
			scene.allowSceneActivation = false;
			_waitingForInput = true;
			// Wait for the minimum load time
			yield return new WaitForSecondsRealtime(_minLoadTime);

			_selectHelpObject.SetActive(true);
			// _minLoadTime is zeroed so OnStartClicked accepts input even if the countdown in
			// UpdateMe has not reached 0. The loop then yields one frame at a time.
			while (_waitingForInput)
			{
				_minLoadTime = 0;
				yield return null;
			}
			scene.allowSceneActivation = true;
		}
	}
}
