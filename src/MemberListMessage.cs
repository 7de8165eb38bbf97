/*
 * Builds the member list sent to clients by copying each flock member's player object and color
 * index.
 */
using UnityEngine.Networking;
using UnityEngine;

public class MemberListMessage : MessageBase
{
    public MemberInfo[] members;

    public void FillFromFlock(Flock flock)
    {
        int mCount = flock.members.Count;
        members = new MemberInfo[mCount];

        // The master goes to index 0, and other members fill indexes from 1 in flock order, so the
        // first entry is the master.
        int masterOffset = 0;
        int normalOffset = 1;
        for (int i = 0; i < mCount; ++i)
        {
            var m = flock.members[i];
            MemberInfo mi = new MemberInfo();
            mi.player = m.playerInfo.gameObject;
            mi.colorIndex = m.colorIndex;

            if (m.playerInfo.isFlockMaster)
            {
                members[masterOffset] = mi;
            }
            else
            {
                members[normalOffset] = mi;
                ++normalOffset;
            }
        }
    }
}
