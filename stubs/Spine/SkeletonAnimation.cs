// Stand-in for Spine's Unity runtime (SkeletonAnimation, Spine.AnimationState): remembers each track's animation and the time scale.
using System.Collections.Generic;
using UnityEngine;

namespace Spine {
	public class AnimationState {
		public float TimeScale = 1f;
		public Dictionary<int, string> Tracks = new Dictionary<int, string>();

		/// <summary>
		/// Unlike Spine, this returns no TrackEntry and ignores loop.
		/// </summary>
		public void SetAnimation (int trackIndex, string animationName, bool loop) {
			Tracks[trackIndex] = animationName;
		}
	}
}

public class SkeletonAnimation : MonoBehaviour {
	public Spine.AnimationState state = new Spine.AnimationState();
}
