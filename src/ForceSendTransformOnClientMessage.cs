/*
 * Empty payload that tells an owning client to send its transform now.
 */
using UnityEngine.Networking;
using UnityEngine;

public class ForceSendTransformOnClientMessage : MessageBase
{

}
