// Stand-in for Unity's animator value types: AnimatorControllerParameter(Type), AnimatorStateInfo.
namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
		public float defaultFloat;
		public int defaultInt;
		public bool defaultBool;
		internal int hash;

		public int nameHash { get { return name != null ? Animator.StringToHash(name) : hash; } }
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		internal float time;
		internal float stateLength;
		internal float stateSpeed;
		internal bool isLoop;

		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + (name ?? "")); } }
		public int nameHash { get { return fullPathHash; } }
		public int shortNameHash { get { return Animator.StringToHash(name ?? ""); } }
		/// <summary>
		/// tagHash always gives 0 and IsTag always gives false here, while in Unity both follow the
		/// tag set on the state in the controller.
		/// </summary>
		public int tagHash { get { return 0; } }
		public float normalizedTime { get { return stateLength > 0f ? time / stateLength : 0f; } }
		public float length { get { return stateLength; } }
		public float speed { get { return stateSpeed; } }
		public float speedMultiplier { get { return 1f; } }
		public bool loop { get { return isLoop; } }

		public bool IsName(string stateName) { return stateName == name || stateName == "Base Layer." + name; }
		public bool IsTag(string tag) { return false; }
	}
}
