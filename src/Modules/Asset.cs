/*
 * Loads the plug-in's asset bundles from the folder beside its dll, each bundle once. It then
 * readies prefabs from a bundle or from the game: bundle prefabs become registered effects or
 * projectile ghosts, and game projectiles are cloned by path. The effect and ghost helpers change
 * the loaded bundle asset itself, so every later load of that asset sees the change.
 */
using R2API;
using RoR2;
using RoR2.Projectile;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace EnemiesExpanded.Modules
{
    internal static class Asset
    {
        /// <summary>
        /// Unity refuses to load a bundle that is already loaded, so each one is kept and handed
        /// back when asked again.
        /// </summary>
        private static readonly Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Loads the bundle from the folder that holds the plug-in's dll.
        /// </summary>
        internal static AssetBundle LoadAssetBundle(string bundleName)
        {
            // Whatever LoadFromFile gives back is cached, null included, so later calls for the
            // same name return it without reading the disk again.
            if (!loadedBundles.TryGetValue(bundleName, out AssetBundle assetBundle))
            {
                // Info.Location is the path of the plug-in's dll, and GetDirectoryName keeps only
                // its folder.
                string folder = Path.GetDirectoryName(EnemiesExpandedPlugin.instance.Info.Location);
                assetBundle = AssetBundle.LoadFromFile(Path.Combine(folder, bundleName));
                loadedBundles[bundleName] = assetBundle;
            }
            return assetBundle;
        }

        internal static GameObject LoadEffect(AssetBundle assetBundle, string resourceName, bool parentToTransform)
        {
            return LoadEffect(assetBundle, resourceName, parentToTransform, "");
        }

        internal static GameObject LoadEffect(AssetBundle assetBundle, string resourceName, string soundName)
        {
            return LoadEffect(assetBundle, resourceName, false, soundName);
        }

        /// <summary>
        /// Makes the bundle's prefab an effect and registers its effect def.
        /// </summary>
        private static GameObject LoadEffect(AssetBundle assetBundle, string resourceName, bool parentToTransform, string soundName)
        {
            GameObject effect = assetBundle.LoadAsset<GameObject>(resourceName);
            EffectComponent effectComponent = effect.GetComponent<EffectComponent>();
            // A component is added only where the prefab lacks one, and in both cases the two
            // fields below are overwritten.
            if (!effectComponent)
            {
                effectComponent = effect.AddComponent<EffectComponent>();
            }
            effectComponent.parentToReferencedTransform = parentToTransform;
            effectComponent.soundName = soundName;

            // A def is registered on every call, so loading one resource twice registers two defs
            // for one prefab.
            Content.AddEffectDef(new EffectDef(effect));
            return effect;
        }

        internal static GameObject CloneProjectilePrefab(string prefabName, string newPrefabName)
        {
            // The name is put after Prefabs/Projectiles/, so CommandoGrenadeProjectile loads
            // Prefabs/Projectiles/CommandoGrenadeProjectile. The clone comes back unregistered.
            return PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/" + prefabName), newPrefabName);
        }

        internal static GameObject CreateProjectileGhostPrefab(AssetBundle assetBundle, string ghostName)
        {
            GameObject ghost = assetBundle.LoadAsset<GameObject>(ghostName);
            if (!ghost.GetComponent<ProjectileGhostController>())
            {
                ghost.AddComponent<ProjectileGhostController>();
            }
            return ghost;
        }
    }
}
