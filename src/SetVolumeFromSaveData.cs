/*
 * Every frame, copies the saved music and SFX volumes onto their mix buses, raising each to the
 * power 1.5. Music switched off forces the music volume to 0. With no system data loaded, both
 * buses keep their current volume.
 */
using UnityEngine;
using WingroveAudio;

public class SetVolumeFromSaveData : MonoBehaviour
{
    [SerializeField]
    private WingroveMixBus m_musicMixer;
    [SerializeField]
    private WingroveMixBus m_sfxMixer;

    private void Update()
    {
        SystemData sd = JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData();
        if (sd != null)
        {
            float musicDb = sd.GetMusic() ? sd.GetMusicVolume() : 0.0f;
            float sfxDb = sd.GetSFXVolume();
            // For example, a saved 0.5 becomes 0.5^1.5 ≈ 0.354, while 0 and 1 stay unchanged.
            m_musicMixer.Volume = Mathf.Pow(musicDb, 1.5f);
            m_sfxMixer.Volume = Mathf.Pow(sfxDb, 1.5f);
        }
    }
}
