/*
 * Builds a body's skills. ClearGenericSkills drops the clone's skills,
 * CreateGenericSkillWithSkillFamily adds one per slot with its own registered family,
 * CreateSkillDef turns a SkillDefInfo into a registered SkillDef, and the Add helpers append defs
 * to a slot's family as variants. A slot's skill must be created before defs are added to it,
 * because AddPrimarySkills and AddSecondarySkills read the family through the SkillLocator's slot.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using System.Linq;
using UnityEngine;

namespace EnemiesExpanded.Modules
{
    /// <summary>
    /// What a skill def is made from; CreateSkillDef copies every field.
    /// </summary>
    internal class SkillDefInfo
    {
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public Sprite skillIcon;

        public SerializableEntityStateType activationState;
        /// <summary>
        /// Must match the customName of one of the body's machines, such as a Weapon machine added
        /// by Prefabs.AddEntityStateMachine.
        /// </summary>
        public string activationStateMachineName;
        public InterruptPriority interruptPriority;

        public float baseRechargeInterval;
        public int baseMaxStock;
        public int rechargeStock;
        public int requiredStock;
        public int stockToConsume;

        public bool resetCooldownTimerOnUse;
        public bool fullRestockOnAssign;
        public bool dontAllowPastMaxStocks;
        public bool mustKeyPress;
        public bool beginSkillCooldownOnSkillEnd;

        public bool isCombatSkill;
        public bool canceledFromSprinting;
        public bool cancelSprintingOnActivation;
        public bool forceSprintDuringState;
    }

    internal static class Skills
    {
        internal static void ClearGenericSkills(GameObject bodyPrefab)
        {
            foreach (GenericSkill skill in bodyPrefab.GetComponents<GenericSkill>())
            {
                // Every GenericSkill is removed, but the SkillLocator's slots keep pointing at the
                // destroyed ones until CreateGenericSkillWithSkillFamily replaces them.
                Object.Destroy(skill);
            }
        }

        /// <summary>
        /// Adds a skill with its own empty family, registered, in the slot given.
        /// </summary>
        internal static GenericSkill CreateGenericSkillWithSkillFamily(GameObject bodyPrefab, SkillSlot skillSlot)
        {
            GenericSkill skill = bodyPrefab.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            // The name joins body name, slot name and Family, so TickBody with Primary gives
            // TickBodyPrimaryFamily; two skills in one slot on one body would get the same name.
            skillFamily.name = bodyPrefab.name + skillSlot + "Family";
            skill._skillFamily = skillFamily;
            Content.AddSkillFamily(skillFamily);

            SkillLocator skillLocator = bodyPrefab.GetComponent<SkillLocator>();
            // Only Primary and Secondary are wired into the SkillLocator. A skill made for any
            // other slot is still added and its family registered, but the locator leaves it out.
            switch (skillSlot)
            {
                case SkillSlot.Primary:
                    skillLocator.primary = skill;
                    break;
                case SkillSlot.Secondary:
                    skillLocator.secondary = skill;
                    break;
            }
            return skill;
        }

        internal static SkillDef CreateSkillDef(SkillDefInfo skillDefInfo)
        {
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            // The def's object name and its skillName are the same string.
            skillDef.name = skillDefInfo.skillName;
            skillDef.skillName = skillDefInfo.skillName;
            skillDef.skillNameToken = skillDefInfo.skillNameToken;
            skillDef.skillDescriptionToken = skillDefInfo.skillDescriptionToken;
            skillDef.icon = skillDefInfo.skillIcon;

            skillDef.activationState = skillDefInfo.activationState;
            skillDef.activationStateMachineName = skillDefInfo.activationStateMachineName;
            skillDef.interruptPriority = skillDefInfo.interruptPriority;

            skillDef.baseRechargeInterval = skillDefInfo.baseRechargeInterval;
            skillDef.baseMaxStock = skillDefInfo.baseMaxStock;
            skillDef.rechargeStock = skillDefInfo.rechargeStock;
            skillDef.requiredStock = skillDefInfo.requiredStock;
            skillDef.stockToConsume = skillDefInfo.stockToConsume;

            skillDef.resetCooldownTimerOnUse = skillDefInfo.resetCooldownTimerOnUse;
            skillDef.fullRestockOnAssign = skillDefInfo.fullRestockOnAssign;
            skillDef.dontAllowPastMaxStocks = skillDefInfo.dontAllowPastMaxStocks;
            skillDef.mustKeyPress = skillDefInfo.mustKeyPress;
            skillDef.beginSkillCooldownOnSkillEnd = skillDefInfo.beginSkillCooldownOnSkillEnd;

            skillDef.isCombatSkill = skillDefInfo.isCombatSkill;
            skillDef.canceledFromSprinting = skillDefInfo.canceledFromSprinting;
            skillDef.cancelSprintingOnActivation = skillDefInfo.cancelSprintingOnActivation;
            skillDef.forceSprintDuringState = skillDefInfo.forceSprintDuringState;

            // Each call registers a new def, so calling it twice with one info registers two.
            Content.AddSkillDef(skillDef);
            return skillDef;
        }

        internal static void AddPrimarySkills(GameObject bodyPrefab, params SkillDef[] skillDefs)
        {
            // Throws if the primary slot was never filled by CreateGenericSkillWithSkillFamily.
            AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().primary._skillFamily, skillDefs);
        }

        internal static void AddSecondarySkills(GameObject bodyPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().secondary._skillFamily, skillDefs);
        }

        private static void AddSkillsToFamily(SkillFamily skillFamily, SkillDef[] skillDefs)
        {
            // Concat keeps the existing variants first and appends the new defs in argument order.
            // A family with one variant plus two defs ends with three, and the old variant stays
            // at index 0.
            skillFamily.variants = skillFamily.variants
                .Concat(skillDefs.Select(skillDef => new SkillFamily.Variant { skillDef = skillDef }))
                .ToArray();
        }
    }
}
