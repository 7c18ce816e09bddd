/*
 * Static game constants shared by every caller: layer indices, camp limits and purchase prices,
 * reward tables, level caps and the two army colours.
 */
using UnityEngine;

public class BaseData : ScriptableObject{
    /// <summary>
    /// Resolved once, when the class is first touched. NameToLayer returns -1 if no layer with that
    /// name exists.
    /// </summary>
    public static int Layer_A = LayerMask.NameToLayer("A");
    public static int Layer_B = LayerMask.NameToLayer("B");

    public static byte[][] USA_CAMP_LIMIT = new byte[][]{
                new byte[] { 4, 4, 4, 4, 4, 4 },
                new byte[] { 3, 3, 5, 5, 5, 5 },
                new byte[] { 2, 4, 4, 6, 6, 2 },
                new byte[] { 4, 6, 6, 4, 2, 2 },
                new byte[] { 2, 4, 4, 6, 6, 2 },
                new byte[] { 5, 4, 1, 4, 6, 4 },
            };

    public static int[] CAMP_BUY_PRICE = new int[] { 0, 10000, 10000, 1000, 1000, 1000 };

    public static byte PLAYER_MAX_LEVEL = 30;
    /// <summary>
    /// Each array has eight entries, the same count as MAX_GAME_LEVEL. The arrays are public and
    /// mutable, so any write changes them for every reader.
    /// </summary>
    public static int[] GAME_SUCCESS_SILVER_ADD = new int[] { 500, 600, 700, 800, 900, 1000, 1100, 1200 };
    public static int[] GAME_SUCCESS_EXP_ADD = new int[] { 500, 600, 700, 800, 900, 1000, 1100, 1200 };

    /// <summary>
    /// Channel bytes are divided by 255 because Color takes floats from 0 to 1.
    /// </summary>
    public static Color blueArmyColor = new Color(40.0f / 255, 120.0f / 255, 240.0f / 255);
    public static Color redArmyColor = new Color(155.0f / 255, 0.0f / 255, 0.0f / 255);

    public static byte MAX_GAME_LEVEL = 8;
    public static byte MAX_ARMY_UNIT = 12;
    public static byte MAX_CAMP_LEVEL = 5;
    public static byte MAX_UNIT_LEVEL = 10;
}
