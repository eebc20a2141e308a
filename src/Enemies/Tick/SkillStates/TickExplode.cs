/*
 * Self-detonation run on the Weapon state machine. It plays the explode animation, waits a
 * duration that shrinks with attack speed, then returns to main. OnExit builds and fires an
 * armor-bypassing blast around the body's core, along with a local effect and sound.
 * TickGrabbingState starts this state after four seconds of riding.
 */
using EntityStates;
using RoR2;
using EnemiesExpanded.Modules;
using UnityEngine;
using RoR2.Projectile;
using EnemiesExpanded.Enemies.Referables;

namespace EnemiesExpanded.Enemies.Tick.SkillStates
{
    public class TickExplode : BaseSkillState
    {
        /// <summary>
        /// Damage coefficient: the blast's base damage is this times damageStat, e.g. 17 × 12 = 204
        /// at a damage stat of 12.
        /// </summary>
        public float attackDamage = 17.0f;
        public float attackRadius = 6.0f;
        public float attackForce = 40.0f;
        public float baseDuration = 0.5f;

        /// <summary>
        /// Used as the blast's bonusForce; it stays zero unless whoever creates the state sets it.
        /// </summary>
        public Vector3 forceDirection;

        public BlastAttack attack;

        private float duration;

        public GameObject explosionEffect;

        public override void OnEnter()
        {
            base.OnEnter();

            // E.g. 0.5 seconds at attack speed 1, 0.25 seconds at attack speed 2.
            duration = baseDuration / attackSpeedStat;

            PlayAnimation("FullBody, Override", "dieexplode");
        }

        public override void FixedUpdate()
        {
            if (fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
            else base.FixedUpdate();
        }

        /// <summary>
        /// The blast and effect are made here, not in OnEnter, so they happen once whenever the
        /// state is left, including when interrupted; only the authority fires the blast.
        /// </summary>
        public override void OnExit()
        {
            // The crit is rolled once here; SweetSpot falloff, NeverHitSelf filtering and armor
            // bypass all apply to this single blast.
            attack = new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                baseForce = attackForce,
                bonusForce = forceDirection,
                baseDamage = attackDamage * damageStat,
                damageType = DamageType.BypassArmor,
                crit = RollCrit(),
                radius = attackRadius,
                teamIndex = GetTeam(),
                attackerFiltering = RoR2.AttackerFiltering.NeverHitSelf,
                damageColorIndex = RoR2.DamageColorIndex.WeakPoint,
                falloffModel = BlastAttack.FalloffModel.SweetSpot,
                position = characterBody.corePosition
            };

            explosionEffect = UnityEngine.Object.Instantiate(EnemyExpandedAssets.tickExplosionEffect);
            explosionEffect.transform.position = characterBody.corePosition;

            Util.PlaySound("Play_scav_attack2_explode", gameObject);

            if (isAuthority) attack.Fire();

            base.OnExit();
        }
    }
}
