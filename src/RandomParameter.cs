/*
 * A state machine behaviour that, on entering a sub-state machine, picks a random integer and
 * sends it, paired with the parameter name, through SendMessage to the animator's object. With
 * isOnlyServer set it runs only on the server; otherwise it runs only for the local player's
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class RandomParameter : StateMachineBehaviour
{
    public string intParameterName;
    public int minValue = 1;
    public int maxValue = 10;
    public bool isOnlyServer;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        var myNetIdentity = animator.GetComponent<NetworkIdentity>();
        if (isOnlyServer)
        {
            if (!myNetIdentity.isServer)
            {
                return;
            }
        }
        else
        {
            if (!myNetIdentity.isLocalPlayer)
            {
                return;
            }
        }

        // Integer Random.Range excludes its upper bound, hence the +1: the defaults 1 and 10 yield
        // values from 1 to 10 inclusive.
        int random = Random.Range(minValue, maxValue + 1);
        animator.SendMessage(StringConstants.OnSetAnimatorParamInt, new KeyValuePair<string, int>(intParameterName, random));
    }
}
