/*
 * Riding state used after a successful grab. On top of BaseRidingState, it plays the grab idle
 * animation, loops a sound and, on the server, grants tickArmorBuff (125 armor through TickEnemy's
 * hook) until exit. After four seconds, the authority starts TickExplode on the Weapon machine.
 */
using EnemiesExpanded.Enemies.BaseStates;
using EnemiesExpanded.Enemies.Referables;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace EnemiesExpanded.Enemies.Tick.SkillStates
{
    public class TickGrabbingState : BaseRidingState
    {
        /// <summary>
        /// Playing ID returned by Util.PlaySound, kept so OnExit can stop this loop.
        /// </summary>
        private uint loopSfx;
        private float grabIdleBlendVal;
        private bool explodeSent;

        public override void OnEnter()
        {
            base.OnEnter();
            base.PlayAnimation("FullBody, Override", "Grab_Idle");

            loopSfx = Util.PlaySound("Play_scav_attack2_fly_loop", gameObject);

            if (NetworkServer.active)
            {
                base.characterBody.AddBuff(Buffs.tickArmorBuff);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Grows by the delta time every fixed step with no cap, driving the IdleBlend animator
            // parameter.
            grabIdleBlendVal += GetDeltaTime();

            GetModelAnimator().SetFloat("IdleBlend", grabIdleBlendVal);

            // The explosion state is set once, at four seconds; setting it again would replace the
            // running one, whose exit fires the blast.
            if (fixedAge >= 4 && isAuthority && !explodeSent)
            {
                explodeSent = true;
                EntityStateMachine.FindByCustomName(gameObject, "Weapon").SetNextState(new TickExplode());
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            AkSoundEngine.StopPlayingID(loopSfx);
            PlayAnimation("FullBody, Override", "BufferEmpty");

            if (NetworkServer.active)
            {
                base.characterBody.RemoveBuff(Buffs.tickArmorBuff);
            }
        }
    }
}
