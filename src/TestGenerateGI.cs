/*
 * Fills a six-face environment array with a per-face gradient and passes it to
 * DynamicGI.SetEnvironmentData, once in Start and again every frame in Update with the same
 * values. The array holds 1536 floats, but faces start 64 apart, so only the first 384 are
 * written. Those are written as RGBA groups of four with alpha set to 1, and the rest stay zero.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class TestGenerateGI : MonoBehaviour
{
    private void Start()
    {
        float[] gi = new float[6 * 4 * 4 * 4 * 4];
        for (int j = 0; j < 6; j++)
        {
            for (int i = 0; i < 64; i += 4)
            {
                int offset = j * 4 * 4 * 4;
                gi[offset + i] = 0f;
                gi[offset + i + 1] = 0f;
                gi[offset + i + 2] = 0f;
                gi[offset + i + 3] = 1f;

                // Integer division picks the channel, so faces 0 and 1 get red, 2 and 3 green, and
                // 4 and 5 blue; for example, i = 60 gives 4 * 60 / 64 = 3.75.
                gi[offset + i + j / 2] = 4f * i / 64f;
            }
        }

        DynamicGI.SetEnvironmentData(gi);
    }

    private void Update()
    {
        float[] environment = new float[6 * 4 * 4 * 4 * 4];
        for (int face = 0; face < 6; face++)
        {
            int faceStart = face * 4 * 4 * 4;
            for (int texel = 0; texel < 64; texel += 4)
            {
                environment[faceStart + texel] = 0f;
                environment[faceStart + texel + 1] = 0f;
                environment[faceStart + texel + 2] = 0f;
                environment[faceStart + texel + 3] = 1f;

                environment[faceStart + texel + face / 2] = 4f * texel / 64f;
            }
        }

        DynamicGI.SetEnvironmentData(environment);
    }
}
