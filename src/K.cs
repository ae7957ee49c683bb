/*
 * Shared constants: the grid width, service identifiers, and the string names used for tags and
 * layers.
 */
using UnityEngine;

public class K
{
    public static string GAMEID = "YOUR_GAME_ID";
    /// <summary>
    /// Sets both grid dimensions, and the background, the borders and the enemy tile lookups all
    /// depend on it.
    /// </summary>
    public static int columnCount = 5;

    public static string LeaderboardHighScore = "YOUR_LEADERBOARD_HIGH_SCORE_ID";
    public static string LeaderboardHighBlocks = "YOUR_LEADERBOARD_HIGH_BLOCKS_ID";

    public static class Tag {
        public static string Player = "Player";
        public static string Border = "Border";
        public static string Enemy = "Enemy";
    }

    public static class Layer {
        public static string Player = "Player";
        public static string Border = "Border";
        public static string Enemy = "Enemy";
    }
}
