namespace Smooth
{
  using UnityEngine;
  using UnityEngine.Networking;
  using System.Collections.Generic;

  public class NetworkStateList : MessageBase
  {
    public NetworkState[] states;

    public NetworkStateList()
    {
    }

    /// <summary>
    /// Only states whose SmoothSync is enabled and whose object is active are written, and the
    /// count written is the filtered count, not states.Length.
    /// </summary>
    public override void Serialize (NetworkWriter writer)
    {
      if(null == states || states.Length <= 0)
      {
        writer.WritePackedUInt32(0);
        return;
      }
      
      int count = states.Length;
      
      List<NetworkState> validList = new List<NetworkState>();
      for(int i = 0; i<count; i++)
      {
        NetworkState state = states[i];
        if (state == null)
          continue;
        if(null == state.smoothSync || false == state.smoothSync.enabled)
          continue;                
        GameObject go = state.smoothSync.gameObject;
        if(null == go || false == go.activeSelf)
          continue;

        validList.Add(state);
      }
      int validCount = validList.Count;
      writer.WritePackedUInt32((uint)validCount);

      for (int i = 0; i < validCount; i++)
      {
        NetworkState state = validList[i];
        
        // Per entry a flag byte comes before the state: bit 0 means position is included and bit 1
        // means rotation is included.
        bool sendPos = false;
        bool sendRot = false;
        if (state.smoothSync.hasAuthority)
        {
          // 객체 주인이 종종 패킷발생을 무시해서(정확한 이유는 모르겠음) 살펴보니 객체 주인은
          // 발생여부를 스스로 판단하고 있더라 그래서 그냥 서버에 전달되어온 결과로 판단하지 않고 객체주인이 스스로 판단하는 방식으로 변경
          sendPos = state.smoothSync.sendPosition;
          sendRot = state.smoothSync.sendRotation;
        }
        else
        {
          // Objects this side does not own use the relay decision the server stored on the state.
          sendPos = state.state.serverShouldRelayPosition;
          sendRot = state.state.serverShouldRelayRotation;
        }
      

        byte flag = 0;
        if(sendPos)
          flag |= (byte)(1 << 0);
        // Rotation is never flagged when syncRotation is NONE, even if a send was requested.
        if(state.smoothSync.syncRotation != SyncMode.NONE && sendRot)
          flag |= (byte)(1 << 1);

        writer.Write(flag);

        state.Serialize (writer);        
      }
    }

    public override void Deserialize (NetworkReader reader)
    {
      states = null;
      
      int count = (int)reader.ReadPackedUInt32();
      if(count <= 0)
        return;

      // 각 항목은 최소 1바이트(flag)를 차지하므로 남은 데이터보다 많은 개수는 받을 수 없다.
      long remaining = (long)reader.Length - (long)reader.Position;
      // This only rejects counts larger than the remaining bytes, since each entry needs at least
      // its flag byte.
      if(count > remaining)
        return;
            
      states = new NetworkState[count];

      for(int i = 0 ; i<count ; i++)
      {      
        byte flag = reader.ReadByte();
        bool isPos = (flag & (1 << 0)) == 1 << 0;
        bool isRot = (flag & (1 << 1)) == 1 << 1;

        NetworkState state = new NetworkState ();
        state.Deserialize (reader);

        // 아직 존재하지 않는 객체. 보통 레디상태에서 처리되기는 하지만, 씬에 기본적으로 배치된 객체 및 서버상에서 동적으로 추가된 객체가 이에 해당할 수 있다.        
        if(null == state.smoothSync)          
        {
          // For unknown objects the position and rotation payload is skipped by reading it, so
          // later entries stay aligned; that layout must match NetworkState.Deserialize.
          if(isPos)
          {
            reader.ReadSingle();
            reader.ReadSingle();
            reader.ReadSingle();
          }

          if(isRot)
          {
            reader.ReadUInt16();
          }          
          // Null entries stay in the array, so consumers must skip them.
          states[i] = null;
        }
        else
        {
          states[i] = state;
        }
      }
    }
  }
}
