// Stand-in for Spine (spine-unity): SkeletonAnimation whose AnimationState records the queued animations and whose
// Skeleton keeps the alpha the page fades set.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class AnimationState
	{
		public List<string> Queue = new List<string>();	// "<track>:<name>" in the order queued

		public void AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			Queue.Add(trackIndex + ":" + animationName);
		}

		public void ClearTrack(int trackIndex)
		{
			Queue.RemoveAll(s => s.StartsWith(trackIndex + ":"));
		}
	}

	public class Skeleton
	{
		public float a = 1f;
	}
}

namespace Spine.Unity
{
	public class SkeletonAnimation : MonoBehaviour
	{
		public Spine.AnimationState state = new Spine.AnimationState();
		public Spine.Skeleton skeleton = new Spine.Skeleton();
	}
}
