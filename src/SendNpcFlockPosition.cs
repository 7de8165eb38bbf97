using System;
using UnityEngine.Networking;
using UnityEngine;
using Rallaren;

[Serializable]
public partial class NpcFlockInfo : MessageBase
{
    public NpcAnimalType animalType;
}

[Serializable]
public partial class NpcFlockPositionMessage : MessageBase
{
    public NpcFlockInfo[] flockInfos;
}
