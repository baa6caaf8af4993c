// Stand-in for the Unity engine's AnimatorControllerPlayable: the playable an animator controller
// runs as, passed to StateMachineBehaviour callbacks. Here it is never valid.
using System;

namespace UnityEngine.Animations
{
    public struct AnimatorControllerPlayable : IEquatable<AnimatorControllerPlayable>
    {
        public static AnimatorControllerPlayable Null { get { return new AnimatorControllerPlayable(); } }

        public bool IsValid() { return false; }

        public bool Equals(AnimatorControllerPlayable other) { return true; }

        public override bool Equals(object obj) { return obj is AnimatorControllerPlayable; }

        public override int GetHashCode() { return 0; }
    }
}
