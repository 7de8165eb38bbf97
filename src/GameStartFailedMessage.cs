/*
 * Carries the reason a client's flock join failed; None means no failure was found.
 */
using UnityEngine.Networking;
using Rallaren;

public class GameStartFailedMessage : MessageBase
{
    public enum FailType
    {
        None = 0,
        NotExistFlock,
        FullFlock,
        MasterNotFound,
        SpeedHack,
        PasswordNotMatch
    }
    public FailType failType;
}
