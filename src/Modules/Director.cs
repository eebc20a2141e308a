/*
 * Puts the tick enemy into the game's monster spawn pools and removes the lesser wisp from some
 * stages. Init runs once. It names the tick family and, if the config enables it, builds two
 * character spawn cards from the registered tick master: one for the general tick stage list and
 * one for meridian. CreateDirectorCard wraps each spawn card in a director card. It adds that card
 * to the mixed enemy selection, to the family selection and, through DirectorAPI, to every stage
 * in the given list.
 */
using EnemiesExpanded.Enemies.Referables;
using EnemiesExpanded.Enemies.Tick;
using EnemiesExpanded.Modules.Characters;
using R2API;
using static R2API.DirectorAPI;
using RoR2;
using RoR2.Navigation;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace EnemiesExpanded.Modules
{
    public class Director
    {
        public static AssetBundle assetBundle;
        /// <summary>
        /// Stages where the standard tick card is added. CreateDirectorCard turns each entry into a
        /// stage name and a stage enum.
        /// </summary>
        public static List<StageSpawnInfo> tickStageList = new List<StageSpawnInfo>()
        {
            new StageSpawnInfo("lakes", 0),
            new StageSpawnInfo("lakesnight", 5),
            new StageSpawnInfo("village", 0),
            new StageSpawnInfo("villagenight", 5),
            new StageSpawnInfo("lemuriantemple", 0),
            new StageSpawnInfo("wispgraveyard", 0),
            new StageSpawnInfo("snowtime_deathisland", 0),
            new StageSpawnInfo("snowtime_gephyrophobia", 0),
            new StageSpawnInfo("snowtime_halo", 0),
            new StageSpawnInfo("snowtime_halo2", 0),
            new StageSpawnInfo("snowtime_highcharity", 0),
            new StageSpawnInfo("snowtime_icefields", 0),
        };
        public static List<StageSpawnInfo> meridianTickStageList = new List<StageSpawnInfo>()
        {
            new StageSpawnInfo("meridian", 0)
        };
        public static List<StageSpawnInfo> carpStageList = new List<StageSpawnInfo>()
        {
            new StageSpawnInfo("lakes", 0),
            new StageSpawnInfo("lakesnight", 5),
            new StageSpawnInfo("foggyswamp", 0),
            new StageSpawnInfo("sulfurpools", 0),
            new StageSpawnInfo("frozenwall", 0),
            new StageSpawnInfo("rootjungle", 0),
            new StageSpawnInfo("sunkentombs_wormsworms", 0),
            new StageSpawnInfo("tropics_wormsworms", 0),
            new StageSpawnInfo("FBLScene", 0),

        };

        public static List<StageSpawnInfo> removeWispStageList = new List<StageSpawnInfo>()
        {
            new StageSpawnInfo("lakes", 0),
            new StageSpawnInfo("lakesnight", 5),
            new StageSpawnInfo("village", 0),
            new StageSpawnInfo("villagenight", 5),
        };
        public static List<StageSpawnInfo> removeJellyStageList = new List<StageSpawnInfo>()
        {
            new StageSpawnInfo("lakes", 0),
            new StageSpawnInfo("lakesnight", 5),
            new StageSpawnInfo("village", 0),
            new StageSpawnInfo("villagenight", 5),
        };
        /// <summary>
        /// Guards Init so that a second call does not add the cards to the same stages and
        /// selections again.
        /// </summary>
        private static bool initialized = false;

        public static void Init()
        {
            if (initialized)
                return;
            initialized = true;

            // The chat string becomes "WELREREN" + "TICK_FAMILY" = "WELRERENTICK_FAMILY", the token
            // the family announcement is looked up by.
            CreateFamily(EnemyExpandedAssets.tickFamily, "TICK_FAMILY");

            // With the toggle off, no tick card is created, but the wisp removal below still runs.
            if (EnemiesExpandedConfig.enableThqwarp.Value)
            {
                // The standard card costs 10 credits with weight 3 on the air node graph. The
                // meridian card costs 2 credits with weight 10, so on meridian the director can
                // afford ticks more often and picks them more readily.
                CreateDirectorCard(CreateSpawnCard("cscTick", TickEnemy.instance.masterName, 10, MapNodeGroup.GraphType.Air, HullClassification.Human), tickStageList, 3, EnemyExpandedAssets.tickFamily);
                CreateDirectorCard(CreateSpawnCard("cscTickMeridian", TickEnemy.instance.masterName, 2, MapNodeGroup.GraphType.Air, HullClassification.Human), meridianTickStageList, 10, EnemyExpandedAssets.tickFamily);
            }

            // Lesser wisps are removed from these four stages regardless of the config toggle.
            RemoveEnemyCard(DirectorAPI.Helpers.MonsterNames.LesserWisp, removeWispStageList);
        }
        public static void CreateFamily(FamilyDirectorCardCategorySelection input, string chatString)
        {
            input.selectionChatString = EnemiesExpandedPlugin.DEVELOPER_PREFIX + chatString;
        }
        public static void AddToFamily(DirectorCardCategorySelection inputFamily, DirectorCard card, string categoryName)
        {
            // A family without a matching category name gets no card, and nothing is logged or
            // thrown.
            int categoryIndex = inputFamily.FindCategoryIndexByName(categoryName);
            if (categoryIndex < 0)
            {
                return;
            }
            inputFamily.AddCard(categoryIndex, card);
        }
        public static void CreateDirectorCard(SpawnCard inputSpawnCard, List<StageSpawnInfo> stageList, int weight, DirectorCardCategorySelection family, DirectorAPI.MonsterCategory category = DirectorAPI.MonsterCategory.BasicMonsters)
        {
            // Zero minimum stage completions lets the card be drawn from the first stage of a run.
            DirectorCard directorCardFromSpawnCard = new DirectorCard
            {
                spawnCard = inputSpawnCard,
                selectionWeight = weight,
                preventOverhead = false,
                minimumStageCompletions = 0,
                spawnDistance = 0
            };

            DirectorCardHolder directorCardHolder = new DirectorCardHolder
            {
                Card = directorCardFromSpawnCard,
                MonsterCategory = category
            };

            // Loads the mixed enemy selection synchronously, blocking until the addressable asset
            // is ready. The category's enum name, for example "BasicMonsters", must match a
            // category name in the asset exactly, or the card is not added there.
            DirectorCardCategorySelection dccsMixEnemy = Addressables.LoadAssetAsync<DirectorCardCategorySelection>("RoR2/Base/MixEnemy/dccsMixEnemy.asset").WaitForCompletion();
            int categoryIndex = FindCategoryIndexByName(dccsMixEnemy, category.ToString());
            if (categoryIndex >= 0)
            {
                dccsMixEnemy.AddCard(categoryIndex, directorCardFromSpawnCard);
            }
            // AddToFamily looks up the same category name in the family.
            AddToFamily(family, directorCardFromSpawnCard, category.ToString());
            foreach (var stage in stageList)
            {
                var stageName = stage.GetStageName();
                // A throwaway SceneDef carries only the name, so DirectorAPI can map it to its
                // stage enum. The name is also passed so the stage can be matched by name.
                var sceneDef = ScriptableObject.CreateInstance<SceneDef>();
                sceneDef.baseSceneNameOverride = stageName;
                DirectorAPI.Helpers.AddNewMonsterToStage(directorCardHolder, false, DirectorAPI.GetStageEnumFromSceneDef(sceneDef), stageName);
            }
        }
        public static CharacterSpawnCard CreateSpawnCard(string name, string masterName, int cost, MapNodeGroup.GraphType nodeType = MapNodeGroup.GraphType.Ground, HullClassification hullSize = HullClassification.Human)
        {
            // Finds the master by GameObject name among the prefabs already registered in
            // ContentPacks. If none matches, the card's prefab is null, so the master must be
            // registered before Init.
            GameObject masterPrefab = ContentPacks.masterPrefabs.FirstOrDefault((GameObject x) => x.name == masterName);
            CharacterSpawnCard spawnCard = ScriptableObject.CreateInstance<CharacterSpawnCard>();
            spawnCard.name = name;
            spawnCard.prefab = masterPrefab;
            spawnCard.hullSize = hullSize;
            spawnCard.nodeGraphType = nodeType;
            spawnCard.directorCreditCost = cost;
            spawnCard.noElites = false;
            spawnCard.occupyPosition = true;
            spawnCard.sendOverNetwork = true;
            spawnCard.forbiddenAsBoss = false;
            spawnCard.requiredFlags = NodeFlags.None;
            spawnCard.loadout = new SerializableLoadout { };
            // Nodes flagged NoCharacterSpawn are excluded, and no node flags are required.
            spawnCard.forbiddenFlags = NodeFlags.NoCharacterSpawn;
            return spawnCard;

        }
        public static void RemoveEnemyCard(string enemyName, List<StageSpawnInfo> stageList)
        {

            foreach (var stage in stageList)
            {
                var stageName = stage.GetStageName();
                // Uses the same name-to-enum mapping as CreateDirectorCard, here to drop the named
                // monster's card from each listed stage.
                var sceneDef = ScriptableObject.CreateInstance<SceneDef>();
                sceneDef.baseSceneNameOverride = stageName;
                DirectorAPI.Helpers.RemoveExistingMonsterFromStage(enemyName, DirectorAPI.GetStageEnumFromSceneDef(sceneDef), stageName);

            }
        }
        /// <summary>
        /// Linear search with a case-sensitive ordinal comparison that returns the first matching
        /// index, or -1 if none matches. Example: with the categories Champions, Minibosses and
        /// BasicMonsters, the name BasicMonsters gives 2 and basicmonsters gives -1.
        /// </summary>
        public static int FindCategoryIndexByName(DirectorCardCategorySelection dcs, string categoryName)
        {
            for (int i = 0; i < dcs.categories.Length; i++)
            {

                if (string.CompareOrdinal(dcs.categories[i].name, categoryName) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

    }
}
