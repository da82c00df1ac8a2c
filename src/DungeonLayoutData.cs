/*
 * Turns a layout texture into a grid of section numbers from 0 to 12, matched by pixel colour, and
 * then into a grid of minimap states. Grids are indexed [x, z], with x over the texture width and
 * z over its height, matching the GetPixel coordinates. A null Layout gives 0 by 0 grids.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Dungeon of Loot/Dungeon Layout Data")]
public class DungeonLayoutData : ScriptableObject {
    public Texture2D Layout;

    public int XSize => Layout == null ? 0 : Layout.width;

    public int YSize => Layout == null ? 0 : Layout.height;

    public int[,] LayoutToSectionNumber()
    {
        int[,] sections = new int[XSize, YSize];
        
        for (int x = 0; x < XSize; x++) {
            for (int z = 0; z < YSize; z++) {
                sections[x, z] = ColorToSectionNumber(Layout.GetPixel(x, z));
            }
        }

        return sections;
    }

    int ColorToSectionNumber (Color c)
    {
        // Rounding to hundredths absorbs small colour drift, so a pixel read as (0.998, 0.502,
        // 0.497) becomes (1, 0.5, 0.5), matches roomRed and gives 9. Alpha is kept as read, and
        // Color.Equals compares it too, so the named colours only match pixels with alpha exactly
        // 1.
        c = new Color (RoundToHundredths(c.r), RoundToHundredths(c.g), RoundToHundredths(c.b), c.a);
        // Mathf.Round sends 0.5 to the even number 0, so only channels above 0.5 become 1, and
        // cNum always has alpha 1. Any pixel whose three channels all exceed 0.5, such as (0.6,
        // 0.7, 0.9), is treated as white and returns 1, whatever its alpha.
        var cNum = new Color(Mathf.Round(c.r), Mathf.Round(c.g), Mathf.Round(c.b));
        
        var wallGrey = new Color(0.25f, 0.25f, 0.25f, 1f);
        
        // Rooms
        var roomRed = new Color(1f, 0.5f, 0.5f, 1f);
        var roomBlue = new Color(0.5f, 0.5f, 1f, 1f);
        var roomGreen = new Color(0.5f, 1f, 0.5f, 1f);

        var secretYellow = new Color(1f, 1f, 0f, 1f);
        
        
        
        if(c.Equals(Color.white) || cNum.Equals(Color.white))     return 1;
        else if(c.Equals(Color.cyan))                   return 2;
        else if(c.Equals(Color.green))                  return 3;
        else if(c.Equals(Color.magenta))                return 4;
        else if(c.Equals(Color.red))                    return 5;
        else if(c.Equals(Color.blue))                   return 6;
        else if(c.Equals(Color.grey))                   return 7;

        else if(c.Equals(wallGrey))                     return 8;
        else if(c.Equals(roomRed))                      return 9;
        else if(c.Equals(roomBlue))                     return 10;
        else if(c.Equals(secretYellow))                 return 11;
        else if(c.Equals(roomGreen))                    return 12;

        else                                            return 0;
    }

    public MiniMapState[,] ToMinimapState()
    {
        MiniMapState[,] states = new MiniMapState[XSize, YSize];
        var sections = LayoutToSectionNumber();

        for (int x = 0; x < XSize; x++) {
            for (int z = 0; z < YSize; z++) {

                // Section 12 (roomGreen) marks the end, 0 stays empty and 1 to 11 all start
                // unexplored; together these cover every value ColorToSectionNumber returns.
                switch(sections[x, z])
                {
                    case 0:
                        states[x, z] = MiniMapState.Empty;
                        break;
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                        states[x, z] = MiniMapState.Unexplored;
                        break;
                    case 12:
                        states[x, z] = MiniMapState.End;
                        break;          
                }
            }
        }

        return states;
    }
    /// <summary>
    /// Example: 0.254 becomes 25.4, rounds to 25 and returns 0.25.
    /// </summary>
    internal static float RoundToHundredths(float number) => Mathf.Round(number * 100f) / 100f;
}
