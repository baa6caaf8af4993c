/*
 * A Switch variant of the null file system, always reported as unsupported.
 */
using UnityEngine;

namespace JalreFen {
	public class FileSystem_Switch : FileSystem_Null {
		public override bool IsSupportedOnPlatform() {
			return false;
		}
	}
}
