/*
 * Payload carrying the GameObject of a member that disconnected.
 */
using UnityEngine.Networking;
using UnityEngine;

public partial class MemberDisconnectedMessage : MessageBase
{
    public GameObject member;
}
