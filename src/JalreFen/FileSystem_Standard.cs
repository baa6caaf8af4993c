using System.IO;
using UnityEngine;

namespace JalreFen {
	/// <summary>
	/// Desktop storage: plain files under Application.persistentDataPath. Absent files read as null.
	/// Overwriting a file keeps the previous one as filename + ".backup", which the save containers
	/// fall back to when the main file is corrupt.
	/// </summary>
	public class FileSystem_Standard : FileSystemBase {
		public override bool IsSupportedOnPlatform() {
			return true;
		}

		public override bool Exists(string filename) {
			return File.Exists(GetPath(filename));
		}

		public override byte[] ReadAllBytes(string filename) {
			string path = GetPath(filename);
			if(!File.Exists(path)) {
				return null;
			}
			return File.ReadAllBytes(path);
		}

		public override string ReadAllText(string filename) {
			string path = GetPath(filename);
			if(!File.Exists(path)) {
				return null;
			}
			return File.ReadAllText(path);
		}

		public override void WriteAllBytes(string filename, byte[] bytes) {
			string path = GetPath(filename);
			string tempPath = path + ".tmp";
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(tempPath, bytes);
			ReplaceWithTemp(tempPath, path);
		}

		public override void WriteAllText(string filename, string contents) {
			string path = GetPath(filename);
			string tempPath = path + ".tmp";
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(tempPath, contents);
			ReplaceWithTemp(tempPath, path);
		}

		private string GetPath(string filename) {
			return Path.Combine(Application.persistentDataPath, filename);
		}

		/// <summary>
		/// The new contents are written in full before the old file is touched, so a failed write
		/// leaves the old file in place.
		/// </summary>
		private void ReplaceWithTemp(string tempPath, string path) {
			if(File.Exists(path)) {
				File.Replace(tempPath, path, path + ".backup");
			}
			else {
				File.Move(tempPath, path);
			}
		}
	}
}
