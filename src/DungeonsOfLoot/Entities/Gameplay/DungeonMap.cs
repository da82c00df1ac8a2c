/*
 * Builds and tracks a grid dungeon. InitialiseState turns a layout's section-number grid into
 * RoomLocation entries and picks room data, the start and end, the loot and NPC/statue rooms, and
 * at most one dog statue, then returns the start room. DungeonState keeps the player's grid
 * coordinates: TransitionRoom moves them, the Update methods write per-room arrays back into the
 * room at those coordinates, and UpdateLootRooms marks the minimap. InitialiseState has to run
 * first, since it creates Rooms and sets the coordinates. Each entry's Index is kept equal to its
 * list position, and the update methods and ShuffleRooms rely on that.
 */
using DungeonsOfLoot.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DungeonsOfLoot.Entities.Gameplay
{
    [Serializable]
    public class DungeonState
    {
        /// <summary>
        /// Filled in scan order, x outer and y inner, so each room's Index starts out equal to its
        /// position in this list.
        /// </summary>
        public List<RoomLocation> Rooms;
        /// <summary>
        /// Grid coordinates of the player's room; CurrentRoom, the update methods and the
        /// transitions find rooms by these, not by list position.
        /// </summary>
        private int _currentRoomX = 0;
        private int _currentRoomY = 0;
        /// <summary>
        /// Grid size copied from the layout in InitialiseState, which bounds the creation scan.
        /// </summary>
        private int _maxX, _maxY = 0;

        /// <summary>
        /// Null when no room sits at the current coordinates, for example after TransitionRoom
        /// moves into a gap.
        /// </summary>
        public RoomLocation CurrentRoom => Rooms.FirstOrDefault(r => r.X == _currentRoomX && r.Y == _currentRoomY);

        /// <summary>
        /// Rebuilds Rooms from scratch, so any earlier rooms and progress are dropped. Cells
        /// holding 0 make no room, 11 marks a preset start and 12 a preset end.
        /// </summary>
        public RoomLocation InitialiseState(
            List<DungeonRoomData> availableRooms,
            List<RoomName> availableRoomNames,
            DungeonLayoutData layout,
            int minLootInRooms,
            int minNpcAndStatueRooms)
        {
            Rooms = new List<RoomLocation>();
            _maxX = layout.XSize;
            _maxY = layout.YSize;
            // The returned array is read as [x, y] and must cover XSize by YSize.
            var layoutArray = layout.LayoutToSectionNumber();

            // Integer Random.Range excludes the max, so loot goes to min to min + 9 rooms and NPCs
            // or statues to min to min + 4. Both counts are later capped by the rooms that qualify.
            int lootToCreate = UnityEngine.Random.Range(minLootInRooms, minLootInRooms + 10);
            int npcStatueToCreate = UnityEngine.Random.Range(minNpcAndStatueRooms, minNpcAndStatueRooms + 5);
            int index = 0;
            bool hasAddedDog = false;
            bool needsToAssignStart = true;
            bool needsToAssignEnd = true;
            for (int x = 0; x < _maxX; x++)
            {
                for (int y = 0; y < _maxY; y++)
                {
                    if (layoutArray[x, y] != 0)
                    {
                        // Every occupied cell draws from the whole list, the last entry included.
                        DungeonRoomData roomToAdd = availableRooms[UnityEngine.Random.Range(0, availableRooms.Count)];
                        if (layoutArray[x, y] == 11)
                        {
                            needsToAssignStart = false;
                        }
                        if (layoutArray[x, y] == 12)
                        {
                            // A preset end always takes the last entry of availableRooms, so the
                            // order of that list matters.
                            roomToAdd = availableRooms[availableRooms.Count - 1];
                            needsToAssignEnd = false;
                        }
                        // Range(0, 15) yields 0 to 14, so each room gets a 1 in 15 roll. Once one
                        // room has the dog, hasAddedDog blocks the rest, so a dungeon has one dog
                        // or none.
                        bool shouldAddDog = UnityEngine.Random.Range(0, 15) == 7;
                        if(hasAddedDog)
                        {
                            shouldAddDog = false;
                        }
                        if(shouldAddDog)
                        {
                            hasAddedDog = true;
                        }


                        // IsEmpty and LootCollected start all false at the room's size. Name is
                        // looked up by section number, so availableRoomNames needs at least 13
                        // entries once an end cell (12) is present. The door spawns take the door
                        // with the highest y, highest x, lowest y and lowest x, and fall back to
                        // the zero vector when the room has no doors.
                        RoomLocation room = new RoomLocation
                        {
                            Id = Guid.NewGuid(),
                            IsEnd = layoutArray[x,y] == 12,
                            IsStart = layoutArray[x,y] == 11,
                            Room = roomToAdd,
                            X = x,
                            Y = y,
                            ContainsLoot = false,
                            ContainsNpcOrStatues = false,
                            Edge = DetectExits(layoutArray, x, y),
                            Index = index,
                            IsEmpty = new bool[roomToAdd.XSize, roomToAdd.YSize],
                            LootCollected = new bool[roomToAdd.XSize, roomToAdd.YSize],
                            Name = availableRoomNames[layoutArray[x,y]].Name,
                            NorthDoorSpawn = roomToAdd.GetDoors().OrderByDescending(o => o.y).FirstOrDefault(),
                            EastDoorSpawn = roomToAdd.GetDoors().OrderByDescending(o => o.x).FirstOrDefault(),
                            SouthDoorSpawn = roomToAdd.GetDoors().OrderBy(o => o.y).FirstOrDefault(),
                            WestDoorSpawn = roomToAdd.GetDoors().OrderBy(o => o.x).FirstOrDefault(),
                            IsSecretRoom = roomToAdd.IsSecretRoom,
                            HasDogStatue = shouldAddDog
                        };
                        Rooms.Add(room);
                        // Advances only for occupied cells, which keeps Index equal to list
                        // position.
                        index++;
                    }
                }
            }



            bool assigned = false;
            if (needsToAssignStart)
            {
                // Redraws until a non-secret room other than a preset end comes up, so the layout
                // needs at least one. With no rooms at all, Rooms[0] throws.
                while (!assigned)
                {
                    int indexToUse = UnityEngine.Random.Range(0, Rooms.Count);
                    var startRoom = Rooms[indexToUse];
                    if (!startRoom.IsSecretRoom && !startRoom.IsEnd)
                    {
                        startRoom.IsStart = true;
                        Rooms[indexToUse] = startRoom;
                        _currentRoomX = startRoom.X;
                        _currentRoomY = startRoom.Y;
                        assigned = true;
                    }
                }
            }
            else
            {
                // With several 11 cells, the first in scan order becomes the current room, though
                // all of them keep IsStart.
                var startRoom = Rooms.FirstOrDefault(r => r.IsStart);
                _currentRoomX = startRoom.X;
                _currentRoomY = startRoom.Y;
            }

            if (needsToAssignEnd)
            {
                assigned = false;
                // The start room is skipped, so the layout needs a second non-secret room.
                while (!assigned)
                {
                    int indexToUse = UnityEngine.Random.Range(0, Rooms.Count);
                    var endRoom = Rooms[indexToUse];
                    if (!endRoom.IsSecretRoom && !endRoom.IsStart)
                    {
                        endRoom.IsEnd = true;
                        Rooms[indexToUse] = endRoom;
                        assigned = true;
                    }
                }
            }


            // Loot skips only the start and end, so secret rooms can get it. Take caps the count:
            // with 6 qualifying rooms and lootToCreate at 12, 6 rooms get loot.
            List<RoomLocation> roomsWithLoot = Rooms.Where(r => !r.IsEnd && !r.IsStart).Shuffle().Take(lootToCreate).ToList();
            roomsWithLoot.ForEach(r => r.ContainsLoot = true);

            for (int i = 0; i < roomsWithLoot.Count; i++)
            {
                int foundIndex = Rooms.FindIndex(r => r.Id == roomsWithLoot[i].Id);
                Rooms[foundIndex].ContainsLoot = true;
            }


            // Only the end is excluded here, so the start room and loot rooms can also be chosen.
            List<RoomLocation> roomsWithStatuesOrNpcs = Rooms.Where(r => !r.IsEnd).Shuffle().Take(npcStatueToCreate).ToList();
            roomsWithStatuesOrNpcs.ForEach(r => r.ContainsNpcOrStatues = true);

            for (int i = 0; i < roomsWithStatuesOrNpcs.Count; i++)
            {
                int foundIndex = Rooms.FindIndex(r => r.Id == roomsWithStatuesOrNpcs[i].Id);
                Rooms[foundIndex].ContainsNpcOrStatues = true;
            }

            // This is the preset start or the randomly chosen one; with several preset starts it
            // is the first in list order.
            return Rooms.FirstOrDefault(r => r.IsStart);
        }

        /// <summary>
        /// Stores the given array itself and writes the room back at its Index, which must still
        /// equal its list position. Throws NullReferenceException if no room is at the current
        /// coordinates.
        /// </summary>
        public void UpdateCurrentEmptiness(bool[,] emptiness)
        {
            var current = Rooms.FirstOrDefault(r => r.X == _currentRoomX && r.Y == _currentRoomY);
            current.IsEmpty = emptiness;
            Rooms[current.Index] = current;
        }

        /// <summary>
        /// Same lookup, write-back and null behaviour as UpdateCurrentEmptiness.
        /// </summary>
        public void UpdateCurrentCollectedLoot(bool[,] loot)
        {
            var current = Rooms.FirstOrDefault(r => r.X == _currentRoomX && r.Y == _currentRoomY);
            current.LootCollected = loot;
            Rooms[current.Index] = current;
        }

        /// <summary>
        /// Writes into the caller's array and returns that same array; cells without flagged rooms
        /// are left alone. The NPC pass runs second, so a room with both flags shows HasStatueNpc.
        /// The array must cover every room's X and Y.
        /// </summary>
        public MiniMapState[,] UpdateLootRooms(MiniMapState[,] map)
        {
            foreach (RoomLocation room in Rooms.Where(r => r.ContainsLoot))
            {
                map[room.X, room.Y] = MiniMapState.HasLoot;
            }

            foreach (RoomLocation room in Rooms.Where(r => r.ContainsNpcOrStatues))
            {
                map[room.X, room.Y] = MiniMapState.HasStatueNpc;
            }

            return map;
        }

        /// <summary>
        /// Up adds 1 to Y and Right adds 1 to X. The coordinates change even when no room is there;
        /// the call then returns null and the player stays on an empty cell until moved back. Any
        /// other direction leaves them unchanged.
        /// </summary>
        public RoomLocation TransitionRoom(TransitionDirection direction)
        {
            switch (direction)
            {
                case TransitionDirection.Up:
                    _currentRoomY++;
                    break;
                case TransitionDirection.Down:
                    _currentRoomY--;
                    break;
                case TransitionDirection.Left:
                    _currentRoomX--;
                    break;
                case TransitionDirection.Right:
                    _currentRoomX++;
                    break;
                default:
                    break;
            }

            return Rooms.FirstOrDefault(r => r.X == _currentRoomX && r.Y == _currentRoomY);
        }

        /// <summary>
        /// Uses the same offsets as TransitionRoom but does not move. Throws NullReferenceException
        /// when the target cell holds no room.
        /// </summary>
        public bool IsNextRoomEnd(TransitionDirection direction)
        {
            int x = _currentRoomX;
            int y = _currentRoomY;
            switch (direction)
            {
                case TransitionDirection.Up:
                    y++;
                    break;
                case TransitionDirection.Down:
                    y--;
                    break;
                case TransitionDirection.Left:
                    x--;
                    break;
                case TransitionDirection.Right:
                    x++;
                    break;
                default:
                    break;
            }
            return Rooms.FirstOrDefault(r => r.X == x && r.Y == y).IsEnd;
        }

        /// <summary>
        /// First room flagged as end in list order, or null if none is.
        /// </summary>
        public RoomLocation GetEndRoom()
        {
            return Rooms.FirstOrDefault(r => r.IsEnd);
        }

        /// <summary>
        /// Shuffle the position of rooms in the rooms list
        /// </summary>
        /// <param name="timesToShuffle">Optional: number of times to shuffle, otherwise defaults to room.Count - 3.</param>
        public void ShuffleRooms(int? timesToShuffle = null)
        {
            var roomCount = Rooms.Count;
            // Example: 10 rooms and no argument give 7 swaps; with 3 rooms or fewer the count is
            // zero or less and nothing is swapped.
            var shuffleTimes = timesToShuffle ?? roomCount - 3;
            for (int i = 0; i < shuffleTimes; i++)
            {
                var roomToSwap = Rooms[UnityEngine.Random.Range(0, roomCount)];
                var roomToSwapWith = Rooms[UnityEngine.Random.Range(0, roomCount)];

                // A rejected draw does not count, because i-- cancels the loop increment. If no
                // room can be the first of a pair, the loop never returns.
                if (!IsRoomValidForSwap(roomToSwap, roomToSwapWith))
                {
                    i--;
                    continue;
                }

                // Both Index and list position are swapped together, so Index keeps matching the
                // position. X and Y are untouched, so each room keeps its grid cell and only the
                // list order changes.
                var tempIndex = roomToSwap.Index;
                var otherIndex = roomToSwapWith.Index;

                roomToSwap.Index = otherIndex;
                roomToSwapWith.Index = tempIndex;

                Rooms[tempIndex] = roomToSwapWith;
                Rooms[otherIndex] = roomToSwap;
            }
        }

        /// <summary>
        /// Only the first room has to avoid the current room, the start and the end. The second
        /// room just needs a different Index, so it can be any of those.
        /// </summary>
        private bool IsRoomValidForSwap(RoomLocation room, RoomLocation roomToSwapWith = null)
        {
            if (roomToSwapWith == null)
            {
                return false;
            }
            if (_currentRoomX == room.X && _currentRoomY == room.Y)
            { // we are currently in this room, don't move
                return false;
            }
            if (room.IsStart)
            {
                return false;
            }
            if (room.IsEnd)
            {
                return false;
            }
            if (roomToSwapWith.Index == room.Index)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Reads the four neighbours: x-1 as left, y+1 as top, x+1 as right and y-1 as bottom, the
        /// same axes TransitionRoom uses. The result names the empty neighbours. For example, empty
        /// left and top with occupied right and bottom gives TopLeft. All four occupied or all four
        /// empty gives None.
        /// </summary>
        private RoomEdge DetectExits(int[,] layout, int x, int y)
        {
            RoomEdge edge = RoomEdge.None;
            // For a cell in the outermost row or column, an out-of-range read throws. The branches
            // cover every left, top and right combination, so such a read always comes before any
            // branch can match, and the catch leaves None.
            try
            {
                if (layout[x - 1, y] == 0 && layout[x, y + 1] != 0 && layout[x + 1, y] != 0 && layout[x, y - 1] != 0)
                {
                    edge = RoomEdge.Left;
                }
                else if (layout[x - 1, y] != 0 && layout[x, y + 1] == 0 && layout[x + 1, y] != 0 && layout[x, y - 1] != 0)
                {
                    edge = RoomEdge.Top;
                }
                else if (layout[x - 1, y] != 0 && layout[x, y + 1] != 0 && layout[x + 1, y] == 0 && layout[x, y - 1] != 0)
                {
                    edge = RoomEdge.Right;
                }
                else if (layout[x - 1, y] != 0 && layout[x, y + 1] != 0 && layout[x + 1, y] != 0 && layout[x, y - 1] == 0)
                {
                    edge = RoomEdge.Bottom;
                }
                else if (layout[x - 1, y] == 0 && layout[x, y + 1] == 0 && layout[x + 1, y] != 0 && layout[x, y - 1] != 0)
                {
                    edge = RoomEdge.TopLeft;
                }
                else if (layout[x - 1, y] != 0 && layout[x, y + 1] == 0 && layout[x + 1, y] == 0 && layout[x, y - 1] != 0)
                {
                    edge = RoomEdge.TopRight;
                }
                else if (layout[x - 1, y] != 0 && layout[x, y + 1] != 0 && layout[x + 1, y] == 0 && layout[x, y - 1] == 0)
                {
                    edge = RoomEdge.BottomRight;
                }
                else if (layout[x - 1, y] == 0 && layout[x, y + 1] != 0 && layout[x + 1, y] != 0 && layout[x, y - 1] == 0)
                {
                    edge = RoomEdge.BottomLeft;
                }
                else if (layout[x - 1, y] == 0 && layout[x, y + 1] != 0 && layout[x + 1, y] == 0 && layout[x, y - 1] != 0)
                {
                    edge = RoomEdge.LeftRight;
                }
                else if (layout[x - 1, y] != 0 && layout[x, y + 1] == 0 && layout[x + 1, y] != 0 && layout[x, y - 1] == 0)
                {
                    edge = RoomEdge.TopBottom;
                }
                else if (layout[x - 1, y] == 0 && layout[x, y + 1] == 0 && layout[x + 1, y] == 0 && layout[x, y - 1] != 0)
                {
                    edge = RoomEdge.LeftTopRight;
                }
                else if (layout[x - 1, y] != 0 && layout[x, y + 1] == 0 && layout[x + 1, y] == 0 && layout[x, y - 1] == 0)
                {
                    edge = RoomEdge.TopRightBottom;
                }
                else if (layout[x - 1, y] == 0 && layout[x, y + 1] != 0 && layout[x + 1, y] == 0 && layout[x, y - 1] == 0)
                {
                    edge = RoomEdge.RightBottomLeft;
                }
                else if (layout[x - 1, y] == 0 && layout[x, y + 1] == 0 && layout[x + 1, y] != 0 && layout[x, y - 1] == 0)
                {
                    edge = RoomEdge.BottomLeftTop;
                }
            }
            catch (Exception) { }

            return edge;            
        }

        /// <summary>
        /// Classifies by grid position instead of neighbours. Example: with maxX 5 and maxY 4, cell
        /// (4, 2) gives Right and (0, 0) gives BottomLeft; interior cells give None.
        /// </summary>
        private RoomEdge DetectEdge(int currentX, int maxX, int currentY, int maxY)
        {
            RoomEdge edge = RoomEdge.None;
            if (currentX == 0 && currentY == 0)
            {
                edge = RoomEdge.BottomLeft;
            }
            else if (currentX < maxX - 1 && currentX > 0 && currentY == 0)
            {
                edge = RoomEdge.Bottom;
            }
            else if (currentX == maxX - 1 && currentY == 0)
            {
                edge = RoomEdge.BottomRight;
            }
            else if (currentX == maxX - 1 && currentY > 0 && currentY < maxY - 1)
            {
                edge = RoomEdge.Right;
            }
            else if (currentX == maxX - 1 && currentY == maxY - 1)
            {
                edge = RoomEdge.TopRight;
            }
            else if (currentX > 0 && currentX < maxX - 1 && currentY == maxY - 1)
            {
                edge = RoomEdge.Top;
            }
            else if (currentX == 0 && currentY == maxY - 1)
            {
                edge = RoomEdge.TopLeft;
            }
            else if (currentX == 0 && currentY > 0 && currentY < maxY - 1)
            {
                edge = RoomEdge.Left;
            }
            return edge;
        }



    }

    /// <summary>
    /// This is a reference type, so changes made through an entry taken from Rooms, or from a LINQ
    /// list built over it, apply to the same object stored in the list.
    /// </summary>
    [Serializable]
    public class RoomLocation
    {
        public Guid Id;
        /// <summary>
        /// Position in DungeonState.Rooms. It is set at creation and swapped by ShuffleRooms
        /// together with the list slot.
        /// </summary>
        public int Index;
        public string Name;
        public DungeonRoomData Room;
        /// <summary>
        /// Grid cell; Y grows in the Up direction and X in the Right direction.
        /// </summary>
        public int X, Y;
        public bool IsStart, IsEnd, ContainsLoot, ContainsNpcOrStatues;
        /// <summary>
        /// Per-tile grid sized to the room data; UpdateCurrentEmptiness replaces it as a whole.
        /// </summary>
        public bool[,] IsEmpty;
        public bool[,] LootCollected; // if the loot has been collected, don't re-generate a new loot
        /// <summary>
        /// Worked out once at creation from the neighbouring layout cells.
        /// </summary>
        public RoomEdge Edge;
        /// <summary>
        /// Door positions picked by extreme coordinate in InitialiseState; zero when the room has
        /// no doors.
        /// </summary>
        public Vector2 NorthDoorSpawn, EastDoorSpawn, SouthDoorSpawn, WestDoorSpawn;
        public bool IsSecretRoom;
        public bool HasDogStatue;
    }
}
