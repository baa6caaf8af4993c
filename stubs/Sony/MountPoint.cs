// Stand-in for the PlayStation 4 save-data SDK's MountPoint (Sony.PS4.SaveData.Mounting): a mounted
// save directory, known by its directory name and mount path.
namespace Sony.PS4.SaveData.Mounting
{
    public class MountPoint
    {
        public MountPoint(string dirName, string pathName)
        {
            DirName = dirName;
            PathName = pathName;
        }

        public string DirName { get; private set; }

        public string PathName { get; private set; }
    }
}
