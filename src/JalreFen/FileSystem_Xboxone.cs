/*
 * An Xbox One virtual file system variant, always reported as unsupported.
 */
using UnityEngine;
using UnityEngine.Windows;

namespace JalreFen {
	public class FileSystem_XboxOne : FileSystem_VirtualFS {
		public override bool IsSupportedOnPlatform() {
			return false;
		}
	}
}
