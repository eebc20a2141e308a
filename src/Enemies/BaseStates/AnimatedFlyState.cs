/*
 * Runs as the main state of a flying, rigidbody-driven body. Each fixed step, the authority copies
 * input into the rigidbody motor and aim direction and fires any held skill slots. Each rendered
 * frame, movement values are fed to the model's animator. OnEnter records which components exist
 * in the has* flags and snaps the animator to Idle; UpdateAnimationParameters relies on
 * hasModelAnimator, so OnEnter must run first. Subclasses can block individual skill slots by
 * overriding CanExecuteSkill.
 */
using RoR2;
using UnityEngine;
using EntityStates;

namespace EnemiesExpanded.Enemies.BaseStates
{
    public class AnimatedFlyState : BaseState
    {
        /// <summary>
        /// Held state of each skill button, refreshed every fixed step from the input bank on the
        /// authority. Without an input bank they keep their last values, and being public they can
        /// also be set from outside to trigger skills.
        /// </summary>
        public bool skill1InputReceived;
        public bool skill2InputReceived;
        public bool skill3InputReceived;
        public bool skill4InputReceived;

        protected Animator modelAnimator;
        protected bool useRootMotion;

        protected CharacterAnimParamAvailability characterAnimParamAvailability;
        private CharacterAnimatorWalkParamCalculator animatorWalkParamCalculator;
        private BodyAnimatorSmoothingParameters.SmoothingParameters smoothingParameters;

        /// <summary>
        /// Set once in OnEnter through Unity's object-to-bool conversion, so a component destroyed
        /// later still reads as present here.
        /// </summary>
        protected bool hasCharacterBody;
        protected bool hasRailMotor;
        protected bool hasCameraTargetParams;
        protected bool hasSkillLocator;
        protected bool hasModelAnimator;
        protected bool hasInputBank;
        protected bool hasRootMotionAccumulator;

        public override void OnEnter()
        {
            base.OnEnter();
            
            modelAnimator = GetModelAnimator();
            GetBodyAnimatorSmoothingParameters(out smoothingParameters);

            hasCharacterBody = characterBody;
            hasRailMotor = railMotor;
            hasCameraTargetParams = cameraTargetParams;
            hasSkillLocator = skillLocator;
            hasModelAnimator = modelAnimator;
            hasInputBank = inputBank;
            

            // Cross-fades the Body layer to Idle over 0.1 seconds, and Update(0f) evaluates the
            // animator at once so the transition starts before the next frame.
            if (modelAnimator)
            {
                characterAnimParamAvailability = CharacterAnimParamAvailability.FromAnimator(modelAnimator);
                int layerIndex = modelAnimator.GetLayerIndex("Body");
                modelAnimator.CrossFadeInFixedTime("Idle", 0.1f, layerIndex);
                modelAnimator.Update(0f);
            }
        }

        public override void Update()
        {
            base.Update();
            // Skips frames with zero delta time, such as while the game is paused.
            if (Time.deltaTime > 0.0f)
            {
                UpdateAnimationParameters();
            }

        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            PerformInputs();
        }

        /// <summary>
        /// Hook for subclasses to block a skill slot; the base allows every slot.
        /// </summary>
        protected virtual bool CanExecuteSkill(GenericSkill skillSlot)
        {
            return true;
        }

        protected void PerformInputs()
        {
            if (!isAuthority) return;
            
            if (inputBank)
            {
                // Scales the input vector by moveSpeed, so an input of length 1 at moveSpeed 8.5
                // gives a move vector of length 8.5.
                if (rigidbodyMotor) rigidbodyMotor.moveVector = inputBank.moveVector * characterBody.moveSpeed;
                if (rigidbodyDirection) rigidbodyDirection.aimDirection = GetAimRay().direction;
                
                skill1InputReceived = inputBank.skill1.down;
                skill2InputReceived = inputBank.skill2.down;
                skill3InputReceived = inputBank.skill3.down;
                skill4InputReceived = inputBank.skill4.down;
            }

            if (skillLocator)
            {
                // A slot fires only if its button is held, the slot exists and CanExecuteSkill
                // allows it; ExecuteIfReady then passes over slots that are not ready.
                if (skill1InputReceived && skillLocator.primary && CanExecuteSkill(skillLocator.primary))
                {
                    skillLocator.primary.ExecuteIfReady();
                }
                if (skill2InputReceived && skillLocator.secondary && CanExecuteSkill(skillLocator.secondary))
                {
                    skillLocator.secondary.ExecuteIfReady();
                }
                if (skill3InputReceived && skillLocator.utility && CanExecuteSkill(skillLocator.utility))
                {
                    skillLocator.utility.ExecuteIfReady();
                }
                if (skill4InputReceived && skillLocator.special && CanExecuteSkill(skillLocator.special))
                {
                    skillLocator.special.ExecuteIfReady();
                }
            }
        }
        
        protected void UpdateAnimationParameters()
        {
            if (!hasModelAnimator) return;

            float deltaTime = GetDeltaTime(); // Passed as a parameter down below
            Vector3 inputNormal = inputBank ? inputBank.moveVector : Vector3.zero; // Same as InputBank.moveVector

            // Needs both nonzero input and a positive move speed, so a body with moveSpeed 0 does
            // not report moving even while input is held.
            bool isMoving = inputNormal != Vector3.zero && characterBody.moveSpeed > Mathf.Epsilon;
            // The walk calculator takes the input and the facing direction (aim direction, or the
            // body's forward without a rigidbody direction); its animatorWalkSpeed x and y feed
            // forwardSpeed and rightSpeed below.
            animatorWalkParamCalculator.Update(inputNormal, rigidbodyDirection ? rigidbodyDirection.aimDirection : transform.forward,
                ref smoothingParameters, deltaTime);
            modelAnimator.SetFloat("walkSpeed", characterBody.moveSpeed);
            modelAnimator.SetBool("isMoving", isMoving);
            modelAnimator.SetBool("isSprinting", characterBody.isSprinting);
            // This SetFloat overload eases the parameter toward the target over the damp time
            // instead of jumping to it.
            modelAnimator.SetFloat("forwardSpeed", animatorWalkParamCalculator.animatorWalkSpeed.x, smoothingParameters.forwardSpeedSmoothDamp, Time.deltaTime);
            modelAnimator.SetFloat("rightSpeed", animatorWalkParamCalculator.animatorWalkSpeed.y, smoothingParameters.rightSpeedSmoothDamp, Time.deltaTime);
        }
    }
}
