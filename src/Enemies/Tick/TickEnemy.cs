/*
 * Defines the tick enemy through CharacterBase. The property overrides describe the body, its
 * rewards and its materials. InitializeCharacter then builds the state machines, skills, skin, AI
 * master, hitbox group, stat hook and collider on the body prefab. The Body machine runs
 * AnimatedFlyState as main, with TickSpawnState and TickDeathState. A separate Weapon machine
 * hosts the speed buff and the explosion, so these run alongside whatever the Body machine is
 * doing, such as grabbing.
 */
using UnityEngine;
using RoR2;
using System.Collections.Generic;
using EnemiesExpanded.Modules.Characters;
using EnemiesExpanded.Modules;
using EnemiesExpanded.Characters.Referables;
using EnemiesExpanded.Enemies.Referables;
using EntityStates;
using R2API;
using EnemiesExpanded.Enemies.Tick.SkillStates;
using RoR2.Skills;

namespace EnemiesExpanded.Enemies.Tick
{
    public class TickEnemy : CharacterBase<TickEnemy>
    {
        /// <summary>
        /// Prefix shared by the language tokens below.
        /// </summary>
        public const string PREFIX = EnemiesExpandedPlugin.DEVELOPER_PREFIX;

        public override string assetBundleName => "enemiesexpandedassetbundle";
        public override string bodyName => "TickBody";
        public override string modelPrefabName => "mdlTick";
        public string masterName => "TickMonsterMaster";
        /// <summary>
        /// Expression-bodied, so a new BodyInfo is built on each access. It starts from the body
        /// named Wisp and sets 20 health, no regeneration or armor, 8.5 move speed and no jumps.
        /// </summary>
        public override BodyInfo bodyInfo => new BodyInfo
        {
            bodyName = bodyName,
            bodyNameToken = $"{PREFIX}TICK_NAME",
            subtitleNameToken = $"{PREFIX}TICK_SUBTITLE",

            bodyNameToClone = "Wisp",

            characterPortrait = assetBundle.LoadAsset<Texture>("texTickIcon"),
            bodyColor = Color.white,
            crosshair = null,
            podPrefab = null,

            maxHealth = 20f,
            healthRegen = 0f,
            armor = 0f,

            moveSpeed = 8.5f,

            jumpCount = 0,

            idleSound = "Play_Tick_Idle",
            deathSound = "Play_Tick_Death"
        };
        /// <summary>
        /// Base kill rewards of 4 gold and 2 experience, plus the tick's log entry.
        /// </summary>
        public override PostDeathRewards deathRewards => new PostDeathRewards
        {
            gold = 4,
            exp = 2,
            logDef = EnemyUnlockables.tickLog
        };

        /// <summary>
        /// Assigns a material to each named child of the model; Legs reuse the core material.
        /// </summary>
        public override CustomRendererInfo[] customRendererInfos => new CustomRendererInfo[]
        {
            new CustomRendererInfo {
                childName = "Core",
                material = EnemyExpandedAssets.tickMatCore,
            },
            new CustomRendererInfo {
                childName = "Outside",
                material = EnemyExpandedAssets.tickMatOuter,
            },
            new CustomRendererInfo {
                childName = "Inside",
                material = EnemyExpandedAssets.tickMatInner,
            },
            new CustomRendererInfo {
                childName = "Legs",
                material = EnemyExpandedAssets.tickMatCore,
            }
        };

        public override AssetBundle assetBundle { get; protected set; }

        public override GameObject bodyPrefab { get; protected set; }

        public override CharacterBody prefabCharacterBody { get; protected set; }

        public override GameObject characterModelObject { get; protected set; }

        public override CharacterModel prefabCharacterModel { get; protected set; }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void InitializeCharacter()
        {
            base.InitializeCharacter();

            InitializeEntityStateMachines();
            InitializeSkills();
            InitializeSkins();
            InitializeCharacterMaster();
            AddHitboxes();
            // Each call adds another handler to the global stat event, and that handler runs for
            // every body's stat recalculation.
            AddHooks();
            AdditionalSetup();
        }

        public void AddHitboxes()
        {
            Prefabs.SetupHitBoxGroup(characterModelObject, "GrabGroup", "GrabHitbox");
        }

        public void AdditionalSetup()
        {
            // Expects the prefab to carry a SphereCollider; it gets a 1.75 radius and the bounce
            // physics material.
            SphereCollider collider = bodyPrefab.GetComponent<SphereCollider>();
            collider.radius = 1.75f;
            collider.material = EnemyExpandedAssets.bouncePhysMat;
        }

        public override void InitializeCharacterMaster()
        {
            TickAI.Init(bodyPrefab, masterName);
            SetupDeathRewards();
        }

        public override void InitializeEntityStateMachines()
        {
            // Clears the prefab's state machines before adding Body, given its main, spawn and
            // death states here, and an empty Weapon machine.
            Prefabs.ClearEntityStateMachines(bodyPrefab);

            Prefabs.AddMainEntityStateMachine(bodyPrefab, "Body", typeof(Enemies.BaseStates.AnimatedFlyState), typeof(Enemies.Tick.SkillStates.TickSpawnState), typeof(Enemies.Tick.SkillStates.TickDeathState));
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon");

        }

        public override void InitializeSkills()
        {
            // Clears the prefab's generic skills before adding the primary grab and the secondary
            // speed buff.
            Skills.ClearGenericSkills(bodyPrefab);
            AddPrimarySkills();
            AddSecondarySkill();
        }
        private void AddPrimarySkills()
        {
            Modules.Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Primary);
            // The grab runs TickGrabAttempt on the Body machine, which takes over from
            // AnimatedFlyState while it lasts. mustKeyPress requires a fresh press, the recharge
            // is 5 seconds, and the body is kept sprinting during the state.
            SkillDef grabDef = Skills.CreateSkillDef(new SkillDefInfo

            {
                skillName = "TickGrab",
                skillNameToken = "",
                skillDescriptionToken = "",
                skillIcon = null,

                activationState = new SerializableEntityStateType(typeof(TickGrabAttempt)),
                activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.PrioritySkill,

                baseRechargeInterval = 5,
                baseMaxStock = 1,

                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 0,

                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = true,

                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = false,
                forceSprintDuringState = true,
            });

            Skills.AddPrimarySkills(bodyPrefab, grabDef);
        }
        private void AddSecondarySkill()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Secondary);
            // Runs on the Weapon machine with a 1-second recharge and mustKeyPress off, so holding
            // the input keeps reactivating it and refreshing the one-second buff from
            // TickBuffSelf.
            SkillDef speedDef = Skills.CreateSkillDef(new SkillDefInfo

            {
                skillName = "TickSpeeeed",
                skillNameToken = "",
                skillDescriptionToken = "",
                skillIcon = null,

                activationState = new SerializableEntityStateType(typeof(TickBuffSelf)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.PrioritySkill,

                baseRechargeInterval = 1,
                baseMaxStock = 1,

                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 0,

                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = false,
                beginSkillCooldownOnSkillEnd = true,

                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = false,
                forceSprintDuringState = true,
            });

            Skills.AddSecondarySkills(bodyPrefab, speedDef);
        }

        public override void InitializeSkins()
        {
            // Adds a skin controller with one default skin built from the model's current base
            // renderer infos, so that skin keeps the renderer setup the model already has.
            ModelSkinController skinController = prefabCharacterModel.gameObject.AddComponent<ModelSkinController>();

            CharacterModel.RendererInfo[] baseRendererInfos = prefabCharacterModel.baseRendererInfos;

            List<SkinDef> skins = new List<SkinDef>();

            SkinDef defaultSkin = Skins.CreateSkinDef("DEFAULT_SKIN",
                null,
                baseRendererInfos,
                prefabCharacterModel.gameObject);

            skins.Add(defaultSkin);

            skinController.skins = skins.ToArray();
        }

        private void AddHooks()
        {
            R2API.RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;
        }

        private void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, R2API.RecalculateStatsAPI.StatHookEventArgs args)
        {
            // The handler sees every body, but only bodies holding a tick buff are changed;
            // tickArmorBuff adds a flat 125 armor.
            if (sender.HasBuff(Buffs.tickArmorBuff))
            {
                args.armorAdd += 125;
            }
            // tickSpeedBuff adds 0.25 to the move speed multiplier, so with no other bonuses a
            // base speed of 8.5 becomes about 10.6.
            if (sender.HasBuff(Buffs.tickSpeedBuff))
            {
                args.moveSpeedMultAdd += .25f;
            }
        }

    }
}
