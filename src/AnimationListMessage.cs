using UnityEngine.Networking;

// What BatchSender sends a client in one go under the id 59.
public class AnimationListMessage : MessageBase
{
	public AnimationMessage[] animations;
	public AnimationParametersMessage[] parameters;
	public AnimationTriggerMessage[] triggers;
}
