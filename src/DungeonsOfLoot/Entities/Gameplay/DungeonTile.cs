/*
 * A pooled tile is set up for each room by SetupTile, and WipeData clears the room state that
 * SetupTile leaves alone, so a reused tile needs both. StartMe must run first: it looks up the
 * managers that SetupTile and every later call use. OnTileEnter picks one action in a fixed
 * priority: fall into emptiness, conversation, door, end, dog statue, loot, then empty loot box.
 * Drawn loot is kept in _loot, so coming back offers the same item. TryToggleTile and
 * ProgressEmptinessStage change a tile after setup, switching its TileType or its sprite.
 */
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.CoreGame;
using DungeonsOfLoot.Managers.General;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DungeonsOfLoot.Entities.Gameplay
{
    /// <summary>
    /// One pooled tile of the current room: what it shows, and what stepping on it does.
    /// </summary>
    public class DungeonTile : ManagedObjectBehaviour
    {
        [SerializeField] private SpriteRenderer _base;
        /// <summary>
        /// Overlay sprite: loot box, dog statue box or NPC picture.
        /// </summary>
        [SerializeField] private SpriteRenderer _extraInfo;
        [SerializeField] private AudioSource _audioSource;

        /// <summary>
        /// Togglable walls switch this between Wall and Floor.
        /// </summary>
        public TileType TileType { get; private set; }
        public int TileX { get; set; }
        public int TileY { get; set; }
        public int EmptinessStage { get; private set; }
        public int ToggleCount { get; private set; }

        private GameplayManager _gameplayManager;
        private DungeonManager _dungeonManager;
        private UIManager _uiManager;
        private ConvosationManager _convosationManager;
        private VisualManager _visualManager;

        /// <summary>
        /// Kept so a togglable wall that closes again gets back its wall sprite.
        /// </summary>
        private Sprite _baseSprite;
        private bool _hasLoot;
        private bool _hasLootBox;
        private bool _isDoor;
        private bool _isEnd;
        private bool _isOpen;
        /// <summary>
        /// While set, TryToggleTile refuses to toggle.
        /// </summary>
        private bool _playerOnTile;
        private Vector2 _doorSpawn;
        private TransitionDirection _direction;
        private Loot _loot;
        private NPC _npc;
        private ConvosationData _convosation;

        public override void StartMe(GameObject managers)
        {
            managers.TryGetComponent(out _gameplayManager);
            managers.TryGetComponent(out _dungeonManager);
            managers.TryGetComponent(out _uiManager);
            managers.TryGetComponent(out _convosationManager);
            managers.TryGetComponent(out _visualManager);
        }

        public override void UpdateMe()
        {
        }

        public void SetupTile(Sprite baseSprite, TileType tileType, bool isWall, bool hasLoot, bool isEmpty, bool isDoor, bool isEnd, Vector2 doorSpawn, int emptinessStage, bool isTogglable, int toggleCount, TransitionDirection direction, Sprite extraInfo = null)
        {
            // A togglable wall starts closed and blocks like a wall until it opens.
            TileType = isTogglable ? TileType.Wall : tileType;
            _baseSprite = baseSprite;
            _hasLoot = hasLoot;
            _hasLootBox = extraInfo != null;
            _isDoor = isDoor;
            _isEnd = isEnd;
            // Closed, to match the Wall type a togglable tile starts with.
            _isOpen = false;
            _doorSpawn = doorSpawn;
            _direction = direction;
            EmptinessStage = emptinessStage;
            ToggleCount = toggleCount;

            _base.sprite = baseSprite;
            // A dog statue always shows the sprite from GetLootBox(false, true), while _hasLootBox
            // still follows the extraInfo argument.
            _extraInfo.sprite = tileType == TileType.DogStatue ? _gameplayManager.GetLootBox(false, true) : extraInfo;
        }

        /// <summary>
        /// Clears what the room this pooled tile last showed left on it.
        /// </summary>
        public void WipeData()
        {
            _loot = null;
            _npc = null;
            _convosation = null;
            _playerOnTile = false;
            _extraInfo.sprite = null;
        }

        public void OnTileEnter(PlayerObject player)
        {
            _playerOnTile = true;

            // Only the first matching case runs. A conversation wins over a door. An end tile
            // finishes a random run at once, but in story mode it offers its final item instead.
            // Scene 4 is the failed-run finish screen.
            if (TileType == TileType.Empty)
                SceneManager.LoadScene(4);
            else if (_convosation != null)
                _uiManager.ShowConvosation(_convosation, _npc);
            else if (_isDoor)
                EnterDoor(player);
            else if (_isEnd && !_gameplayManager.StoryMode)
                _gameplayManager.FinishedDungeon();
            else if (_isEnd)
                ShowLoot(player, _loot ??= _dungeonManager.GetLoot(true));
            else if (TileType == TileType.DogStatue)
                _uiManager.ShowDogLootPickup(() => ShowLoot(player, _loot ??= _dungeonManager.GetLoot()), _uiManager.HideItemPickup);
            else if (_hasLoot)
                ShowLoot(player, _loot ??= _dungeonManager.GetLoot());
            else if (_hasLootBox)
                _audioSource.PlayOneShot(_gameplayManager.GetEmptyPickupClip());
        }

        public void OnTileExit(PlayerObject player)
        {
            _playerOnTile = false;
            // Leaving closes any open pickup or dog panel.
            _uiManager.HideItemPickup();
        }

        private void EnterDoor(PlayerObject player)
        {
            // A door into the end room works only when allowed. Otherwise the player simply stands
            // on the door.
            if (_gameplayManager.IsNewRoomTheEnd(_direction) && !_gameplayManager.CanWeGetIntoTheEndRoom())
                return;

            // Read now: building the next room sets this pooled tile up again.
            var direction = _direction;
            var doorSpawn = _doorSpawn;

            // Controls stay off through both fades. The second action gives them back once the new
            // room is shown.
            player.SetControlsEnabled(false);
            _gameplayManager.StartRoomTransition(() =>
            {
                _gameplayManager.UpdateDungeonState(direction);
                // Runs once the new room is built, placing the player at the door's spawn point in
                // it.
                player.transform.position = doorSpawn;
            }, () => player.SetControlsEnabled(true));
        }

        private void ShowLoot(PlayerObject player, Loot loot)
        {
            _uiManager.ShowItemPickup(loot, _uiManager.HideItemPickup, () =>
            {
                // A refused collect closes the panel and plays the empty clip, leaving the loot on
                // the tile.
                if (!_gameplayManager.TryCollectLoot(TileX, TileY))
                {
                    _uiManager.HideItemPickup();
                    _audioSource.PlayOneShot(_gameplayManager.GetEmptyPickupClip());
                    return;
                }

                // With _hasLoot false, a later visit to a plain loot tile only plays the empty
                // clip, or does nothing if the tile has no box.
                _hasLoot = false;
                if (_hasLootBox)
                    _extraInfo.sprite = _gameplayManager.GetLootBox(true, false);
                _audioSource.PlayOneShot(_gameplayManager.GetPickupClip());
                player.AddLoot(loot);

                // In story mode the end tile's item finishes the dungeon once FinalItemCollected
                // agrees.
                if (_isEnd && _gameplayManager.FinalItemCollected())
                    _gameplayManager.FinishedDungeon();
            });
        }

        /// <summary>
        /// Opens or closes a togglable wall, unless the player stands on it.
        /// </summary>
        public void TryToggleTile()
        {
            // This keeps a wall from ever closing on the player.
            if (_playerOnTile)
                return;

            _isOpen = !_isOpen;
            TileType = _isOpen ? TileType.Floor : TileType.Wall;
            // An open wall shows the selected theme's first floor sprite.
            _base.sprite = _isOpen ? _visualManager.GetSelectedDungeonTheme().Floor[0] : _baseSprite;
        }

        public void ProgressEmptinessStage()
        {
            // Shows the sprite for the current stage, then advances: stage 0 shows
            // GetEmptinessStage(0) and leaves EmptinessStage at 1.
            _base.sprite = _gameplayManager.GetEmptinessStage(EmptinessStage);
            EmptinessStage++;
        }

        public void SetAsNpc()
        {
            // The NPC and its conversation are drawn separately here, while SetAsStatue takes both
            // from one statue record. Either way, OnTileEnter now shows the conversation before
            // any loot.
            _npc = _convosationManager.GetRandomNpc();
            _convosation = _convosationManager.GetRandomConvosation();
            _extraInfo.sprite = _npc.Image;
        }

        public void SetAsStatue()
        {
            var statue = _convosationManager.GetRandomStatue();
            _npc = statue.Npc;
            _convosation = statue.Convostation;
            _extraInfo.sprite = _npc.Image;
        }
    }
}
