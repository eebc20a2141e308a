/*
 * Two skeleton skill states built on BaseTimedSkillState, each with a 1.5 second base duration, a
 * cast window that starts at 20 percent, and empty cast hooks.
 */
using EntityStates;
using UnityEngine;

namespace EnemiesExpanded.Modules.BaseStates
{
    public class ExampleTimedSkillState : BaseTimedSkillState
    {
        public override float TimedBaseDuration => 1.5f;
        /// <summary>
        /// With the 1.5 second base, the cast window opens at 0.3 seconds and, going by the 0.9 end
        /// percent below, closes at 1.35 seconds.
        /// </summary>
        public override float TimedBaseCastStartPercentTime => 0.2f;
        public override float TimedBaseCastEndPercentTime => 0.9f;
        protected override void OnCastEnter()
        {
        }

        protected override void OnCastFixedUpdate()
        {
        }

        protected override void OnCastExit()
        {
        }
    }

    public class ExampleDelayedSkillState : BaseTimedSkillState
    {
        public override float TimedBaseDuration => 1.5f;
        public override float TimedBaseCastStartPercentTime => 0.2f;
        protected override void OnCastEnter()
        {
        }
    }
}
