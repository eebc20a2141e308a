/*
 * Spawn state: plays the spawn animation and sound, then returns to main after 1.75 seconds. Its
 * Death minimum priority lets only death-level interrupts end it early.
 */
using EntityStates;
using RoR2;

namespace EnemiesExpanded.Enemies.Tick.SkillStates
{
    public class TickSpawnState : BaseState
    {
        private float duration = 1.75f;
        public override void OnEnter()
        {
            base.OnEnter();

            PlayAnimation("Body", "Spawn");
            Util.PlaySound("Play_Tick_Spawn", gameObject);
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }

    }
}
