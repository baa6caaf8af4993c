/*
 * Passes one SetText call on to every TextSetter in the serialized array, in array order.
 */
using UnityEngine;

namespace GarvoFen
{
    public class MultiTextSetter : TextSetter
    {
        [SerializeField]
        private TextSetter[] m_allMeshesToSet;

        public override void SetText(ProcessedLanguageData.ProcessedString text)
        {
            foreach (TextSetter ts in m_allMeshesToSet) ts.SetText(text);
        }
    }
}
