/*
 * Holds one snapshot of a synchronised object: position, rotation, scale, velocities and owner
 * timestamp, plus flags the server reads to decide what to relay. A snapshot can be copied,
 * captured from a SmoothSync component, or blended between two others with Lerp.
 */
namespace Smooth
{
  using UnityEngine;

  #region definition
  public partial class State
  {
    public int ownerTimestamp;

    public Quaternion rotation;

    public bool serverShouldRelayPosition;

    public bool serverShouldRelayRotation;

    public bool serverShouldRelayScale;

    public bool serverShouldRelayVelocity;

    public bool serverShouldRelayAngularVelocity;

    public State()
    { }

    public State(State state)
    {
      ownerTimestamp = state.ownerTimestamp;
      position = state.position;
      rotation = state.rotation;
      scale = state.scale;
      velocity = state.velocity;
      angularVelocity = state.angularVelocity;
    }

    public State(SmoothSync smoothSyncScript)
    {
      ownerTimestamp = UnityEngine.Networking.NetworkTransport.GetNetworkTimestamp();

      position = smoothSyncScript.getPosition();
      rotation = smoothSyncScript.getRotation();
      scale = smoothSyncScript.getScale();

      // Velocity comes from a 3D Rigidbody when there is one, otherwise from a Rigidbody2D, whose
      // single angular velocity value is stored on the z axis; objects with neither get zero for
      // both.
      if(smoothSyncScript.hasRigdibody)
      {
        velocity = smoothSyncScript.rb.velocity;
        angularVelocity = smoothSyncScript.rb.angularVelocity;        
      }
      else if(smoothSyncScript.hasRigidbody2D)
      {        
        velocity = smoothSyncScript.rb2D.velocity;
        angularVelocity = new Vector3(0f, 0f, smoothSyncScript.rb2D.angularVelocity);        
      }
      else
      {
        velocity = Vector3.zero;
        angularVelocity = Vector3.zero;
      }
    }

    public static State Lerp (State start, State end, float t)
    {
      return new State
      {
        position = Vector3.Lerp (start.position, end.position, t),
        rotation = Quaternion.Lerp (start.rotation, end.rotation, t),
        scale = Vector3.Lerp (start.scale, end.scale, t),
        velocity = Vector3.Lerp (start.velocity, end.velocity, t),
        angularVelocity = Vector3.Lerp (start.angularVelocity, end.angularVelocity, t),
        
        ownerTimestamp =  (int)Mathf.Lerp (start.ownerTimestamp, end.ownerTimestamp, t),
      };
    }
  }
  #endregion
}
