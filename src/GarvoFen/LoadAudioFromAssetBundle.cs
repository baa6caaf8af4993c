/*
 * On Start, and only if the auto-set flag is on, pulls a named AudioClip out of an asset bundle's
 * file pack and assigns it to a WingroveAudio source; the scene post-process hook does nothing.
 */
using UnityEngine;
using JalreFen;

namespace GarvoFen
{
   public class LoadAudioFromAssetBundle : ScenePostProcessable
   {
      [SerializeField]
      private string m_assetBundle;

      [SerializeField]
      private bool m_autoSetUseABPath;

      [SerializeField]
      private string m_clipNameAutoSet;

      [SerializeField]
      private WingroveAudio.WingroveAudioSource m_sourceAutoset;
    public override void DoScenePostProcess()
    {

    }

    private void Start()
    {
         if (m_autoSetUseABPath)
         {
            // The file pack asset is named after the bundle plus "_filepack", so bundle "music" is
            // read from asset "music_filepack".
            AssetBundleFilePack filePack = AssetBundleManager.Instance.GetAssetBundle(m_assetBundle).LoadAsset<AssetBundleFilePack>(m_assetBundle + "_filepack");

            AudioClip clipRetreived = filePack.GetObjectRuntime<AudioClip>(m_clipNameAutoSet);
            m_sourceAutoset.SetAudioClip(clipRetreived);
         }
    }

   }
}
