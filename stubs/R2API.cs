// Replacement for the R2API library (no registry serves it): small working versions of the
// parts the plug-in calls, written from its callers. DirectorAPI keeps the monster cards added
// and removed per stage and applies them when the game builds a stage's cards;
// RecalculateStatsAPI runs its hooks at every stat recalculation; PrefabAPI makes prefab clones
// under the name asked; NetworkCompatibility declares what peers need.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace R2API
{
    public static class DirectorAPI
    {
        public enum MonsterCategory { BasicMonsters }

        /// <summary>The game's stages by scene name; any other scene is Custom, known by its own name.</summary>
        public enum Stage { Custom, lakes, lakesnight, village, villagenight, lemuriantemple, wispgraveyard, meridian }

        public class DirectorCardHolder
        {
            public DirectorCard Card;
            public MonsterCategory MonsterCategory;
        }

        static readonly List<(string stage, DirectorCardHolder added, string removed)> changes = new List<(string, DirectorCardHolder, string)>();

        public static Stage GetStageEnumFromSceneDef(SceneDef sceneDef) =>
            Enum.TryParse(sceneDef.baseSceneNameOverride, out Stage stage) ? stage : Stage.Custom;

        static string StageName(Stage stage, string customStageName) => stage == Stage.Custom ? customStageName : stage.ToString();

        /// <summary>Removals first, then additions, each into the category of its name.</summary>
        internal static void ApplyToStage(string stageName, DirectorCardCategorySelection cards)
        {
            var forStage = changes.Where(c => c.stage == stageName).ToList();
            for (int i = 0; i < cards.categories.Length; i++)
                cards.categories[i].cards = cards.categories[i].cards.Where(card => !forStage.Any(c => c.removed == card.spawnCard.name)).ToArray();
            foreach (var change in forStage.Where(c => c.added != null))
            {
                int category = cards.FindCategoryIndexByName(change.added.MonsterCategory.ToString());
                if (category >= 0) cards.AddCard(category, change.added.Card);
            }
        }

        public static class Helpers
        {
            public static class MonsterNames
            {
                public const string LesserWisp = "cscLesserWisp";
            }

            /// <summary>The stand-in game has no stage family pools, so addToFamilies changes nothing.</summary>
            public static void AddNewMonsterToStage(DirectorCardHolder monsterCard, bool addToFamilies, Stage stage, string customStageName) =>
                changes.Add((StageName(stage, customStageName), monsterCard, null));

            public static void RemoveExistingMonsterFromStage(string monsterName, Stage stage, string customStageName) =>
                changes.Add((StageName(stage, customStageName), null, monsterName));
        }
    }

    public static class RecalculateStatsAPI
    {
        public class StatHookEventArgs
        {
            public float armorAdd, moveSpeedMultAdd;
        }

        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);
        public static event StatHookEventHandler GetStatCoefficients;

        internal static StatHookEventArgs Collect(CharacterBody body)
        {
            var args = new StatHookEventArgs();
            GetStatCoefficients?.Invoke(body, args);
            return args;
        }
    }

    public static class PrefabAPI
    {
        /// <summary>A clone that is a prefab, outside the world, named exactly as asked.</summary>
        public static GameObject InstantiateClone(GameObject g, string nameToSet) => UnityEngine.Object.Clone(g, nameToSet, false);
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel { EveryoneMustHaveMod }
    public enum VersionStrictness { EveryoneNeedSameModVersion }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public class NetworkCompatibility : Attribute
    {
        public readonly CompatibilityLevel CompatibilityLevel;
        public readonly VersionStrictness VersionStrictness;

        public NetworkCompatibility(CompatibilityLevel compatibilityLevel, VersionStrictness versionStrictness)
        {
            CompatibilityLevel = compatibilityLevel;
            VersionStrictness = versionStrictness;
        }
    }
}
