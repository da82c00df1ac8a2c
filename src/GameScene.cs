/// <summary>
/// Build indexes of the scenes that are loaded by name.
/// </summary>
public enum GameScene
{
    LevelsScene = 1,
}
