/*
 * Entry point loaded by BepInEx. Awake stores the plugin in a static field, loads the mod's asset
 * bundle, and then runs each module's setup in a fixed order. The bundle goes to the asset and
 * buff modules. Director.Init comes after the config and tick enemy steps because it reads a
 * config toggle and TickEnemy.instance. Content pack registration runs last.
 */
using BepInEx;
using EnemiesExpanded.Characters.Referables;
using EnemiesExpanded.Enemies.Referables;
using EnemiesExpanded.Enemies.Tick;
using EnemiesExpanded.Modules;
using EnemiesExpanded.Modules.Characters;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.ContentManagement;
using System.Security;
using System.Security.Permissions;
using UnityEngine;
using UnityEngine.AddressableAssets;

[module: UnverifiableCode]
#pragma warning disable
namespace EnemiesExpanded
{
    /// <summary>
    /// Players without the mod, or with a different version of it, cannot join the same networked
    /// game.
    /// </summary>
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    [BepInPlugin(MODUID, MODNAME, MODVERSION)]
    public class EnemiesExpandedPlugin : BaseUnityPlugin
    {
        public static EnemiesExpandedPlugin instance;
        public const string MODUID = "com.welreren.EnemiesExpanded";
        public const string MODNAME = "EnemiesExpanded";
        public const string MODVERSION = "1.0.0";
        public const string DEVELOPER_PREFIX = "WELREREN";

        void Awake()
        {
            instance = this;
            var assetBundle = Asset.LoadAssetBundle("enemiesexpandedassetbundle");

            Log.Init(Logger);
            Modules.Language.Init();
            EnemyExpandedAssets.Init(assetBundle);
            EnemyUnlockables.Init();
            new TickEnemy().Initialize();
            States.Init();
            EnemyTokens.Init();
            Buffs.Init(assetBundle);
            EnemiesExpandedConfig.Init();
            Director.Init();
            new ContentPacks().Initialize();
        }
    }
}
