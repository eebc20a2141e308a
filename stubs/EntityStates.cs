// Stand-in for the game's EntityStates (host): the state base classes, run by the
// EntityStateMachine stand-in, with helpers that read the state's own game object. Not the
// game's code.
using RoR2;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates
{
    public enum InterruptPriority { Any, PrioritySkill, Frozen, Death }

    public struct SerializableEntityStateType
    {
        public Type stateType;
        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
        public EntityState Instantiate() => (EntityState)Activator.CreateInstance(stateType);
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge;

        protected GameObject gameObject => outer.gameObject;
        protected Transform transform => outer.transform;
        /// <summary>
        /// Always true in this stub. In the game it is true only where this instance has network
        /// authority over the object.
        /// </summary>
        protected bool isAuthority => true;
        protected CharacterBody characterBody => gameObject.GetComponent<CharacterBody>();
        protected InputBankTest inputBank => gameObject.GetComponent<InputBankTest>();
        protected SkillLocator skillLocator => gameObject.GetComponent<SkillLocator>();
        protected ModelLocator modelLocator => gameObject.GetComponent<ModelLocator>();
        protected RigidbodyMotor rigidbodyMotor => gameObject.GetComponent<RigidbodyMotor>();
        protected RigidbodyDirection rigidbodyDirection => gameObject.GetComponent<RigidbodyDirection>();
        protected RailMotor railMotor => gameObject.GetComponent<RailMotor>();
        protected CameraTargetParams cameraTargetParams => gameObject.GetComponent<CameraTargetParams>();

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
        public virtual void Update() { }
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
        public virtual void OnSerialize(NetworkWriter writer) { }
        public virtual void OnDeserialize(NetworkReader reader) { }

        protected static void Destroy(UnityEngine.Object obj) => UnityEngine.Object.Destroy(obj);
        protected float GetDeltaTime() => Time.deltaTime;

        protected Transform GetModelTransform() => modelLocator ? modelLocator.modelTransform : null;

        protected Animator GetModelAnimator()
        {
            Transform model = GetModelTransform();
            return model ? model.GetComponent<Animator>() : null;
        }

        protected void PlayAnimation(string layerName, string animationStateName)
        {
            Animator animator = GetModelAnimator();
            if (animator) animator.Play(animationStateName, animator.GetLayerIndex(layerName));
        }

        /// <summary>
        /// Always the zeroed default in this stub, whereas the game reads these parameters from the
        /// body's own smoothing component.
        /// </summary>
        protected void GetBodyAnimatorSmoothingParameters(out BodyAnimatorSmoothingParameters.SmoothingParameters smoothingParameters) =>
            smoothingParameters = default;

        protected Ray GetAimRay() => inputBank ? new Ray(inputBank.aimOrigin, inputBank.aimDirection) : new Ray(transform.position, transform.forward);

        protected TeamIndex GetTeam()
        {
            TeamComponent team = gameObject.GetComponent<TeamComponent>();
            return team ? team.teamIndex : TeamIndex.None;
        }
    }

    public class BaseState : EntityState
    {
        protected float damageStat => characterBody.damage;
        protected float attackSpeedStat => characterBody.attackSpeed;

        protected bool RollCrit() => new System.Random().NextDouble() * 100 < characterBody.crit;
    }

    public class BaseSkillState : BaseState { }
    public class GenericCharacterMain : BaseState { }
    public class GenericCharacterDeath : BaseState { }
    public class Idle : EntityState { }
}
