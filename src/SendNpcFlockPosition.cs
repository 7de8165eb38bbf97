/*
 * Payloads listing each NPC animal type's flock position, plus the golden rabbit flock position.
 */
using System;
using UnityEngine.Networking;
using UnityEngine;
using Rallaren;

[Serializable]
public partial class NpcFlockInfo : MessageBase
{
    public NpcAnimalType animalType;
    public Vector3 flockPosition;
}

[Serializable]
public partial class NpcFlockPositionMessage : MessageBase
{
    public NpcFlockInfo[] flockInfos;
    public Vector3 goldenRabbitFlockPosition;
}
