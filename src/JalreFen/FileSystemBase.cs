namespace JalreFen {
	/// <summary>
	/// One platform's file storage. FileSystem asks each implementation whether it is supported on
	/// the running platform and uses the first that is.
	/// </summary>
	public abstract class FileSystemBase {
		public abstract bool IsSupportedOnPlatform();

		/// <summary>
		/// False while the storage is still being made available, such as during a user sign-in.
		/// </summary>
		public virtual bool IsReady() {
			return true;
		}

		public abstract bool Exists(string filename);
		public abstract byte[] ReadAllBytes(string filename);
		public abstract string ReadAllText(string filename);
		public abstract void WriteAllBytes(string filename, byte[] bytes);
		public abstract void WriteAllText(string filename, string contents);
	}
}
