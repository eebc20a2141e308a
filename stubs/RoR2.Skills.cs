// Stand-in for the game's skill definitions (host).
using EntityStates;
using UnityEngine;

namespace RoR2.Skills
{
    /// <summary>
    /// Only Primary and Secondary exist here; the game's enum also has Utility and Special.
    /// </summary>
    public enum SkillSlot { None = -1, Primary, Secondary }

    public class SkillDef : ScriptableObject
    {
        public string skillName, skillNameToken, skillDescriptionToken, activationStateMachineName;
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public InterruptPriority interruptPriority;
        public float baseRechargeInterval;
        public int baseMaxStock, rechargeStock, requiredStock, stockToConsume;
        public bool resetCooldownTimerOnUse, fullRestockOnAssign, dontAllowPastMaxStocks, mustKeyPress, beginSkillCooldownOnSkillEnd;
        public bool isCombatSkill, canceledFromSprinting, cancelSprintingOnActivation, forceSprintDuringState;
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
        }

        public Variant[] variants = new Variant[0];
    }
}
