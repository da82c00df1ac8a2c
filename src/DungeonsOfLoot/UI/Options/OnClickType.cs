/*
 * Four click behaviours for options: Toggle, Increment, Double and Blank.
 */
namespace DungeonsOfLoot.UI.Options
{
    public enum OnClickType
    {
        Toggle,
        Increment,
        Double,
        Blank,
    }
}
