/*
 * Builds the Tick's AI master prefab from its body prefab and gives it four skill drivers. BaseAI
 * checks drivers in the order they are added and takes the first whose conditions pass, so the
 * order here is the priority: grab within 4 units when the primary is ready, otherwise sprint at a
 * target within 45, then chase within 100 with line of sight, and finally chase at any range. Only
 * the first two drivers ignore the node graph and steer straight at the enemy.
 */
using RoR2;
using RoR2.CharacterAI;
using RoR2.Navigation;
using UnityEngine;
using RoR2.Projectile;

using RoR2.Skills;
using static RoR2.CharacterAI.BaseAI;
using static RoR2.CharacterAI.AISkillDriver;
using EnemiesExpanded.Modules;

namespace EnemiesExpanded.Enemies.Tick
{
    public static class TickAI
    {
        public static void Init(GameObject bodyPrefab, string masterName)
        {
            GameObject master = Prefabs.CreateBlankMasterPrefab(bodyPrefab, masterName);

            //Creates a variable for Master.prefab's BaseAI for editing.
            BaseAI baseAI = master.GetComponent<BaseAI>();

            //Modify some vars of our BaseAI, check out the comments to see what does what.
            baseAI.aimVectorDampTime = 0.1f; //Some funny movement smoothing
            baseAI.aimVectorMaxSpeed = 180; //Cap on turning speed
            baseAI.fullVision = true; //Sees through walls
            baseAI.xrayVision = true; //No line of sight needed.
            // Spawning asks for the ground node graph, so this master is placed on ground nodes
            // rather than air ones.
            baseAI.desiredSpawnNodeGraphType = RoR2.Navigation.MapNodeGroup.GraphType.Ground;

            AISkillDriver skillDriverGrab = master.AddComponent<AISkillDriver>();
            skillDriverGrab.customName = "Grab";
            skillDriverGrab.skillSlot = SkillSlot.Primary;
            skillDriverGrab.requiredSkill = null;
            // With requireSkillReady set, the grab driver is skipped while the primary is on
            // cooldown, and selection falls through to the chase drivers.
            skillDriverGrab.requireSkillReady = true;
            skillDriverGrab.requireEquipmentReady = false;
            // Infinite bounds on both health fractions mean neither the Tick's health nor the
            // target's ever blocks this driver.
            skillDriverGrab.minUserHealthFraction = float.NegativeInfinity;
            skillDriverGrab.maxUserHealthFraction = float.PositiveInfinity;
            skillDriverGrab.minTargetHealthFraction = float.NegativeInfinity;
            skillDriverGrab.maxTargetHealthFraction = float.PositiveInfinity;
            // A minimum of -1 lets every distance from zero up to 4 pass, so the grab can start at
            // point blank as well as at full reach.
            skillDriverGrab.minDistance = -1;
            skillDriverGrab.maxDistance = 4;
            skillDriverGrab.selectionRequiresTargetLoS = false;
            skillDriverGrab.selectionRequiresOnGround = false;
            skillDriverGrab.selectionRequiresAimTarget = false;
            skillDriverGrab.maxTimesSelected = -1;
            skillDriverGrab.moveTargetType = TargetType.CurrentEnemy;
            skillDriverGrab.activationRequiresTargetLoS = false;
            skillDriverGrab.activationRequiresAimTargetLoS = false;
            skillDriverGrab.activationRequiresAimConfirmation = false;
            skillDriverGrab.movementType = MovementType.ChaseMoveTarget;
            skillDriverGrab.moveInputScale = 1;
            skillDriverGrab.aimType = AimType.AtMoveTarget;
            skillDriverGrab.ignoreNodeGraph = true;
            skillDriverGrab.shouldSprint = false;
            skillDriverGrab.shouldFireEquipment = false;
            // TapContinuous taps the primary button rather than holding it down while this driver
            // stays selected.
            skillDriverGrab.buttonPressType = ButtonPressType.TapContinuous;
            skillDriverGrab.driverUpdateTimerOverride = -1f;
            // After this driver has run, the AI drops its current enemy at the next driver choice
            // and picks a target again.
            skillDriverGrab.resetCurrentEnemyOnNextDriverSelection = true;
            skillDriverGrab.noRepeat = false;
            // Pointing the override at itself makes the grab driver the first candidate at the
            // next selection too, so it keeps control while its conditions still hold.
            skillDriverGrab.nextHighPriorityOverride = skillDriverGrab;

            AISkillDriver skillDriverChase = master.AddComponent<AISkillDriver>();
            skillDriverChase.customName = "Chase";
            // SkillSlot.None makes this driver move only and never fire a skill; it covers 0 to 45
            // units, so a target within 4 that the grab skipped, for example during cooldown,
            // lands here.
            skillDriverChase.skillSlot = SkillSlot.None;
            skillDriverChase.requireSkillReady = false;
            skillDriverChase.minDistance = 0;
            skillDriverChase.maxDistance = 45;
            skillDriverChase.moveTargetType = TargetType.CurrentEnemy;
            skillDriverChase.activationRequiresTargetLoS = false;
            skillDriverChase.activationRequiresAimTargetLoS = false;
            skillDriverChase.activationRequiresAimConfirmation = false;
            skillDriverChase.movementType = MovementType.ChaseMoveTarget;
            skillDriverChase.moveInputScale = 1;
            skillDriverChase.aimType = AimType.MoveDirection;
            skillDriverChase.buttonPressType = ButtonPressType.Hold;
            skillDriverChase.ignoreNodeGraph = true;
            // Only this chase driver sets shouldSprint; the other two chase drivers leave it at
            // its default.
            skillDriverChase.shouldSprint = true;

            //Medium
            AISkillDriver skillDriverChaseLoS = master.AddComponent<AISkillDriver>();
            skillDriverChaseLoS.customName = "Chase LoS";
            skillDriverChaseLoS.skillSlot = SkillSlot.None;
            skillDriverChaseLoS.requireSkillReady = false;
            skillDriverChaseLoS.minDistance = 0;
            skillDriverChaseLoS.maxDistance = 100;
            skillDriverChaseLoS.moveTargetType = TargetType.CurrentEnemy;
            // Line of sight is needed at activation, so a hidden target between 45 and 100 units
            // away falls through to Chase Far.
            skillDriverChaseLoS.activationRequiresTargetLoS = true;
            skillDriverChaseLoS.activationRequiresAimTargetLoS = false;
            skillDriverChaseLoS.activationRequiresAimConfirmation = false;
            skillDriverChaseLoS.movementType = MovementType.ChaseMoveTarget;
            skillDriverChaseLoS.moveInputScale = 1;
            skillDriverChaseLoS.aimType = AimType.MoveDirection;
            skillDriverChaseLoS.buttonPressType = ButtonPressType.Hold;

            //Far
            AISkillDriver skillDriverChaseFar = master.AddComponent<AISkillDriver>();
            skillDriverChaseFar.customName = "Chase Far";
            skillDriverChaseFar.skillSlot = SkillSlot.None;
            skillDriverChaseFar.requireSkillReady = false;
            skillDriverChaseFar.minDistance = 0;
            // An infinite maximum and no line of sight condition make this the catch-all that
            // matches at any range once the drivers above it fail.
            skillDriverChaseFar.maxDistance = float.PositiveInfinity;
            skillDriverChaseFar.moveTargetType = TargetType.CurrentEnemy;
            skillDriverChaseFar.activationRequiresTargetLoS = false;
            skillDriverChaseFar.activationRequiresAimTargetLoS = false;
            skillDriverChaseFar.activationRequiresAimConfirmation = false;
            skillDriverChaseFar.movementType = MovementType.ChaseMoveTarget;
            skillDriverChaseFar.moveInputScale = 1;
            skillDriverChaseFar.aimType = AimType.MoveDirection;
            skillDriverChaseFar.buttonPressType = ButtonPressType.Hold;
        }
    }
}
