// Replaces the store asset "Smooth Sync" (Noble Whale Studios, UNet edition): the fields of Smooth.State that src/Smooth/State.cs does not declare.
using UnityEngine;

namespace Smooth
{
	public partial class State
	{
		public Vector3 position;
		public Vector3 scale;
		public Vector3 velocity;
		public Vector3 angularVelocity;
	}
}
