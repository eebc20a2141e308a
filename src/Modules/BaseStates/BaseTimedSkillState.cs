using EntityStates;

namespace EnemiesExpanded.Modules.BaseStates
{
    /// <summary>
    /// A skill state that lasts TimedBaseDuration / attack speed and has a cast window between two
    /// fractions of that duration: OnCastEnter runs once as it opens, OnCastFixedUpdate each step
    /// inside it, OnCastExit once as it closes. By default the window runs to the end.
    /// </summary>
    public abstract class BaseTimedSkillState : BaseSkillState
    {
        public abstract float TimedBaseDuration { get; }
        public virtual float TimedBaseCastStartPercentTime => 0f;
        public virtual float TimedBaseCastEndPercentTime => 1f;

        protected float duration;
        protected float castStartTime;
        protected float castEndTime;
        protected bool hasFired;
        protected bool hasExited;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = TimedBaseDuration / attackSpeedStat;
            castStartTime = TimedBaseCastStartPercentTime * duration;
            castEndTime = TimedBaseCastEndPercentTime * duration;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (!hasFired && fixedAge >= castStartTime)
            {
                hasFired = true;
                OnCastEnter();
            }
            if (hasFired && !hasExited)
            {
                if (fixedAge < castEndTime)
                {
                    OnCastFixedUpdate();
                }
                else
                {
                    hasExited = true;
                    OnCastExit();
                }
            }
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        protected virtual void OnCastEnter()
        {
        }

        protected virtual void OnCastFixedUpdate()
        {
        }

        protected virtual void OnCastExit()
        {
        }
    }
}
