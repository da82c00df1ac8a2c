namespace DungeonsOfLoot.Enums
{
    /// <summary>
    /// An enum that represents the possible moods that NPC's have
    /// </summary>
    public enum MoodType
    {
        /// <summary>
        /// None is 0, so an unset mood reads as None.
        /// </summary>
        None,
        Sad,
        Depressed
    }
}
