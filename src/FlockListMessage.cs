/*
 * Builds the flock list a client is offered for one animal type. FillFromFlocks first counts the
 * flocks of that type so the array has exactly that size. It then fills one FlockInfo per matching
 * flock, with the member arrays indexed together and the master placed first.
 */
using UnityEngine.Networking;
using Rallaren;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Summary of one flock; the member levels, skin indices and skill strings all use the same index
/// for the same member.
/// </summary>
public class FlockInfo
{
    public int serial;
    public string name;
    public bool isPrivate;
    public int[] memberLevels;
    public int[] memberSkinIndices;
    public string[] memberSkillTypes;
}

public class FlockListMessage : MessageBase
{
    public FlockInfo[] flockInfos;

    /// <summary>
    /// When no flock has the target type, flockInfos is left unset, which is null on a fresh
    /// message.
    /// </summary>
    public void FillFromFlocks(Dictionary<int, Flock> flocks, PlayerAnimalType targetType)
    {
        int targetTypeFlockCnt = 0;
        foreach (KeyValuePair<int, Flock> pair in flocks)
        {
            var f = pair.Value;
            if (f.animalType == targetType)
            {
                ++targetTypeFlockCnt;
            }
        }

        if (targetTypeFlockCnt <= 0)
            return;

        flockInfos = new FlockInfo[targetTypeFlockCnt];

        int flockInfoIndex = 0;
        int masterIndex = 0;
        foreach (KeyValuePair<int, Flock> pair in flocks)
        {
            var f = pair.Value;
            if (f.animalType != targetType)
                continue;

            int mCnt = f.members.Count;
            var fi = new FlockInfo();
            fi.serial = f.serial;
            fi.name = f.name;
            // A flock counts as private when its password has any characters.
            fi.isPrivate = f.password.Length > 0;
            fi.memberLevels = new int[mCnt];
            fi.memberSkinIndices = new int[mCnt];
            fi.memberSkillTypes = new string[mCnt];

            // The master always takes slot 0, and the other members fill slots from 1 in list
            // order. Members [A, M, B] with M as master give M at 0, A at 1 and B at 2.
            int memberOffsetIndex = 1;
            for (int j = 0; j < mCnt; ++j)
            {
                var m = f.members[j];

                // Each skill id is followed by a comma, so skills 3 and 5 become "3,5,", and a
                // member with no skills gets an empty string.
                StringBuilder sb = new StringBuilder();
                int skillCount = m.playerInfo.skillTypes.Count;
                for (int i = 0; i < skillCount; ++i)
                {
                    sb.Append(m.playerInfo.skillTypes[i]).Append(',');
                }

                if (m.playerInfo.isFlockMaster)
                {
                    fi.memberLevels[masterIndex] = m.playerLevel;
                    fi.memberSkinIndices[masterIndex] = m.playerSkinIndex;
                    fi.memberSkillTypes[masterIndex] = sb.ToString();
                }                
                else
                {
                    fi.memberLevels[memberOffsetIndex] = m.playerLevel;
                    fi.memberSkinIndices[memberOffsetIndex] = m.playerSkinIndex;
                    fi.memberSkillTypes[memberOffsetIndex] = sb.ToString();
                    ++memberOffsetIndex;
                }                
            }
            flockInfos[flockInfoIndex++] = fi;
        }
    }
}
