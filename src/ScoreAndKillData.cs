/*
 * Server-to-client payloads for score changes, a player's death, attack links listing target
 * player serials, and kill log entries with the defender's position.
 */
using UnityEngine.Networking;
using UnityEngine;
using Rallaren;

public class ChangeScoreMessage : MessageBase
{
    public ScoreType type;
    public int score;
}

public class PlayerDeadInfoMessage : MessageBase
{
    public AnimalKillInfo killInfo;
}

public class AttackLinkMessage : MessageBase
{
    public int[] targetPlayerSerials;
}

public partial class KillLogMessage : MessageBase
{
    public int attackerSerial;
    public int attackerLevel;
    public string attackerName;
    public int defenderLevel;
    public string defenderName;
    public Vector3 defenderPosition;
}
