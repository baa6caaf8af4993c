using System.Collections.Generic;
using System.Text;

namespace JalreFen {
	/// <summary>
	/// Keeps every file in memory, by name; text is stored as UTF-8. Absent files read as null. The
	/// platform subclasses say whether they are supported.
	/// </summary>
	public abstract class FileSystem_VirtualFS : FileSystemBase {
		private Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();

		public override bool Exists(string filename) {
			return m_files.ContainsKey(filename);
		}

		public override byte[] ReadAllBytes(string filename) {
			byte[] bytes;
			if(m_files.TryGetValue(filename, out bytes)) {
				return bytes;
			}
			return null;
		}

		public override string ReadAllText(string filename) {
			byte[] bytes = ReadAllBytes(filename);
			if(bytes == null) {
				return null;
			}
			return Encoding.UTF8.GetString(bytes);
		}

		public override void WriteAllBytes(string filename, byte[] bytes) {
			m_files[filename] = bytes;
		}

		public override void WriteAllText(string filename, string contents) {
			WriteAllBytes(filename, Encoding.UTF8.GetBytes(contents));
		}
	}
}
