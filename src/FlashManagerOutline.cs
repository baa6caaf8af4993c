/*
 * Applies a flash colour to the cloned renderers of the listed outline meshes: black hides them,
 * any other colour shows them and writes it to _Color on their shared materials.
 */
using UnityEngine;
using JalreFen;

public class FlashManagerOutline : FlashManager
{
    [SerializeField] private OutlineMesh[] m_outlinesToFlash;
    Color m_lastColor;
    protected override void SetColor(Color c){
        foreach(OutlineMesh om in m_outlinesToFlash){
            // Alpha is ignored; a colour counts as off only when r, g and b are all zero or below.
            if(c.r > 0 || c.g > 0 || c.b > 0){
                om.GetClonedRenderer().enabled = true;
                if(!m_lastColor.FastEquals(c)){
                    foreach(Material m in om.GetClonedRenderer().sharedMaterials){
                        m.SetColor("_Color",c);
                    }
                    m_lastColor = c;
                }
            }else{
                om.GetClonedRenderer().enabled = false;
            }
        }
    }
}
