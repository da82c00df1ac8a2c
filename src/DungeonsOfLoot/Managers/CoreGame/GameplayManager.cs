/*
 * Runs one dungeon run from setup to exit. StartMe reads the saved dungeon number, loot mode and
 * difficulty from PlayerPrefs, picks a theme, a layout and an emptiness strategy, and fills a pool
 * of inactive tile objects. It then builds the first room through UpdateDungeonState. After that,
 * UpdateMe advances the room-reshuffle timer each unpaused frame, and player callbacks
 * (PlayerMoved, OnTileExit, TryCollectLoot) advance emptiness, toggle walls and claim loot.
 * UpdateRoom rebuilds the visible room from the pool whenever the player changes rooms, and
 * FinishedDungeon or ExitRun end the run by loading another scene.
 */
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Entities.Gameplay;
using DungeonsOfLoot.Enums;
using DungeonsOfLoot.Extensions;
using DungeonsOfLoot.Managers.General;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace DungeonsOfLoot.Managers.CoreGame
{
    /// <summary>
    /// StartMe must run before any other member, because it fills the manager references, the tile
    /// pool, the spawner config and the dungeon state that every other method reads.
    /// </summary>
    public class GameplayManager : ManagedObjectBehaviour
    {
        /// <summary>
        /// Number of tile objects created once in StartMe. UpdateRoom takes one pooled object per
        /// cell, so a room's XSize times YSize must not exceed this value.
        /// </summary>
        [SerializeField] private int _tilePoolMax = 1024;
        /// <summary>
        /// Base seconds between emptiness-spread ticks, before effects and before division by the
        /// difficulty divider.
        /// </summary>
        [SerializeField] private float _timePerSpaceSpawnBase = 10f;
        /// <summary>
        /// Base seconds between room reshuffles. UpdateDungeonShiftTimer adds the effect offset and
        /// divides by the difficulty divider.
        /// </summary>
        [SerializeField] private float _timePerDungeonShiftBase = 10f;
        /// <summary>
        /// Emptiness stage at which SpawnEmptiness turns a pending tile into empty space.
        /// </summary>
        [SerializeField] private int _emptinessMaxProgression = 3;
        /// <summary>
        /// Minimum counts handed to DungeonState.InitialiseState when the rooms are first set up.
        /// </summary>
        [SerializeField, Range(10, 20)] private int _minLoot = 10;
        [SerializeField, Range(10, 20)] private int _minNpcStatues = 10;
        private MoodType[] _moods = new[] { MoodType.Sad, MoodType.Depressed };

        [SerializeField] private int _tilesRemoved;

        private DungeonManager _dungeonManager;
        private VisualManager _visualManager;
        private GameManager _gameManager;
        private UIManager _uiManager;
        private UnlockManager _unlockManager;

        private DungeonTheme _currentTheme;
        [SerializeField] private DungeonState _dungeonState;

        /// <summary>
        /// Tile components of the current room indexed [x, y], rebuilt by every UpdateRoom call.
        /// </summary>
        private DungeonTile[,] _dungeonTiles;
        /// <summary>
        /// Emptiness spawner tiles of the current room, handed to the emptiness strategy as
        /// sources.
        /// </summary>
        private List<DungeonTile> _emptinessSpawners;
        /// <summary>
        /// Per-room flags taken from the current RoomLocation in UpdateRoom. They are pushed back
        /// to DungeonState after every change, so a revisited room keeps its emptiness and opened
        /// chests.
        /// </summary>
        private bool[,] _isEmpty;
        private bool[,] _lootCollected;

        /// <summary>
        /// Value reported by the player's inventory plus the bonus from LootSpawns effects. Both
        /// are summed into GoldFromRun when the dungeon is finished.
        /// </summary>
        private int _inventoryValue;
        private int _inventoryBonus;

        /// <summary>
        /// Gold already stashed in WorldManager. Together with the inventory value it drives auto
        /// difficulty.
        /// </summary>
        private int _stashedGold;

        [SerializeField] private Transform _player;

        [SerializeField] private AudioClip _pickupSound;
        [SerializeField] private AudioClip _pickupEmpty;
        [SerializeField] private AudioClip _footStepSound;

        /// <summary>
        /// Offsets added to the two base timer lengths by effects. WipeEffectBonuses resets them to
        /// zero.
        /// </summary>
        private float _timePerSpaceSpawnEffect;
        private float _timePerDungeonShiftEffect;

        /// <summary>
        /// Divides both timer lengths, so a larger value makes spreading and shifting faster.
        /// </summary>
        private float _difficultyDivider;

        /// <summary>
        /// Set once in StartMe when the saved divider lies outside 1 to 4. The divider is then
        /// recomputed from gold every frame.
        /// </summary>
        private bool _autoDifficulty;

        private float _currentTime;
        private float _currentDungeonShiftTime;

        private int _dungeonNumber;

        private float _currentTimeInDungeon;
        private const float _timeToShift = 60f;
        private const int _maxStepsToSpawn = 50;
        /// <summary>
        /// Grows by one at each 60-second mark in IncreaseTimeInDungeon until it reaches
        /// _maxStepsToSpawn. From then on _amountToSpawn grows instead.
        /// </summary>
        private int _amountToTake;
        private int _currentStepsLeft;
        private int _amountToSpawn;
        private bool _updatedState;

        [SerializeField] private SpawnerConfig _spawnConfigBase;
        private SpawnerConfig _spawnerConfig;

        /// <summary>
        /// Candidate emptiness strategies. Those flagged IsUnlock take part only when UnlockManager
        /// reports them unlocked.
        /// </summary>
        [SerializeField] private List<EmptinessSpawningBase> _baseEmptinessSpawningLogic;
        [SerializeField] private EmptinessSpawningBase _emptinessSpawn;
        private List<GameObject> _tilePool;
        /// <summary>
        /// Tiles chosen for emptiness that have not yet become empty. The list is carried across
        /// SpawnEmptiness calls and dropped when a new room is built.
        /// </summary>
        [SerializeField] private List<DungeonTile> _tilesAboutToSpawnEmptiness;

        private List<DungeonTile> _togglableTiles;

        [SerializeField] private DungeonLayoutData _currentDungeonLayout;
        public bool IsPaused { get; private set; }
        public bool StoryMode { get; private set; }
        /// <summary>
        /// Only set on room transitions, so it stays false for the starting room.
        /// </summary>
        public bool InEndRoom { get; private set; }

        [SerializeField] private PlayerObject _playerObject;

        /// <summary>
        /// Advanced on every tile exit and reset only after it reaches _maxToggleNumber, so it
        /// cycles through 0 to 10 (eleven values).
        /// </summary>
        private int _currentToggleNumber;
        private int _maxToggleNumber = 10;

        /// <summary>
        /// Minimap grid in room coordinates, first taken from the layout and then marked with loot,
        /// current, end and explored rooms.
        /// </summary>
        private MiniMapState[,] _minimap;

        public override void StartMe(GameObject managers)
        {
            // Modifiers are refreshed first because later steps read WorldManager settings such as
            // EmptinessSpawns and the NPC and statue flags.
            WorldManager.UpdateModifiers();

            // Every manager is looked up on the same GameObject passed in. A missing one leaves
            // its field null and fails on first use below.
            managers.TryGetComponent(out _dungeonManager);
            managers.TryGetComponent(out _visualManager);
            managers.TryGetComponent(out _gameManager);
            managers.TryGetComponent(out _uiManager);
            managers.TryGetComponent(out _unlockManager);

            int dungeonToLoad = PlayerPrefs.GetInt("DungeonNumber");

            // PlayerPrefs.GetInt returns 0 for an unset key, so story mode is the default unless
            // RandomLoot was saved as 1.
            StoryMode = PlayerPrefs.GetInt("RandomLoot") != 1;


            _visualManager.SelectDungeonTheme(dungeonToLoad);

            _currentTheme = _visualManager.GetSelectedDungeonTheme();
            _dungeonNumber = dungeonToLoad;

            // The dungeon manager must be set up for this number before layouts, rooms or the end
            // room are read from it.
            _dungeonManager.SetupDungeon(_dungeonNumber, StoryMode);

            // Story mode uses the layout fixed for the dungeon. Random mode picks any layout,
            // since the int Random.Range excludes its upper bound.
            if (StoryMode)
                _currentDungeonLayout = _dungeonManager.GetCurrentStoryLayout();
            else
                _currentDungeonLayout = _dungeonManager.GetDungeonLayouts()[Random.Range(0, _dungeonManager.GetDungeonLayouts().Count)];

            _minimap = _currentDungeonLayout.ToMinimapState();

            // An unset key yields 0, which falls outside 1 to 4 and so switches on auto difficulty
            // below.
            _difficultyDivider = PlayerPrefs.GetFloat("DifficultyDivider");

            WorldManager.TryGetGold(out _stashedGold);

            Debug.Log(_dungeonNumber);

            if (_difficultyDivider < 1f || _difficultyDivider > 4f)
            {
                Debug.Log("Setting Auto difficulty to true.");
                _autoDifficulty = true;
            }

            _unlockManager.Initialise(WorldManager.LoadUnlocks());

            // Working on a clone keeps the spawn progress this run accumulates out of the
            // serialized _spawnConfigBase asset.
            _spawnerConfig = Instantiate(_spawnConfigBase);
            _spawnerConfig.Initialise(dungeonToLoad, _autoDifficulty, WorldManager.EmptinessSpawns);

            _dungeonState = new DungeonState();

            // At least one strategy must pass this filter. With an empty list, Random.Range(0, 0)
            // returns 0 and the indexing below fails.
            List<EmptinessSpawningBase> emptinessSpawnings = _baseEmptinessSpawningLogic.Where(e => !e.IsUnlock
                                                                                               || (e.IsUnlock && _unlockManager.IsUnlocked(e.UnlockNumber))).ToList();

            _emptinessSpawn = emptinessSpawnings[Random.Range(0, emptinessSpawnings.Count)];

            // _amountToTake is still 0 here, so this evaluates to 50.
            _currentStepsLeft = _maxStepsToSpawn - _amountToTake;

            // These lists must exist before UpdateDungeonState, because the first room is built at
            // the end of this method.
            _tilePool = new List<GameObject>();
            _tilesAboutToSpawnEmptiness = new List<DungeonTile>();
            _togglableTiles = new List<DungeonTile>();

            // Pooled tiles start inactive at the origin. UpdateRoom positions and activates one
            // per cell.
            for (int i = 0; i < _tilePoolMax; i++)
            {
                var tile = Instantiate(_dungeonManager.GetTilePrefab(), Vector3.zero, _dungeonManager.GetTilePrefab().transform.rotation);
                tile.SetActive(false);
                _tilePool.Add(tile);
            }

            // Builds the starting room, its minimap and the player's spawn position.
            UpdateDungeonState(TransitionDirection.Up, true);
        }

        public override void UpdateMe()
        {
            if (IsPaused)
                return;

            // In auto mode the divider follows total gold in whole steps, because the sum of two
            // ints is divided by the int 1000. For example, 2500 gold gives 2, and 999 gives 0,
            // which is raised to 1.
            if (_autoDifficulty)
            {
                _difficultyDivider = (_stashedGold + _inventoryValue) / 1000;
                _difficultyDivider = _difficultyDivider < 1 ? 1 : _difficultyDivider;
            }

            // Only the reshuffle timer is advanced per frame. Emptiness spreading is driven by
            // player movement instead.
            UpdateDungeonShiftTimer();
        }

        private void UpdateSpaceSpawnTimer()
        {
            // Once the interval, changed by effects and shortened by a higher divider, has passed,
            // the timer resets and skips the increment for that frame; with base 10, no effects
            // and divider 2 it fires every 5 seconds.
            if (_currentTime >= (_timePerSpaceSpawnBase + _timePerSpaceSpawnEffect) / _difficultyDivider)
            {
                _currentTime = 0;
                return;
            }

            _currentTime += Time.deltaTime;
        }

        private void UpdateDungeonShiftTimer()
        {
            // Rooms are reshuffled once every base plus effects divided by divider seconds; the
            // timer continues from 0 after the reset.
            if (_currentDungeonShiftTime >= (_timePerDungeonShiftBase + _timePerDungeonShiftEffect) / _difficultyDivider)
            {
                // The timer resets after the shuffle, and this frame's deltaTime still counts
                // toward the next interval.
                _dungeonState.ShuffleRooms();
                _currentDungeonShiftTime = 0;
            }

            _currentDungeonShiftTime += Time.deltaTime;
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest whole number, ties to even, so the rounded time
        /// sits on a multiple of 60 for about a second of frames, for instance 59.5 to 60.49.
        /// _updatedState lets only the first of those frames count. The value also rounds to 0
        /// during the first half second, which counts as a mark, so the first call already raises
        /// _amountToTake to 1.
        /// </summary>
        private void IncreaseTimeInDungeon()
        {
            _currentTimeInDungeon += Time.deltaTime;

            int intTimeInDungeon = Convert.ToInt32(_currentTimeInDungeon);
            int intTimeToShift = Convert.ToInt32(_timeToShift);

            if (intTimeInDungeon % intTimeToShift == 0 && _updatedState)
            {
                return;
            }

            // Leaving the multiple re-arms the flag for the next 60-second mark.
            if (intTimeInDungeon % intTimeToShift != 0)
                _updatedState = false;
            else
            {
                _updatedState = true;

                if (_maxStepsToSpawn > _amountToTake)
                    _amountToTake++;
                else
                    _amountToSpawn++;
            }
        }

        /// <summary>
        /// Coordinates must lie inside the current room, since they index _dungeonTiles directly.
        /// </summary>
        public void OnTileEnter(int x, int y, PlayerObject player) => _dungeonTiles[x, y].OnTileEnter(player);
        /// <summary>
        /// Each exit advances the shared toggle counter. Togglable tiles whose ToggleCount matches
        /// try to flip, and because their counts fall between 2 and 9 while the counter cycles over
        /// eleven values, each one is tried once every eleven exits.
        /// </summary>
        public void OnTileExit(int x, int y, PlayerObject player)
        {
            _dungeonTiles[x, y].OnTileExit(player);

            if (_currentToggleNumber >= _maxToggleNumber)
                _currentToggleNumber = 0;
            else
                _currentToggleNumber++;

            foreach (var tile in _togglableTiles.Where(t => t.ToggleCount == _currentToggleNumber))
                tile.TryToggleTile();
        }

        /// <summary>
        /// Each move advances the spawner config. When it signals a spawn, unlock 0 is attempted,
        /// its callback flags UnlocksToView, and a spreading pass is started.
        /// </summary>
        public void PlayerMoved()
        {
            _spawnerConfig.ProgressSpawn();

            if (_spawnerConfig.ShouldSpawn())
            {
                _unlockManager.TryUnlock(0, () => { PlayerPrefs.SetInt("UnlocksToView", 1); });

                StartCoroutine(SpawnEmptiness(_spawnerConfig.AmountToSpawn));
            }
        }

        /// <summary>
        /// The strategy picks new tiles from the current room, the player position and the
        /// spawners, and they join the pending list. Every pending tile, including the ones just
        /// added, then either advances one stage or, once at _emptinessMaxProgression, becomes
        /// empty. The whole pass runs inside the coroutine's first step, before its single yield.
        /// </summary>
        public IEnumerator SpawnEmptiness(int amountToSpawn)
        {
            var tilesToSpawnEmpty = _emptinessSpawn.SpawnEmptiness(amountToSpawn, _dungeonState.CurrentRoom, _player.position, _dungeonTiles, _emptinessSpawners);

            _tilesAboutToSpawnEmptiness.AddRange(tilesToSpawnEmpty);

            List<DungeonTile> tilesToRemove = new List<DungeonTile>();

            foreach (var tile in _tilesAboutToSpawnEmptiness)
            {
                if (tile.EmptinessStage == _emptinessMaxProgression && tile.EmptinessStage != 99)
                {
                    // Stage 99 marks the tile as already empty, so later passes neither finalise
                    // nor advance it again.
                    tile.SetupTile(GetBase(TileType.Empty, _dungeonState.CurrentRoom.IsEnd), TileType.Empty, false, false, true, false, false, Vector2.zero, 99, false, 0, TransitionDirection.Up);

                    _isEmpty[tile.TileX, tile.TileY] = true;

                    // The updated flags are pushed after each tile, so the room keeps its
                    // emptiness after the player leaves.
                    _dungeonState.UpdateCurrentEmptiness(_isEmpty);

                    tilesToRemove.Add(tile);
                }
                else if (tile.EmptinessStage < _emptinessMaxProgression)
                    tile.ProgressEmptinessStage();
            }

            // Removal is deferred because changing a List while a foreach enumerates it throws an
            // InvalidOperationException.
            foreach (var tileToRemove in tilesToRemove)
                _tilesAboutToSpawnEmptiness.Remove(tileToRemove);

            yield return null;
        }

        /// <summary>
        /// Returns true only the first time a cell is claimed. That first claim also records the
        /// change in DungeonState and hides the pickup prompt, and any later call for the same cell
        /// returns false.
        /// </summary>
        public bool TryCollectLoot(int x, int y)
        {
            if (!_lootCollected[x, y])
            {
                _lootCollected[x, y] = true;

                _dungeonState.UpdateCurrentCollectedLoot(_lootCollected);

                _uiManager.HideItemPickup();

                return true;
            }

            return false;
        }

        public void UpdateCurrentInventoryValue(int value)
        {
            _inventoryValue = value;
        }

        /// <summary>
        /// The UI transition coroutine calls loadNewRoom and enableControls, and it runs on this
        /// behaviour, so StopAllCoroutines in UpdateRoom also stops it.
        /// </summary>
        public void StartRoomTransition(Action loadNewRoom, Action enableControls)
        {
            StartCoroutine(_uiManager.TransitionCallback(loadNewRoom, enableControls));
        }

        public void UpdateDungeonState(TransitionDirection direction, bool isInitialSpawn = false)
        {
            // The first build adds the end room to the room list, lets DungeonState place
            // everything and return the starting room, then marks the minimap. Loot rooms are
            // marked before the current and end cells so those two markers overwrite any loot
            // mark.
            if (isInitialSpawn)
            {
                var dungeonRooms = _dungeonManager.GetDungeonRooms();
                dungeonRooms.Add(_dungeonManager.GetEndRoom());

                var currentRoom = _dungeonState.InitialiseState(dungeonRooms, _dungeonManager.GetRoomNamesByDungeonNumber(), _currentDungeonLayout, _minLoot, _minNpcStatues);

                _minimap = _dungeonState.UpdateLootRooms(_minimap);
                _minimap[currentRoom.X, currentRoom.Y] = MiniMapState.CurrentLocation;

                var endRoom = _dungeonState.GetEndRoom();
                _minimap[endRoom.X, endRoom.Y] = MiniMapState.End;

                // Only the first build stops running coroutines. Later transitions leave them
                // running.
                UpdateRoom(currentRoom, true, true);
                _uiManager.UpdateRoomName(currentRoom.Name);
            }
            else
            {
                // The room being left is marked explored before moving, and the new room is marked
                // current afterwards.
                var currentRoom = _dungeonState.CurrentRoom;
                _minimap[currentRoom.X, currentRoom.Y] = MiniMapState.Explored;

                var nextRoom = _dungeonState.TransitionRoom(direction);
                InEndRoom = nextRoom.IsEnd;
                UpdateRoom(nextRoom, false);

                _minimap[nextRoom.X, nextRoom.Y] = MiniMapState.CurrentLocation;
                _uiManager.UpdateRoomName(nextRoom.Name);
            }

            // Without the layout-visible setting, unexplored rooms are black. Loot rooms fall back
            // to the unexplored colour unless ShowRoomsWithLoot is on, which hides them.
            Color unexploredColour = WorldManager.DungeonLayoutVisible ? Color.grey : Color.black;
            Color lootColour = WorldManager.ShowRoomsWithLoot ? Color.red : unexploredColour;

            _uiManager.UpdateMinimap(_minimap, unexploredColour, Color.yellow, Color.cyan, Color.green, Color.black, lootColour, Color.white);
        }

        public bool IsNewRoomTheEnd(TransitionDirection direction)
        {
            // Outside story mode this is always false, whatever the next room is.
            return _dungeonState.IsNextRoomEnd(direction) && StoryMode;
        }

        public bool CanWeGetIntoTheEndRoom()
        {
            // Random mode always allows entry. Story mode requires InventoryFull(12) to be true.
            return !StoryMode || _playerObject.InventoryFull(12);
        }

        public bool FinalItemCollected()
        {
            return StoryMode && _playerObject.InventoryFull(13);
        }

        /// <summary>
        /// Rebuilds the room cell by cell from the pool in x-major order. It applies the room's
        /// emptiness and loot state, fixes each door, and collects spawners, togglable walls and
        /// NPC or statue candidates. On the first build it also registers the tiles and places the
        /// player. Afterwards it places NPCs and statues and shows or hides the controls hint.
        /// </summary>
        public void UpdateRoom(RoomLocation roomLocation, bool stopRoutines, bool isInitialSpawn = false)
        {
            // This stops every coroutine on this behaviour, including pending SpawnEmptiness
            // passes and the delayed hint hide.
            if (stopRoutines)
                StopAllCoroutines();

            DungeonRoomData tilemap = roomLocation.Room;

            _isEmpty = roomLocation.IsEmpty;
            _lootCollected = roomLocation.LootCollected;

            // Tile types already account for empty cells and whether the room has a dog statue.
            TileType[,] tiles = tilemap.LayoutToTileTypes(_isEmpty, roomLocation.HasDogStatue);

            // Per-room lists start fresh, so pending emptiness from the previous room is dropped.
            _emptinessSpawners = new List<DungeonTile>();
            _tilesAboutToSpawnEmptiness = new List<DungeonTile>();
            _togglableTiles = new List<DungeonTile>();

            List<DungeonTile> npcStatues = new List<DungeonTile>();

            List<Vector2> availableSpawns = new List<Vector2>();

            // On the first build the pool is still inactive from StartMe. Later builds first hide
            // the previous room's tiles.
            if (!isInitialSpawn)
                foreach (var tilePoolItem in _tilePool)
                    tilePoolItem.SetActive(false);

            _dungeonTiles = new DungeonTile[tilemap.XSize, tilemap.YSize];

            // Declared outside the loops, these keep the last door's values. Every tile set up
            // after a door therefore receives that door's spawn and direction alongside its own
            // isDoor flag.
            Vector2 doorSpawn = Vector2.zero;
            TransitionDirection direction = TransitionDirection.Up;

            List<ManagedObjectBehaviour> managedTiles = new List<ManagedObjectBehaviour>();

            int tilePoolCount = 0;

            bool dungeonsHaveNpcs = WorldManager.DungeonsHaveNpcs;
            bool dungeonsHaveStatues = WorldManager.DungeonsHaveStatues;

            for (int x = 0; x < tilemap.XSize; x++)
            {
                for (int y = 0; y < tilemap.YSize; y++)
                {
                    // The closed chest sprite appears only on loot floors in rooms that contain
                    // loot, and it is swapped for the open sprite when that cell was already
                    // collected.
                    Sprite extraInfo = tiles[x, y] == TileType.FloorWithLoot && roomLocation.ContainsLoot
                                       ? _currentTheme.LootClosed
                                       : null;

                    if (extraInfo != null && roomLocation.LootCollected[x, y])
                        extraInfo = _currentTheme.LootOpen;

                    // Only plain Floor cells can serve as the initial player spawn.
                    if (tiles[x, y] == TileType.Floor)
                        availableSpawns.Add(new Vector2(x, y));

                    var objectToUsePosition = _tilePool[tilePoolCount];
                    objectToUsePosition.transform.position = new Vector3(x, y);

                    objectToUsePosition.SetActive(true);

                    // Each reused pool object is started again and its previous data wiped before
                    // it receives this cell's coordinates.
                    objectToUsePosition.TryGetComponent(out ManagedObjectBehaviour managedTile);
                    managedTiles.Add(managedTile);
                    managedTile.StartMe(gameObject);

                    var t = objectToUsePosition.GetComponent<DungeonTile>();

                    t.WipeData();

                    t.TileX = x;
                    t.TileY = y;

                    _dungeonTiles[x, y] = t;

                    tilePoolCount++;

                    bool isDoor = tiles[x, y] == TileType.Door;

                    // Sides are tested west, east, south, then north, so a door in a corner cell
                    // such as (0, 0) is treated as a west door.
                    if (isDoor)
                    {
                        if (x == 0)
                        {
                            // Each of the seven listed edges includes the left side. On those
                            // rooms a west door is turned into wall, because there is no room
                            // beyond it.
                            if (roomLocation.Edge != RoomEdge.BottomLeft
                                && roomLocation.Edge != RoomEdge.Left
                                && roomLocation.Edge != RoomEdge.TopLeft
                                && roomLocation.Edge != RoomEdge.LeftTopRight
                                && roomLocation.Edge != RoomEdge.LeftRight
                                && roomLocation.Edge != RoomEdge.BottomLeftTop
                                && roomLocation.Edge != RoomEdge.RightBottomLeft)
                            {
                                // The west neighbour has X one less and the same Y. Its
                                // EastDoorSpawn moved one tile west becomes this door's
                                // destination, and such a room must exist in Rooms for any edge
                                // not listed above.
                                var westRoom = _dungeonState.Rooms.FirstOrDefault(r => r.X + 1 == roomLocation.X && r.Y == roomLocation.Y);

                                doorSpawn = new Vector2(westRoom.EastDoorSpawn.x - 1, westRoom.EastDoorSpawn.y);
                                direction = TransitionDirection.Left;
                            }
                            else
                            {
                                tiles[x, y] = TileType.Wall;
                                isDoor = false;
                            }
                        }
                        else if (x == tilemap.XSize - 1)
                        {
                            if (roomLocation.Edge != RoomEdge.BottomRight
                                && roomLocation.Edge != RoomEdge.Right
                                && roomLocation.Edge != RoomEdge.TopRight
                                && roomLocation.Edge != RoomEdge.LeftRight
                                && roomLocation.Edge != RoomEdge.TopRightBottom
                                && roomLocation.Edge != RoomEdge.RightBottomLeft
                                && roomLocation.Edge != RoomEdge.LeftTopRight)
                            {
                                // The east neighbour has X one greater. Its WestDoorSpawn is moved
                                // one tile east.
                                var eastRoom = _dungeonState.Rooms.FirstOrDefault(r => r.X - 1 == roomLocation.X && r.Y == roomLocation.Y);

                                doorSpawn = new Vector2(eastRoom.WestDoorSpawn.x + 1, eastRoom.WestDoorSpawn.y);
                                direction = TransitionDirection.Right;
                            }
                            else
                            {
                                tiles[x, y] = TileType.Wall;
                                isDoor = false;
                            }
                        }
                        else if (y == 0)
                        {
                            if (roomLocation.Edge != RoomEdge.BottomLeft
                                && roomLocation.Edge != RoomEdge.Bottom
                                && roomLocation.Edge != RoomEdge.BottomRight
                                && roomLocation.Edge != RoomEdge.BottomLeftTop
                                && roomLocation.Edge != RoomEdge.TopRightBottom
                                && roomLocation.Edge != RoomEdge.RightBottomLeft
                                && roomLocation.Edge != RoomEdge.TopBottom)
                            {
                                // The south neighbour has Y one less, so room Y grows northward.
                                // Its NorthDoorSpawn is moved one tile down.
                                var southRoom = _dungeonState.Rooms.FirstOrDefault(r => r.X == roomLocation.X && r.Y + 1 == roomLocation.Y);

                                doorSpawn = new Vector2(southRoom.NorthDoorSpawn.x, southRoom.NorthDoorSpawn.y - 1);
                                direction = TransitionDirection.Down;
                            }
                            else
                            {
                                tiles[x, y] = TileType.Wall;
                                isDoor = false;
                            }
                        }
                        else if (y == tilemap.YSize - 1)
                        {
                            if (roomLocation.Edge != RoomEdge.TopLeft
                                && roomLocation.Edge != RoomEdge.Top
                                && roomLocation.Edge != RoomEdge.TopRight
                                && roomLocation.Edge != RoomEdge.TopBottom
                                && roomLocation.Edge != RoomEdge.LeftTopRight
                                && roomLocation.Edge != RoomEdge.BottomLeftTop
                                && roomLocation.Edge != RoomEdge.TopRightBottom)
                            {
                                // The north neighbour has Y one greater. Its SouthDoorSpawn is
                                // moved one tile up.
                                var northRoom = _dungeonState.Rooms.FirstOrDefault(r => r.X == roomLocation.X && r.Y - 1 == roomLocation.Y);

                                doorSpawn = new Vector2(northRoom.SouthDoorSpawn.x, northRoom.SouthDoorSpawn.y + 1);
                                direction = TransitionDirection.Up;
                            }
                            else
                            {
                                tiles[x, y] = TileType.Wall;
                                isDoor = false;
                            }
                        }
                    }

                    // End tiles stay only in the end room. Elsewhere they become ordinary floor.
                    if (!roomLocation.IsEnd && tiles[x, y] == TileType.End)
                        tiles[x, y] = TileType.Floor;

                    // A tile holds loot only when it is a loot floor in a room with loot and the
                    // cell is unclaimed. Empty cells start at stage 99 so emptiness never
                    // processes them again. The toggle count is drawn from 2 to 9, because the
                    // upper bound of the int Random.Range is exclusive.
                    _dungeonTiles[x, y].SetupTile(GetBase(tiles[x, y], roomLocation.IsEnd),
                                                  tiles[x, y],
                                                  tiles[x, y] == TileType.Wall,
                                                  tiles[x, y] == TileType.FloorWithLoot
                                                  && roomLocation.ContainsLoot
                                                  && !roomLocation.LootCollected[x, y],
                                                  tiles[x, y] == TileType.Empty,
                                                  isDoor,
                                                  tiles[x, y] == TileType.End,
                                                  doorSpawn,
                                                  tiles[x, y] == TileType.Empty ? 99 : 0,
                                                  tiles[x, y] == TileType.TogglableWall,
                                                  Random.Range(2, _maxToggleNumber),
                                                  direction,
                                                  extraInfo);

                    // A loot floor in a room marked for NPCs or statues becomes a candidate when
                    // either world setting is on, and the else-if keeps it from being added twice.
                    if (tiles[x, y] == TileType.FloorWithLoot && roomLocation.ContainsNpcOrStatues && dungeonsHaveNpcs)
                        npcStatues.Add(_dungeonTiles[x, y]);
                    else if (tiles[x, y] == TileType.FloorWithLoot && roomLocation.ContainsNpcOrStatues && dungeonsHaveStatues)
                        npcStatues.Add(_dungeonTiles[x, y]);

                    if (tiles[x, y] == TileType.EmptinessSpawner)
                        _emptinessSpawners.Add(_dungeonTiles[x, y]);

                    if (tiles[x, y] == TileType.TogglableWall)
                        _togglableTiles.Add(_dungeonTiles[x, y]);
                }
            }

            if (isInitialSpawn)
            {
                // Tiles are registered with the game manager only on the first build.
                _gameManager.AddObjects(managedTiles, false);

                // The upper bound of the int overload of Random.Range is exclusive, so any free
                // floor tile can be chosen as the spawn point.
                Vector2 spawn = availableSpawns[Random.Range(0, availableSpawns.Count)];

                _player.position = new Vector3(spawn.x, spawn.y, 0);
            }

            if (npcStatues.Count > 0)
            {
                // After shuffling, 2 or 3 candidates are used and the first half (rounded down)
                // become NPCs. Both counts give one NPC, with one or two statues. The indexing
                // expects at least that many candidates in the room.
                npcStatues.Shuffle();

                int amountToSpawn = Random.Range(2, 4);
                int dividedAmountToSpawn = amountToSpawn / 2;

                for (int i = 0; i < amountToSpawn; i++)
                {
                    int chance = Random.Range(0, 100);

                    if (i < dividedAmountToSpawn)
                        npcStatues[i].SetAsNpc();
                    else
                        npcStatues[i].SetAsStatue();
                }
            }

            // The start room shows the controls hint 2.5 units above the player and hides it after
            // 5 seconds. Every other room hides it at once.
            if (roomLocation.IsStart)
            {
                _uiManager.ShowControllerUI(new Vector3(_player.position.x, _player.position.y + 2.5f, 0), _visualManager);
                StartCoroutine(_uiManager.HideControllerUIDelayed(5f));
            }
            else
                _uiManager.HideControllerUI();
        }

        /// <summary>
        /// Wall and floor sprites are drawn at random from the theme on every call, so neighbouring
        /// tiles vary. An End tile shows the end sprite only in the end room, and unknown types
        /// fall back to a wall sprite.
        /// </summary>
        private Sprite GetBase(TileType tileType, bool isEnd)
        {
            switch (tileType)
            {
                case TileType.Wall:
                case TileType.TogglableWall:
                    // The upper bound is exclusive, so every sprite of the array can be picked.
                    return _currentTheme.Wall[Random.Range(0, _currentTheme.Wall.Length)];
                case TileType.Floor:
                case TileType.FloorWithLoot:
                case TileType.Trap:
                case TileType.DogStatue:
                    return _currentTheme.Floor[Random.Range(0, _currentTheme.Floor.Length)];
                case TileType.Door:
                    return _currentTheme.Door;
                case TileType.Empty:
                    return _currentTheme.EmptySpace;
                case TileType.End:
                    return isEnd ? _currentTheme.End : _currentTheme.Floor[Random.Range(0, _currentTheme.Floor.Length)];
                default:
                    return _currentTheme.Wall[Random.Range(0, _currentTheme.Wall.Length)];
            }
        }

        /// <summary>
        /// The dog statue sprite takes precedence over the open or closed state.
        /// </summary>
        public Sprite GetLootBox(bool isOpen, bool fromDoggo)
        {
            if (fromDoggo)
                return _currentTheme.DogStatue;

            if (!isOpen)
                return _currentTheme.LootClosed;

            return _currentTheme.LootOpen;
        }

        /// <summary>
        /// The stage indexes EmptySpaceBuildup directly, so it must stay within that array's
        /// length.
        /// </summary>
        public Sprite GetEmptinessStage(int stage)
        {
            return _currentTheme.EmptySpaceBuildup[stage];
        }

        public AudioClip GetPickupClip()
        {
            return _pickupSound;
        }

        public AudioClip GetEmptyPickupClip()
        {
            return _pickupEmpty;
        }

        public AudioClip GetFootStepClip()
        {
            return _footStepSound;
        }

        /// <summary>
        /// While paused, UpdateMe returns at once, so the reshuffle and difficulty updates stop
        /// too.
        /// </summary>
        public void UpdatePauseState()
        {
            IsPaused = !IsPaused;
            _uiManager.UpdatePauseMenu(IsPaused);
        }

        public void ExitRun()
        {
            SceneManager.LoadScene((int)GameScene.LevelsScene);
        }

        /// <summary>
        /// In story mode the unlock id is the dungeon number plus 4, so dungeon 1 tries unlock 5.
        /// Gold is saved before any scene load. The scene at build index 3 is loaded after the
        /// unlock attempt, and whenever the callback runs with an existing unlock it also flags
        /// UnlocksToView.
        /// </summary>
        public void FinishedDungeon()
        {
            int dungeonNumber = StoryMode ? _dungeonNumber + 4 : _dungeonNumber;

            PlayerPrefs.SetInt("GoldFromRun", _inventoryValue + _inventoryBonus);

            _unlockManager.TryUnlock(dungeonNumber, () =>
            {
                if (_unlockManager.GetUnlockById(dungeonNumber) != null)
                {
                    PlayerPrefs.SetInt("UnlocksToView", 1);
                    SceneManager.LoadScene(3);
                }
            });

            SceneManager.LoadScene(3);
        }

        /// <summary>
        /// Resets every accumulated effect offset. Effects are then expected to be reapplied
        /// through UpdateEffectModifiers.
        /// </summary>
        public void WipeEffectBonuses()
        {
            _timePerSpaceSpawnEffect = 0f;
            _timePerDungeonShiftEffect = 0f;
            _inventoryBonus = 0;
        }

        /// <summary>
        /// Each effect is computed against the current running total (base plus earlier effects),
        /// so effects applied in sequence build on one another. PlayerSpeed and other kinds change
        /// nothing here.
        /// </summary>
        public void UpdateEffectModifiers(Effect effect)
        {
            switch (effect.EffectsWhat)
            {
                case EffectsWhat.DungeonShifting:
                    _timePerDungeonShiftEffect += effect.CalculateEffectAmount(_timePerDungeonShiftBase + _timePerDungeonShiftEffect);
                    break;
                case EffectsWhat.EmptinessSpread:
                    _timePerSpaceSpawnEffect += effect.CalculateEffectAmount(_timePerSpaceSpawnBase + _timePerSpaceSpawnEffect);
                    break;
                case EffectsWhat.LootSpawns:
                    _inventoryBonus += (int)effect.CalculateEffectAmount(_inventoryValue + _inventoryBonus);
                    break;
                case EffectsWhat.PlayerSpeed:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Coordinates outside the room make the array access throw, and the catch turns that into
        /// false, so off-grid cells count as blocked. Spawner, wall and NoTile cells are blocked as
        /// well.
        /// </summary>
        public bool CanMoveToTile(int x, int y)
        {
            try
            {
                return _dungeonTiles[x, y].TileType != TileType.EmptinessSpawner
                     && _dungeonTiles[x, y].TileType != TileType.Wall
                     && _dungeonTiles[x, y].TileType != TileType.NoTile;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the four orthogonal neighbours in the order up, right, down, left, and reports
        /// whether at least one can be entered.
        /// </summary>
        public bool CanPlayerMove(int x, int y)
        {
            if (CanMoveToTile(x, y + 1)) return true;

            if (CanMoveToTile(x + 1, y)) return true;

            if (CanMoveToTile(x, y - 1)) return true;

            if (CanMoveToTile(x - 1, y)) return true;

            return false;
        }
    }
}
