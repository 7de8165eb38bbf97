using UnityEngine.Networking;
using UnityEngine;
using Rallaren;

public partial class PingMessage : MessageBase
{
    public PingType pingType;
    public int targetSerial;
}
