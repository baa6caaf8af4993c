// Stand-in for the PlayStation 4 save-data SDK's file operations (Sony.PS4.SaveData.FileOps): a
// request whose DoFileOperations the game writes, and a response that keeps the progress reported.
using Sony.PS4.SaveData.Mounting;

namespace Sony.PS4.SaveData.FileOps
{
    public abstract class FileOperationRequest
    {
        public bool Async { get; set; }

        public abstract void DoFileOperations(MountPoint mp, FileOperationResponse response);
    }

    public class FileOperationResponse
    {
        private float m_progress;

        /// Progress of the operation, 0 to 1.
        public float Progress
        {
            get { return m_progress; }
        }

        public bool IsFinished
        {
            get { return m_progress >= 1.0f; }
        }

        public void UpdateProgress(float progress)
        {
            m_progress = progress;
        }
    }
}
