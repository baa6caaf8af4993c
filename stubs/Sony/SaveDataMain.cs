// Stand-in for the PlayStation 4 save-data SDK's main entry point (Sony.PS4.SaveData): there is no
// console here, so it always reports the save system as not available.
namespace Sony.PS4.SaveData
{
    public static class Main
    {
        public static bool initialized
        {
            get { return false; }
        }

        public static bool IsAvailable
        {
            get { return false; }
        }

        public const string NotAvailableMessage = "PS4 save data is not available on this platform.";
    }
}
