/*
 * Builds monster prefabs from the game's own. CreateBodyPrefab clones a body and sets its stats,
 * tokens and sounds, SetupCharacterModel swaps in a bundle model, the machine helpers replace the
 * clone's state machines, and CreateBlankMasterPrefab clones a master that points at the new body.
 * ClearEntityStateMachines removes every machine on the prefab, so it has to run before the Add
 * helpers, or it takes their machines too. Hit boxes added to a model prefab before
 * SetupCharacterModel are copied along with it, but those added to that prefab afterwards never
 * reach the body.
 */
using EnemiesExpanded.Modules.Characters;
using EntityStates;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using System;
using System.Linq;
using UnityEngine;

namespace EnemiesExpanded.Modules
{
    internal static class Prefabs
    {
        /// <summary>
        /// Clones the game's body named bodyNameToClone + "Body" under bodyInfo.bodyName and gives it
        /// bodyInfo's stats, tokens, looks and sounds.
        /// </summary>
        internal static GameObject CreateBodyPrefab(BodyInfo bodyInfo)
        {
            // The path is built from bodyNameToClone plus Body, so "Wisp" loads
            // Prefabs/CharacterBodies/WispBody and the name must leave off the Body suffix.
            GameObject clonedBody = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/" + bodyInfo.bodyNameToClone + "Body");
            // Only the clone is changed below; the loaded body stays as the game has it.
            GameObject bodyPrefab = PrefabAPI.InstantiateClone(clonedBody, bodyInfo.bodyName);

            CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();
            body.baseNameToken = bodyInfo.bodyNameToken;
            body.subtitleNameToken = bodyInfo.subtitleNameToken;
            body.portraitIcon = bodyInfo.characterPortrait;
            body.bodyColor = bodyInfo.bodyColor;
            body.defaultCrosshairPrefab = bodyInfo.crosshair;
            body.preferredPodPrefab = bodyInfo.podPrefab;
            body.baseMaxHealth = bodyInfo.maxHealth;
            body.baseRegen = bodyInfo.healthRegen;
            body.baseArmor = bodyInfo.armor;
            body.baseMoveSpeed = bodyInfo.moveSpeed;
            body.baseJumpCount = bodyInfo.jumpCount;

            // The cloned body must carry an SfxLocator, or the next line throws.
            SfxLocator sfxLocator = bodyPrefab.GetComponent<SfxLocator>();
            sfxLocator.aliveLoopStart = bodyInfo.idleSound;
            sfxLocator.deathSound = bodyInfo.deathSound;
            return bodyPrefab;
        }

        /// <summary>
        /// Replaces the cloned body's model with a copy of modelPrefab and gives it a CharacterModel
        /// whose renderer infos are the named children of the model's ChildLocator.
        /// </summary>
        internal static CharacterModel SetupCharacterModel(GameObject bodyPrefab, GameObject modelPrefab, CustomRendererInfo[] customRendererInfos)
        {
            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            // The cloned body's old model is removed, so the locator ends up with only the new
            // one.
            UnityEngine.Object.Destroy(modelLocator.modelTransform.gameObject);

            GameObject model = UnityEngine.Object.Instantiate(modelPrefab);
            model.name = modelPrefab.name;
            // Parented under the model base with zero local position and rotation, the copy sits
            // exactly where the base is.
            model.transform.SetParent(modelLocator.modelBaseTransform);
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
            // Without this step the locator, and everything that asks it for the model, would
            // still point at the destroyed model.
            modelLocator.modelTransform = model.transform;

            CharacterModel characterModel = model.AddComponent<CharacterModel>();
            characterModel.body = bodyPrefab.GetComponent<CharacterBody>();
            ChildLocator childLocator = model.GetComponent<ChildLocator>();
            // Each info's childName must name a ChildLocator entry, or the lookup throws. The
            // infos keep their order, so index 0 here is the first info passed in.
            characterModel.baseRendererInfos = customRendererInfos.Select(info => new CharacterModel.RendererInfo
            {
                renderer = childLocator.FindChild(info.childName).GetComponent<Renderer>(),
                defaultMaterial = info.material
            }).ToArray();
            return characterModel;
        }

        internal static void SetupHitBoxGroup(GameObject modelPrefab, string hitBoxGroupName, params string[] hitboxChildNames)
        {
            ChildLocator childLocator = modelPrefab.GetComponent<ChildLocator>();
            HitBoxGroup hitBoxGroup = modelPrefab.AddComponent<HitBoxGroup>();
            hitBoxGroup.groupName = hitBoxGroupName;
            // Each child name gets a new HitBox on that child, in the order given, so ("A", "B")
            // yields A's box then B's box. A name missing from the ChildLocator throws.
            hitBoxGroup.hitBoxes = hitboxChildNames.Select(name => childLocator.FindChild(name).gameObject.AddComponent<HitBox>()).ToArray();
        }

        internal static void ClearEntityStateMachines(GameObject bodyPrefab)
        {
            // Every machine is removed, including the Body and Weapon machines the cloned body
            // came with.
            foreach (EntityStateMachine machine in bodyPrefab.GetComponents<EntityStateMachine>())
            {
                UnityEngine.Object.Destroy(machine);
            }
        }

        /// <summary>
        /// The main machine is the one the body's death state runs on.
        /// </summary>
        internal static void AddMainEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initialStateType, Type deathStateType)
        {
            // The death behaviour is pointed at this same machine, so on death its state is
            // replaced by deathStateType.
            EntityStateMachine machine = AddEntityStateMachine(bodyPrefab, machineName, mainStateType, initialStateType);

            CharacterDeathBehavior deathBehavior = bodyPrefab.GetComponent<CharacterDeathBehavior>();
            // An existing CharacterDeathBehavior is reused, with only these two fields changed;
            // one is added only when the body lacks it.
            if (!deathBehavior)
            {
                deathBehavior = bodyPrefab.AddComponent<CharacterDeathBehavior>();
            }
            deathBehavior.deathStateMachine = machine;
            deathBehavior.deathState = new SerializableEntityStateType(deathStateType);
        }

        internal static EntityStateMachine AddEntityStateMachine(GameObject prefab, string machineName, Type mainStateType = null, Type initialStateType = null)
        {
            EntityStateMachine machine = prefab.AddComponent<EntityStateMachine>();
            machine.customName = machineName;
            // A null type falls back to Idle, so AddEntityStateMachine(prefab, "Weapon") gives a
            // Weapon machine that both starts and rests in Idle.
            machine.mainStateType = new SerializableEntityStateType(mainStateType ?? typeof(Idle));
            machine.initialStateType = new SerializableEntityStateType(initialStateType ?? typeof(Idle));
            return machine;
        }

        /// <summary>
        /// Clones the game's monster master without its skill drivers, for bodyPrefab, named exactly
        /// masterName, and registers it.
        /// </summary>
        internal static GameObject CreateBlankMasterPrefab(GameObject bodyPrefab, string masterName)
        {
            // The clone keeps everything else the WispMaster has, its AI settings among them; only
            // the body and the drivers change.
            GameObject masterPrefab = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/WispMaster"), masterName);
            masterPrefab.GetComponent<CharacterMaster>().bodyPrefab = bodyPrefab;
            // With the copied drivers removed, only drivers the caller adds later steer the
            // monster.
            foreach (AISkillDriver driver in masterPrefab.GetComponents<AISkillDriver>())
            {
                UnityEngine.Object.Destroy(driver);
            }

            Content.AddMasterPrefab(masterPrefab);
            return masterPrefab;
        }
    }
}
