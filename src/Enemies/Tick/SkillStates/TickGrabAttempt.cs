/*
 * Grab attempt run on the Body state machine. OnEnter plays the grab animation and sets up a
 * target search from the body's position along the model's forward direction, and the search is
 * refreshed every fixed step. If a target turns up, the authority moves the Body machine into
 * TickGrabbingState riding that body; otherwise it returns to main once duration has passed. The
 * forward direction captured on entry is serialized with the state.
 */
using EnemiesExpanded.Enemies.Referables;
using EntityStates;
using RoR2;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace EnemiesExpanded.Enemies.Tick.SkillStates
{
    public class TickGrabAttempt : BaseSkillState
    {
        /// <summary>
        /// Static, so it is shared by every instance: 0.2 seconds of searching before giving up.
        /// </summary>
        public static float duration = 0.2f;

        private Vector3 forwardDirection;
        private Animator animator;

        private BullseyeSearch bullseyeSearch;

        public override void OnEnter()
        {
            base.OnEnter();

            animator = GetModelAnimator();

            PlayAnimation("FullBody, Override", "Attempt_Grab");
            if (base.isAuthority && base.inputBank && base.rigidbodyDirection)
            {
                this.forwardDirection = base.rigidbodyDirection.aimDirection;
            }

            // Origin and direction are fixed at entry, so the search cone does not follow the body
            // during the attempt. It reaches 35 units within 45 degrees, needs line of sight and
            // excludes the tick's own team.
            bullseyeSearch = new BullseyeSearch()
            {
                searchOrigin = base.transform.position,
                searchDirection = modelLocator.modelTransform.forward.normalized,
                filterByLoS = true,
                maxDistanceFilter = 35.0f,
                queryTriggerInteraction = QueryTriggerInteraction.UseGlobal,
                sortMode = BullseyeSearch.SortMode.DistanceAndAngle,
                maxAngleFilter = 45f,
                teamMaskFilter = TeamMask.AllExcept(base.GetTeam())
            };
            bullseyeSearch.RefreshCandidates();
        }

        public override void FixedUpdate()
        {
            CharacterBody grabbedBody = FindGrabTarget();
            if(isAuthority && grabbedBody != null)
            {
                Util.PlaySound("Play_Tick_Grab", gameObject);
                // A hit, like the timeout below, is acted on by the authority alone; other peers
                // get the riding state through network sync.
                outer.SetNextState(new TickGrabbingState() { riddenBody = grabbedBody });
            }
            else if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
            else base.FixedUpdate();
        }

        public override void OnExit()
        {
            // Clears any field-of-view override, -1 being the value for none.
            if (base.cameraTargetParams) base.cameraTargetParams.fovOverride = -1f;
            base.OnExit();
        }

        private CharacterBody FindGrabTarget()
        {
            // Candidates are gathered again on each call, so targets that enter the cone after
            // OnEnter can still be found. With DistanceAndAngle sorting the first result is the
            // pick, and a result without a health component gives null.
            bullseyeSearch.RefreshCandidates();
            if (bullseyeSearch.GetResults().Count() > 0)
            {
                return bullseyeSearch.GetResults().FirstOrDefault().healthComponent?.body;
            }
            else return null;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(this.forwardDirection);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            this.forwardDirection = reader.ReadVector3();
        }
    }
}
