// Replacement for the ShaderSwapper library (no registry serves it): a bundle's materials carry
// stubbed shaders named "Stubbed " + the game's shader name; each is swapped for the game's real
// shader of that name, one material a step.
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace ShaderSwapper
{
    public static class ShaderSwapper
    {
        const string StubbedPrefix = "Stubbed ";

        public static IEnumerator UpgradeStubbedShadersAsync(AssetBundle assetBundle)
        {
            foreach (Material material in assetBundle.LoadAllAssets<Material>())
            {
                if (material.shader == null || !material.shader.name.StartsWith(StubbedPrefix)) continue;
                material.shader = Addressables.LoadAssetAsync<Shader>(material.shader.name.Substring(StubbedPrefix.Length)).WaitForCompletion();
                yield return null;
            }
        }
    }
}
