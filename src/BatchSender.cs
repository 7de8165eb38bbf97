/*
 * Queues transform states and animation messages per connection on the server, then sends each
 * ready connection one batched transform message and one combined animation message, at most about
 * twelve times a second. Nothing is queued or sent until isActive is true, and Update must be
 * called repeatedly for queued data to go out. After every flush all queues are cleared, so data
 * for a connection that was not ready at that moment is dropped rather than kept. Callers reach
 * the object through the shared static instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


// 보내야 할 다량의 메시지를 전송 시간마다 한꺼번에 보내기 위한 객체
public class BatchSender
{
  // 일정 간격마다 쌓인 메시지를 한번에 보내기 위한 간격. 초 단위
  float sendRate = 1.0f / 12; 

  // 마지막으로 쌓인 메시지를 보낸 시간
  DateTime lastSendTime = DateTime.Now;
  
  int transformNetworkChannel = 1;  
  int animationNetworkChannel = 1;

  /// <summary>
  /// While this is false, the Add methods discard their input and Update does nothing.
  /// </summary>
  public bool isActive = false;

  /// <summary>
  /// Each dictionary maps a connection id to the messages queued for it since the last flush, in
  /// arrival order.
  /// </summary>
  Dictionary<int, List<Smooth.NetworkState> > smoothStates = new Dictionary<int, List<Smooth.NetworkState> >();
  Dictionary<int, List<AnimationMessage> > animationMessages = new Dictionary<int, List<AnimationMessage> >();
  Dictionary<int, List<AnimationParametersMessage> > animationParamMessages = new Dictionary<int, List<AnimationParametersMessage> >();
  Dictionary<int, List<AnimationTriggerMessage> > animationTriggerMessages = new Dictionary<int, List<AnimationTriggerMessage> >();

  public static BatchSender instance = new BatchSender();

  /// <summary>
  /// The first message for a connection creates its list and later ones append to it; duplicates
  /// are kept as separate entries, as in the three Add methods below.
  /// </summary>
  public void AddSmoothState(int connId, Smooth.NetworkState state)
  {
    if(false == isActive)
      return;

    List<Smooth.NetworkState> list = null;
    if(false == smoothStates.TryGetValue(connId, out list))
    {
      list = new List<Smooth.NetworkState>();
      list.Add(state);
      smoothStates[connId] = list;
    }
    else
    {
      list.Add(state);
    }
  }

  public void AddAnimationMessage(int connId, AnimationMessage message)
  {
    if(false == isActive)
      return;

    List<AnimationMessage> list = null;
    if(false == animationMessages.TryGetValue(connId, out list))
    {
      list = new List<AnimationMessage>();
      list.Add(message);
      animationMessages[connId] = list;
    }
    else
    {
      list.Add(message);
    }
  }

  public void AddAnimationParamMessage(int connId, AnimationParametersMessage message)
  {
    if(false == isActive)
      return;

    List<AnimationParametersMessage> list = null;
    if(false == animationParamMessages.TryGetValue(connId, out list))
    {
      list = new List<AnimationParametersMessage>();
      list.Add(message);
      animationParamMessages[connId] = list;
    }
    else
    {
      list.Add(message);
    }
  }

  public void AddAnimationTriggerMessage(int connId, AnimationTriggerMessage message)
  {
    if(false == isActive)
      return;

    List<AnimationTriggerMessage> list = null;
    if(false == animationTriggerMessages.TryGetValue(connId, out list))
    {
      list = new List<AnimationTriggerMessage>();
      list.Add(message);
      animationTriggerMessages[connId] = list;
    }
    else
    {
      list.Add(message);
    }
  }

  public void Update()
  {
    // 활성화 되지 않았으면 보류
    if(false == isActive)
      return;

    DateTime now = DateTime.Now;

    // 마지막 전송 이후로 아직 후료시간이 안지났으면, 계속 모은다.
    double elapsedTime = (now - lastSendTime).TotalSeconds;
    // With sendRate at about 0.083 s, a call 0.05 s after the last send returns and keeps
    // collecting, while a call at 0.09 s flushes.
    if(sendRate > elapsedTime)
      return;
    
    var connections = NetworkServer.connections;
    int count = connections.Count;
        
    List<Smooth.NetworkState> smoothStateList = null;
    // One message object of each kind is reused for every connection; its array fields are
    // replaced or set to null per connection before each send, so nothing from the previous
    // connection is sent again.
    Smooth.NetworkStateList sendSmoothStates = new Smooth.NetworkStateList();

    List<AnimationMessage> animMessageList = null;
    List<AnimationParametersMessage> animParamList = null;
    List<AnimationTriggerMessage> animTriggerList = null;
    AnimationListMessage sendAnimMessage = new AnimationListMessage();

    for(int i = 0 ; i<count ; i++)
    {
      NetworkConnection connection = connections[i];
      if( null == connection || false == connection.isReady)
        continue;

      int id = connection.connectionId;
      // TryGetValue overwrites smoothStateList on each lookup, so no list from a previous connection
      // is used.
      if(smoothStates.TryGetValue(id, out smoothStateList))
      {      
        int smoothCount = smoothStateList.Count;
        if (smoothCount > 0)
        {
          sendSmoothStates.states = new Smooth.NetworkState[smoothCount];
          for (int j = 0; j < smoothCount; j++)
          {
            sendSmoothStates.states[j] = smoothStateList[j];
          }

          connection.SendByChannel (Smooth.MsgType.SmoothSyncFromServerToBatch, sendSmoothStates, transformNetworkChannel);
        }
      }

      // TryGetValue sets the out variable to null when the id has no entry, which lets the null
      // checks below decide per connection whether to send.
      animationMessages.TryGetValue(id, out animMessageList);
      animationParamMessages.TryGetValue(id, out animParamList);
      animationTriggerMessages.TryGetValue(id, out animTriggerList);

      // An animation message is sent when any of the three lists exists, even if all of them are
      // empty, with each empty or absent list sent as a null field.
      if(null != animMessageList || null != animParamList || null != animTriggerList)
      {
        if(null == animMessageList)
          sendAnimMessage.animations = null;
        else
        {
          int animcount = animMessageList.Count;
          if(animcount <= 0)
            sendAnimMessage.animations = null;
          else
          {
            sendAnimMessage.animations = new AnimationMessage[animcount];
            for(int j = 0 ;j<animcount ; j++)
              sendAnimMessage.animations[j] = animMessageList[j];
          }
        }

        if(null == animParamList)
          sendAnimMessage.parameters = null;
        else
        {
          int paramcount = animParamList.Count;
          if(paramcount <= 0)
            sendAnimMessage.parameters = null;
          else
          {
            sendAnimMessage.parameters = new AnimationParametersMessage[paramcount];
            for(int j = 0 ;j<paramcount ; j++)
              sendAnimMessage.parameters[j] = animParamList[j];
          }
        }

        if(null == animTriggerList)
          sendAnimMessage.triggers = null;
        else
        {
          int tcount = animTriggerList.Count;
          if(tcount <= 0)
            sendAnimMessage.triggers = null;
          else
          {
            sendAnimMessage.triggers = new AnimationTriggerMessage[tcount];
            for(int j = 0 ;j<tcount ; j++)
              sendAnimMessage.triggers[j] = animTriggerList[j];
          }
        }

        connection.SendByChannel (59, sendAnimMessage, animationNetworkChannel);
      }
    }
    smoothStates.Clear();
    animationMessages.Clear();
    animationParamMessages.Clear();
    animationTriggerMessages.Clear();

    // The next interval is measured from this flush rather than from the previous target time, so
    // a late Update shifts every later batch as well.
    lastSendTime = now;
  }
}
