/*
 * Four directions a transition can take: up, down, left and right.
 */
namespace DungeonsOfLoot.Entities.Gameplay
{
    public enum TransitionDirection
    {
        Up,
        Down,
        Left,
        Right,
    }

}
