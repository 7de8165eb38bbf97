/*
 * Holds one ranking row built from a player, and a message carrying the top rows, the receiver's
 * own row, and world player and flock counts.
 */
using UnityEngine.Networking;
using UnityEngine;
using Rallaren;
using System.Globalization;

public class RankInfo
{
    public int rank;
    public PlayerAnimalType animalType;
    public int level;
    public string name;
    public string score;

    public void Set(int rank_, PlayerInfo playerInfo)
    {
        rank = rank_;
        animalType = playerInfo.animalType;
        level = playerInfo.level;
        name = playerInfo.nickName;
        // The total score is stored preformatted with the invariant culture, so the text is the
        // same whatever the locale.
        score = playerInfo.scoreInfo.GetTotal().ToString(StringConstants.ScoreFormat, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Resets a row to defaults, using empty strings rather than null.
    /// </summary>
    public void Clear()
    {
        rank = 0;
        animalType = PlayerAnimalType.Tiger;
        level = 0;
        name = string.Empty;
        score = string.Empty;
    }
}

public class RanksAndWorldInfoMessage : MessageBase
{
    public RankInfo[] top5Ranks;
    public RankInfo myRank;
    public int playerCount;
    public int flockCount;
}
