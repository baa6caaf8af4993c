namespace JalreFen {
	/// <summary>
	/// Static access to the platform's file storage. The implementation is picked on first use: the
	/// first of the console ones, then the desktop one, that reports itself supported, with
	/// FileSystem_Null as the last resort.
	/// </summary>
	public static class FileSystem {
		private static FileSystemBase s_fileSystem;

		private static FileSystemBase GetFileSystem() {
			if(s_fileSystem == null) {
				FileSystemBase[] candidates = new FileSystemBase[] {
					new FileSystem_PS4(),
					new FileSystem_XboxOne(),
					new FileSystem_Switch(),
					new FileSystem_Standard(),
					new FileSystem_Null()
				};
				foreach(FileSystemBase candidate in candidates) {
					if(candidate.IsSupportedOnPlatform()) {
						s_fileSystem = candidate;
						break;
					}
				}
			}
			return s_fileSystem;
		}

		public static bool IsReady() {
			return GetFileSystem().IsReady();
		}

		public static bool Exists(string filename) {
			return GetFileSystem().Exists(filename);
		}

		public static byte[] ReadAllBytes(string filename) {
			return GetFileSystem().ReadAllBytes(filename);
		}

		public static string ReadAllText(string filename) {
			return GetFileSystem().ReadAllText(filename);
		}

		public static void WriteAllBytes(string filename, byte[] bytes) {
			GetFileSystem().WriteAllBytes(filename, bytes);
		}

		public static void WriteAllText(string filename, string contents) {
			GetFileSystem().WriteAllText(filename, contents);
		}
	}
}
