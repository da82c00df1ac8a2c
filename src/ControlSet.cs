/*
 * Asset holding one sprite per named input, from the movement directions to the Dog and Dig
 * actions, for a single DisplayInputType, with Controller marking controller sets.
 */
using DungeonsOfLoot.Entities.General;
using UnityEngine;
[CreateAssetMenu(menuName = "Dungeon of Loot/Control Set")]
public class ControlSet : ScriptableObject
{
    public DisplayInputType DeviceType;
    public bool Controller;
    public Sprite Up;
    public Sprite Down;
    public Sprite Left;
    public Sprite Right;
    public Sprite Pause;
    public Sprite Select;
    public Sprite Back;
    public Sprite DogPetHead;
    public Sprite DogScratchEars;
    public Sprite DogScratchChin;
    public Sprite DigDoNothing;
}
