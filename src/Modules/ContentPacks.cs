/*
 * Supplies the mod's content to RoR2's content loader. Other modules fill the static lists during
 * plugin startup, and Initialize subscribes to the provider collection event. The game then calls
 * LoadStaticContentAsync, GenerateContentPackAsync and FinalizeAsync in turn. Loading copies the
 * lists into one ContentPack, generation copies that pack into the game's output, and finalizing
 * upgrades stubbed shaders in the asset bundle.
 */
using EnemiesExpanded.Modules.Characters;
using R2API;
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;
using System.Runtime.CompilerServices;

namespace EnemiesExpanded.Modules {
    class ContentPacks : IContentPackProvider
    {

        /// <summary>
        /// The content manager identifies this provider by the mod's unique id.
        /// </summary>
        public string identifier
        {
            get
            {
                return EnemiesExpandedPlugin.MODUID;
            }
        }
        internal ContentPack contentPack = new ContentPack();

        /// <summary>
        /// These lists are shared registries. Anything added after LoadStaticContentAsync has run
        /// is missing from the pack, because the lists are copied there as arrays.
        /// </summary>
        public static List<GameObject> bodyPrefabs = new List<GameObject>();
        public static List<GameObject> masterPrefabs = new List<GameObject>();
        public static List<GameObject> projectilePrefabs = new List<GameObject>();
        public static List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        public static List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();
        public static List<SkillFamily> skillFamilies = new List<SkillFamily>();
        public static List<SkillDef> skillDefs = new List<SkillDef>();
        public static List<Type> entityStates = new List<Type>();
        public static List<BuffDef> buffDefs = new List<BuffDef>();
        public static List<EffectDef> effectDefs = new List<EffectDef>();
        public static List<NetworkSoundEventDef> networkSoundEventDefs = new List<NetworkSoundEventDef>();

        public void Initialize()
        {
            // This only subscribes; the provider is actually added when the content manager raises
            // the collection event.
            ContentManager.collectContentPackProviders += ContentManager_collectContentPackProviders;

        }
        private void ContentManager_collectContentPackProviders(ContentManager.AddContentPackProviderDelegate addContentPackProvider)
        {
            addContentPackProvider(this);
        }

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            contentPack.identifier = identifier;
            contentPack.bodyPrefabs.Add(bodyPrefabs.ToArray());
            contentPack.masterPrefabs.Add(masterPrefabs.ToArray());
            contentPack.projectilePrefabs.Add(projectilePrefabs.ToArray());
            contentPack.survivorDefs.Add(survivorDefs.ToArray());
            contentPack.unlockableDefs.Add(unlockableDefs.ToArray());
            contentPack.skillDefs.Add(skillDefs.ToArray());
            contentPack.skillFamilies.Add(skillFamilies.ToArray());
            contentPack.entityStateTypes.Add(entityStates.ToArray());
            contentPack.buffDefs.Add(buffDefs.ToArray());
            contentPack.effectDefs.Add(effectDefs.ToArray());
            contentPack.networkSoundEventDefs.Add(networkSoundEventDefs.ToArray());

            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            // Copies the pack built in LoadStaticContentAsync into the game's output, so that
            // method has to have run first.
            ContentPack.Copy(contentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            // Loads the bundle by name again. The upgrade enumerator's steps are forwarded one at
            // a time, so the content manager drives the shader upgrade step by step.
            var assetBundle = Asset.LoadAssetBundle("enemiesexpandedassetbundle");
            var upgradeStubbedShaders = ShaderSwapper.ShaderSwapper.UpgradeStubbedShadersAsync(assetBundle);
            while (upgradeStubbedShaders.MoveNext())
            {
                yield return upgradeStubbedShaders.Current;
            }
            args.ReportProgress(1f);
            yield break;
        }
    }
}
