/*
 * Holds a platform class that always reports itself unsupported, plus two save-data file
 * operations that write a byte buffer to vfs_data.dat and read the whole file back. Both copy in
 * chunks of at most 1000 bytes and report progress as the fraction done. The load request stores
 * its bytes on a FileSystem_PS4VirtualFS_LoadResponse, so it must be run with that response type.
 */
using UnityEngine;
using Sony.PS4.SaveData;
using Sony.PS4.SaveData.Mounting;
using Sony.PS4.SaveData.FileOps;
using System.IO;

namespace JalreFen {
	public class FileSystem_PS4 : FileSystem_VirtualFS {
		public override bool IsSupportedOnPlatform() {
			return false;
		}
	}

	public class FileSystem_PS4VirtualFS_Save : FileOperationRequest {
		private byte[] m_data;

		public FileSystem_PS4VirtualFS_Save(byte[] data) {
			m_data = data;
		}

		public override void DoFileOperations(MountPoint mp, FileOperationResponse response) {
			int currentLength = 0;			

			using(FileStream stream = new FileStream("vfs_data.dat", FileMode.Create, FileAccess.Write)) {
				while(currentLength < m_data.Length) {
					// A 2500-byte buffer is written as 1000, 1000 and 500 bytes, reporting
					// progress of 0.4, 0.8 and 1.0.
					int amountToWrite = Mathf.Min(m_data.Length - currentLength, 1000);
					stream.Write(m_data, currentLength, amountToWrite);
					currentLength += amountToWrite;
					response.UpdateProgress((float)currentLength / (float)m_data.Length);
				}
			}
		}
	}

	public class FileSystem_PS4VirtualFS_Load : FileOperationRequest {
		

		public override void DoFileOperations(MountPoint mp, FileOperationResponse response) {
			int currentLength = 0;

			if(File.Exists("vfs_data.dat")) {
				using(FileStream stream = File.OpenRead("vfs_data.dat")) {
					byte[] data = new byte[stream.Length];

					while(currentLength < data.Length) {
						int amountToRead = Mathf.Min(data.Length - currentLength, 1000);
						stream.Read(data, currentLength, amountToRead);
						currentLength += amountToRead;
						response.UpdateProgress((float)currentLength / (float)data.Length);
					}
					
					((FileSystem_PS4VirtualFS_LoadResponse)response).m_data = data;
				}
			}

			// Progress is set to complete even when the file is missing, and in that case m_data
			// on the response is left unset.
			response.UpdateProgress(1.0f);
		}
	}

	public class FileSystem_PS4VirtualFS_LoadResponse : FileOperationResponse {
		public byte[] m_data;
	}
}
