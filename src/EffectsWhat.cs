/// <summary>
/// Four targets an effect can act on, from loot spawns to emptiness spread.
/// </summary>
public enum EffectsWhat
{
    LootSpawns,
    PlayerSpeed,
    DungeonShifting,
    EmptinessSpread,
}
