// Stand-in for the game's monster AI (host): the master's settings and skill drivers, kept as
// set. The example holds the tick's inputs itself, as its AI would.
using RoR2.Navigation;
using RoR2.Skills;
using UnityEngine;

namespace RoR2.CharacterAI
{
    public class BaseAI : MonoBehaviour
    {
        public float aimVectorDampTime, aimVectorMaxSpeed;
        public bool fullVision, xrayVision;
        public MapNodeGroup.GraphType desiredSpawnNodeGraphType;
    }

    public class AISkillDriver : MonoBehaviour
    {
        public enum TargetType { CurrentEnemy }
        public enum MovementType { ChaseMoveTarget }
        public enum AimType { AtMoveTarget, MoveDirection }
        public enum ButtonPressType { Hold, TapContinuous }

        public string customName;
        public SkillSlot skillSlot;
        public SkillDef requiredSkill;
        public bool requireSkillReady, requireEquipmentReady, selectionRequiresTargetLoS, selectionRequiresOnGround, selectionRequiresAimTarget;
        public float minUserHealthFraction, maxUserHealthFraction, minTargetHealthFraction, maxTargetHealthFraction, minDistance, maxDistance;
        public int maxTimesSelected;
        public TargetType moveTargetType;
        public bool activationRequiresTargetLoS, activationRequiresAimTargetLoS, activationRequiresAimConfirmation;
        public MovementType movementType;
        public float moveInputScale, driverUpdateTimerOverride;
        public AimType aimType;
        public bool ignoreNodeGraph, shouldSprint, shouldFireEquipment, resetCurrentEnemyOnNextDriverSelection, noRepeat;
        public ButtonPressType buttonPressType;
        public AISkillDriver nextHighPriorityOverride;
    }
}

namespace RoR2
{
    /// <summary>
    /// Keeps only the body prefab in this stub, whereas the game's CharacterMaster also spawns that
    /// body and tracks its money and team.
    /// </summary>
    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
    }
}
