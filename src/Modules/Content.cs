/*
 * Every helper appends to a list on ContentPacks and checks neither for null nor for an asset
 * already there, so an asset added twice is listed twice. The three CreateAndAdd helpers also
 * build the ScriptableObject, name it from their arguments and return it, so callers keep a
 * reference to what they registered.
 */
using RoR2;
using RoR2.Skills;
using System;
using UnityEngine;

namespace EnemiesExpanded.Modules
{
    /// <summary>
    /// Fills the static lists of ContentPacks, which hands them to the game.
    /// </summary>
    internal static class Content
    {
        internal static void AddBodyPrefab(GameObject bodyPrefab)
        {
            ContentPacks.bodyPrefabs.Add(bodyPrefab);
        }

        internal static void AddMasterPrefab(GameObject masterPrefab)
        {
            ContentPacks.masterPrefabs.Add(masterPrefab);
        }

        internal static void AddProjectilePrefab(GameObject projectilePrefab)
        {
            ContentPacks.projectilePrefabs.Add(projectilePrefab);
        }

        internal static void AddSkillDef(SkillDef skillDef)
        {
            ContentPacks.skillDefs.Add(skillDef);
        }

        internal static void AddSkillFamily(SkillFamily skillFamily)
        {
            ContentPacks.skillFamilies.Add(skillFamily);
        }

        /// <summary>
        /// Takes the state's Type, not an instance of it.
        /// </summary>
        internal static void AddEntityState(Type entityState)
        {
            ContentPacks.entityStates.Add(entityState);
        }

        internal static void AddEffectDef(EffectDef effectDef)
        {
            ContentPacks.effectDefs.Add(effectDef);
        }

        internal static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.iconSprite = buffIcon;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;

            ContentPacks.buffDefs.Add(buffDef);
            return buffDef;
        }

        internal static NetworkSoundEventDef CreateAndAddNetworkSoundEventDef(string eventName)
        {
            NetworkSoundEventDef soundEventDef = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
            // The object name and the sound event name are one string.
            soundEventDef.name = eventName;
            soundEventDef.eventName = eventName;

            ContentPacks.networkSoundEventDefs.Add(soundEventDef);
            return soundEventDef;
        }

        internal static UnlockableDef CreateAndAddUnlockableDef(string identifier, string nameToken)
        {
            UnlockableDef unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();
            // The identifier becomes both the object name and cachedName, which is the name the
            // example prints.
            unlockableDef.name = identifier;
            unlockableDef.cachedName = identifier;
            unlockableDef.nameToken = nameToken;

            ContentPacks.unlockableDefs.Add(unlockableDef);
            return unlockableDef;
        }
    }
}
