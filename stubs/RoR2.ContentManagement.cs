// Stand-in for the game's content loading (host): gathers the content pack providers, runs
// their load, generate and finalize steps, and keeps the packs, the game's own first.
using System;
using System.Collections;
using System.Collections.Generic;
using RoR2.Skills;
using UnityEngine;

namespace RoR2.ContentManagement
{
    public class NamedAssetCollection<T> : List<T>
    {
        public void Add(T[] assets) => AddRange(assets);
    }

    public class ContentPack
    {
        public string identifier;
        public NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> masterPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> projectilePrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<SurvivorDef> survivorDefs = new NamedAssetCollection<SurvivorDef>();
        public NamedAssetCollection<UnlockableDef> unlockableDefs = new NamedAssetCollection<UnlockableDef>();
        public NamedAssetCollection<SkillDef> skillDefs = new NamedAssetCollection<SkillDef>();
        public NamedAssetCollection<SkillFamily> skillFamilies = new NamedAssetCollection<SkillFamily>();
        public NamedAssetCollection<Type> entityStateTypes = new NamedAssetCollection<Type>();
        public NamedAssetCollection<BuffDef> buffDefs = new NamedAssetCollection<BuffDef>();
        public NamedAssetCollection<EffectDef> effectDefs = new NamedAssetCollection<EffectDef>();
        public NamedAssetCollection<NetworkSoundEventDef> networkSoundEventDefs = new NamedAssetCollection<NetworkSoundEventDef>();

        public static void Copy(ContentPack src, ContentPack dest)
        {
            dest.identifier = src.identifier;
            foreach (var field in typeof(ContentPack).GetFields())
                if (field.GetValue(src) is IList from)
                    foreach (object asset in from) ((IList)field.GetValue(dest)).Add(asset);
        }
    }

    public class ContentLoadArgs
    {
        public float progress;
        public void ReportProgress(float fraction) => progress = fraction;
    }

    public class LoadStaticContentAsyncArgs : ContentLoadArgs { }
    public class FinalizeAsyncArgs : ContentLoadArgs { }

    public class GetContentPackAsyncArgs : ContentLoadArgs
    {
        public ContentPack output = new ContentPack();
    }

    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    public static class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);
        public static event Action<AddContentPackProviderDelegate> collectContentPackProviders;
        /// <summary>
        /// A plain array of writable packs in this stub; the game hands out read-only packs in a
        /// read-only array.
        /// </summary>
        public static ContentPack[] allLoadedContentPacks = new ContentPack[0];

        /// <summary>What the game does at start: every provider loads, generates, then finalizes.</summary>
        public static void LoadContent()
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);
            var packs = new List<ContentPack> { GameResources.GamePack() };
            foreach (IContentPackProvider provider in providers)
            {
                Run(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
                var args = new GetContentPackAsyncArgs();
                Run(provider.GenerateContentPackAsync(args));
                packs.Add(args.output);
            }
            foreach (IContentPackProvider provider in providers) Run(provider.FinalizeAsync(new FinalizeAsyncArgs()));
            allLoadedContentPacks = packs.ToArray();
        }

        /// <summary>
        /// Runs the enumerator to its end within this one call, stepping into any nested enumerator
        /// it yields and ignoring other yielded values. The game spreads these steps over frames.
        /// </summary>
        static void Run(IEnumerator steps)
        {
            while (steps.MoveNext())
                if (steps.Current is IEnumerator inner) Run(inner);
        }
    }
}
