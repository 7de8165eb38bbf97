/*
 * Ping payload that the server relays unchanged to each connected member of the sender's flock.
 */
using UnityEngine.Networking;
using UnityEngine;
using Rallaren;

public partial class PingMessage : MessageBase
{
    public PingType pingType;
    public int targetSerial;
    public GameObject sendPlayer;
    public GameObject target;
    public Vector3 pingPosition;
}
