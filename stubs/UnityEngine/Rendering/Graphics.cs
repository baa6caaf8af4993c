// Stand-in for the Unity engine's Graphics: Blit copies pixels between textures (the material is
// not applied); the mesh drawing calls draw nothing.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null, -1); }

        public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest, mat, -1); }

        // A null destination means the screen, which keeps nothing. Sizes that differ are scaled by
        // nearest pixel.
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
            if (dest == null) return;
            Color[] target = dest.Pixels();
            int w = dest.width, h = dest.height;
            for (int y = 0; y < h; ++y)
            {
                for (int x = 0; x < w; ++x)
                {
                    target[y * w + x] = Sample(source, x, y, w, h);
                }
            }
        }

        private static Color Sample(Texture source, int x, int y, int w, int h)
        {
            if (source == null || source.width <= 0 || source.height <= 0) return new Color(0f, 0f, 0f, 0f);
            // The source pixel is x * source.width / w in integer arithmetic, so a 2-pixel-wide
            // source copied into a 4-pixel-wide target gives source columns 0, 0, 1, 1. Unity's
            // Blit instead samples through the texture's filter mode on the GPU, where bilinear
            // filtering can blend neighbours.
            int sx = x * source.width / w;
            int sy = y * source.height / h;
            RenderTexture rt = source as RenderTexture;
            if (rt != null) return rt.ReadPixel(sx, sy);
            Texture2D t2 = source as Texture2D;
            if (t2 != null) return t2.ReadPixel(sx, sy);
            return new Color(0f, 0f, 0f, 0f);
        }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices)
        {
            DrawMeshInstanced(mesh, submeshIndex, material, matrices, matrices == null ? 0 : matrices.Length, null, ShadowCastingMode.On, true, 0, null);
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count)
        {
            DrawMeshInstanced(mesh, submeshIndex, material, matrices, count, null, ShadowCastingMode.On, true, 0, null);
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties)
        {
            DrawMeshInstanced(mesh, submeshIndex, material, matrices, count, properties, ShadowCastingMode.On, true, 0, null);
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties, ShadowCastingMode castShadows)
        {
            DrawMeshInstanced(mesh, submeshIndex, material, matrices, count, properties, castShadows, true, 0, null);
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows)
        {
            DrawMeshInstanced(mesh, submeshIndex, material, matrices, count, properties, castShadows, receiveShadows, 0, null);
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows, int layer)
        {
            DrawMeshInstanced(mesh, submeshIndex, material, matrices, count, properties, castShadows, receiveShadows, layer, null);
        }

        // Checks the arguments as Unity does (at most 1023 instances), then draws nothing.
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows, int layer, Camera camera)
        {
            // Unity throws InvalidOperationException when material.enableInstancing is false, but
            // this stub accepts any non-null material. The properties, shadow, layer and camera
            // arguments are ignored.
            if (mesh == null) throw new ArgumentNullException("mesh");
            if (material == null) throw new ArgumentNullException("material");
            if (matrices == null) throw new ArgumentNullException("matrices");
            if (submeshIndex < 0 || submeshIndex >= mesh.subMeshCount) throw new ArgumentOutOfRangeException("submeshIndex");
            if (count < 0 || count > Math.Min(1023, matrices.Length)) throw new ArgumentOutOfRangeException("count");
        }
    }
}
