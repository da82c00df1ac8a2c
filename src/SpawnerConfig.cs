/*
 * Paces spawning: each ProgressSpawn call is a step that may raise a pending spawn flag and grow
 * AmountToSpawn, and ShouldSpawn consumes that flag. Nothing happens until Initialise enables it.
 */
using UnityEngine;
using Random = UnityEngine.Random;

[CreateAssetMenu(menuName = "Dungeon of Loot/Spawner Config")]
public class SpawnerConfig : ScriptableObject
{
    [SerializeField] int _maxSpawnSteps;
    [SerializeField] int _baseDifficulty;
    [SerializeField] bool _autoMode = false;

    int _spawns = 0;
    int _spawnSteps = 0;
    bool _shouldSpawn = false;

    [SerializeField] int _maxAmountToSpawn = 0;
    [SerializeField] int _maxAmountToSpawnIncreaseSteps;
    int _amountToSpawnIncreaseSteps = 0;

    bool _enabled = false;

    public int AmountToSpawn { get; private set; }

    public void Initialise(int baseDifficulty, bool autoMode, bool spawningEnabled)
    {
        _baseDifficulty = baseDifficulty;
        _autoMode = autoMode;
        AmountToSpawn = 1;
        _enabled = spawningEnabled;
    }

    public void ProgressSpawn()
    {
        if (!_enabled)
            return;

        _spawnSteps++;

        if(_maxAmountToSpawn > AmountToSpawn)
            _amountToSpawnIncreaseSteps++;

        // Example: _maxSpawnSteps 10 and _baseDifficulty 2 set the threshold at 8, so the flag
        // rises on the 9th step and the step count restarts.
        if (_spawnSteps > _maxSpawnSteps - _spawns - _baseDifficulty)
        {
            _spawnSteps = 0;
            _shouldSpawn = true;
        }

        // The counter only climbs while AmountToSpawn is below _maxAmountToSpawn, so with
        // _maxAmountToSpawnIncreaseSteps 3 the amount grows by one every 4 steps until it reaches
        // that maximum.
        if(_amountToSpawnIncreaseSteps > _maxAmountToSpawnIncreaseSteps)
        {
            AmountToSpawn++;
            _amountToSpawnIncreaseSteps = 0;
        }
    }

    public bool ShouldSpawn()
    {
        bool shouldSpawn = false;
        if (!_enabled)
            return false;
        if (_shouldSpawn)
        {
            shouldSpawn = true;
            _shouldSpawn = false;
            // In auto mode each consumed spawn lowers the threshold by 2, e.g. from 8 to 6, so
            // spawns come sooner.
            if (_autoMode)
            {
                _maxSpawnSteps--;
                _baseDifficulty++;
            }
        }

        return shouldSpawn;
    }
}
