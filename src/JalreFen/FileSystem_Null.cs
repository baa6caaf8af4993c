/*
 * A file system that does nothing: it reports support on every platform, says no file exists,
 * returns null from both reads and discards every write.
 */
namespace JalreFen {
	public class FileSystem_Null : FileSystemBase {
		public override bool IsSupportedOnPlatform() {
			return true;
		}
		public override bool Exists(string filename) {
			return false;
		}
		public override byte[] ReadAllBytes(string filename) {
			return null;
		}
		public override string ReadAllText(string filename) {
			return null;
		}
		public override void WriteAllBytes(string filename, byte[] bytes) {
		}
		public override void WriteAllText(string filename, string contents) {
		}
	}
}
