using UnityEngine;

public class BiasedRandom : MonoBehaviour {

    /// <summary>
    /// With powMax 2 and uniform r in [0,1], luck 0 gives r^2, luck 0.5 gives r (uniform), and
    /// luck 1 gives r^0.5. Luck outside 0..1 is clamped.
    /// </summary>
    public float GetRandom01_OneIsGood(float currentLuck, float powMax)
    {
        float luckNormalised = Mathf.Clamp01(currentLuck);

        float powMin = Mathf.Lerp(1, powMax, luckNormalised);
        powMax = Mathf.Lerp(powMax, 1, luckNormalised);

        float pow = 1 * powMax / powMin;

        return Mathf.Pow(Random.Range(0f, 1f), pow);
    }

    //========================================================================================================
    public float GetRandom01_ZeroIsGood(float currentLuck, float powMax)
    {
        return 1f - GetRandom01_OneIsGood(currentLuck, powMax); 
    }
}
