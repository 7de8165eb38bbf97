/*
 * Defines the payloads clients send to the server, each read by its matching handler through
 * ReadMessage; handlers for NPC hits, NPC triggers and forced transform sends return early when a
 * GameObject field is null.
 */
using Rallaren;
using UnityEngine;
using UnityEngine.Networking;

public class GameConnectedMessage : MessageBase
{
    public string playerSessionId;
}

public class GetFlockList : MessageBase
{
    public PlayerAnimalType animalType;
}

public class StartFlockMasterMessage : MessageBase
{
    public PlayerAnimalType animalType;
    public string nickName;
    public int skinIndex;
    public string flockName;
    public string flockPassword;
    public int[] skillTypes;
}

public class StartFlockMemberMessage : MessageBase
{
    public PlayerAnimalType animalType;
    public string nickName;
    public int skinIndex;
    /// <summary>
    /// Serial of the flock to join; it must name an existing flock whose password matches
    /// flockPassword.
    /// </summary>
    public int selectedFlockSerial;
    /// <summary>
    /// Chooses an NPC flock start: up to 10 Rabbit, up to 20 Deer, up to 30 Fox.
    /// </summary>
    public int startLevel;
    public int[] skillTypes;
    public string flockPassword;
}

public partial class NpcToPlayerHitMessage : MessageBase
{
    public GameObject attacker;
    public GameObject defender;
}

public partial class NpcOnTriggerMessage : MessageBase
{
    public GameObject npc;
    public int hash;
}

public class GetMemberListMessage : MessageBase
{
}

public partial class ForceSendTransformMessage : MessageBase
{
    public GameObject animal;
}
