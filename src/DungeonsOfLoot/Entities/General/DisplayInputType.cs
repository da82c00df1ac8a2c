namespace DungeonsOfLoot.Entities.General
{
    /// <summary>
    /// Enum used to determine what input type to display
    /// </summary>
    public enum DisplayInputType
    {
        /// <summary>
        /// Keyboard is 0 and the default; the other names mirror Input System layouts.
        /// </summary>
        Keyboard,
        DualShock4GamepadHID,
        XInputControllerWindows,
    }
}
