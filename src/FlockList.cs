/*
 * Keeps the server's record of player groups: a FlockList maps each group's serial to a Flock, and
 * each Flock holds its members, their colour slots and its name and password. AddFlock only
 * creates and registers the group, so the caller adds each player, the creator included, through
 * AddMember, which also writes the group's name, serial and member entry into the player's info.
 * When a player leaves, ExitPlayer removes them and frees their colour slot. It then deletes the
 * group if it is empty, or re-elects a master if the player who left was the master.
 */
using System.Text;
using System.Collections.Generic;
using Util;
using Rallaren;
using UnityEngine;

public class FlockMember
{
    public int playerSerial;
    public int playerLevel;
    public int playerSkinIndex;
    public PlayerInfo playerInfo;

    // first come, first serve.
    public int colorIndex;
}
public class Flock
{
    public PlayerAnimalType animalType;
    public int serial;
    public List<FlockMember> members = new List<FlockMember>();
    public string name;
    public string password;
    
    /// <summary>
    /// One flag per entry of Constants.flockMemberColors, where true means a member holds that
    /// colour.
    /// </summary>
    public bool[] colorUseMap = new bool[Constants.flockMemberColors.Length];

    public void AddMember(PlayerInfo playerInfo)
    {
        // Takes the lowest free slot: with slots 0 and 2 in use, a new member gets 1. When every
        // slot is taken, this stays 0 and no slot is marked.
        int colorIndex = 0;

        for(int i = 0; i < this.colorUseMap.Length; ++i)
        {
            if(!this.colorUseMap[i])
            {
                this.colorUseMap[i] = true;
                colorIndex = i;
                break;
            }
        }
        
        var flockMember = new FlockMember()
        {
            playerSerial = playerInfo.serial,
            playerLevel = playerInfo.level,
            playerSkinIndex = playerInfo.skinIndex,
            playerInfo = playerInfo,
            colorIndex = colorIndex
        };

        members.Add(flockMember);

        // 플레이어 정보에 무리 정보 등록
        playerInfo.NetworkflockName = name;
        playerInfo.NetworkflockSerial = serial;
        playerInfo.flockMember = flockMember;
    }

    /// <summary>
    /// Frees the member's colour slot so the next AddMember can reuse it. The player's own flock
    /// fields are left as they are, and an unknown serial does nothing.
    /// </summary>
    public void RemoveMember(int playerSerial)
    {
        int toBeRemoved = members.FindIndex(member => member.playerSerial == playerSerial);
        if (toBeRemoved >= 0)
        {
            // colorMap freeing
            this.colorUseMap[members[toBeRemoved].colorIndex] = false;

            // member removal
            members.RemoveAt(toBeRemoved);
        }
    }

    //일단 레벨이 가장 높은 사람이 무리장이 되도록
    public void ElectMaster()
    {
        if (members.Count <= 0)
            return;

        // Because the comparison is strictly greater, the earliest member wins a tie: levels 3, 5,
        // 5 elect index 1. If no level is above 0, index 0 is elected.
        int highestPlayerLevel = 0;
        int masterIndex = 0;
        int memberCount = members.Count;
        for (int i = 0; i < memberCount; i++)
        {
            //레벨이 가장 높다면
            if (members[i].playerLevel > highestPlayerLevel)
            {
                highestPlayerLevel = members[i].playerLevel;
                masterIndex = i;
            }

            //해당 플레이어는 무조건 일반으로 설정
            members[i].playerInfo.NetworkisFlockMaster = false;
        }

        members[masterIndex].playerInfo.NetworkisFlockMaster = true;
    }

    public int GetMasterPlayerSerial()
    {
        int count = members.Count;

        for (int i = 0; i < count; i++)
        {
            FlockMember member = members[i];
            if (member.playerInfo.isFlockMaster)
                return member.playerSerial;
        }

        // 0 is returned when no member is marked as master.
        return 0;
    }
}
public class FlockList
{
    public Dictionary<int, Flock> flocks = new Dictionary<int, Flock>();

    /// <summary>
    /// masterPlayer only supplies the animal type and is not added as a member. Dictionary.Add
    /// throws if the generated serial is already a key.
    /// </summary>
    public Flock AddFlock(string flockName, string flockPassword, PlayerInfo masterPlayer)
    {
        var newFlock = new Flock()
        {
            animalType = masterPlayer.animalType,
            serial = SerialGenerator.Get().Next(),
            name = flockName,
            password = flockPassword
        };
        flocks.Add(newFlock.serial, newFlock);
        return newFlock;
    }

    public void RemoveFlock(int flockSerial)
    {
        flocks.Remove(flockSerial);
    }

    public Flock FindFlock(int flockSerial)
    {
        Flock flock = null;
        // Leaves flock null when the serial is not a key, so callers get null for unknown groups.
        flocks.TryGetValue(flockSerial, out flock);
        return flock;
    }

    public void ExitPlayer(PlayerInfo player)
    {
        Flock flock = FindFlock(player.flockSerial);
        if (flock == null)
        {
            var logBuilder = new StringBuilder();
            logBuilder.Append("not found flock. flockSerial = ").Append(player.flockSerial.ToString());
            Debug.LogError(logBuilder.ToString());
            return;
        }

        flock.RemoveMember(player.serial);
        if (flock.members.Count <= 0)
        {
            // 비었으니 해체.
            RemoveFlock(flock.serial);
        }
        else
        {
            // The leaving player's flag is still set, because ElectMaster only updates the members
            // that remain.
            if(player.isFlockMaster)
            {
                // 무리장 재선출
                flock.ElectMaster();
                GameMode gameMode = Get.GameModeOnServer();
                gameMode.SendMemberList(player);
            }
        }
    }
}
