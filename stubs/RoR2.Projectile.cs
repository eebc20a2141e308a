// Stand-in for the game's projectile components (host), kept as set.
using UnityEngine;

namespace RoR2.Projectile
{
    public class ProjectileController : MonoBehaviour
    {
        public GameObject ghostPrefab;
        public string startSound;
    }

    public class ProjectileGhostController : MonoBehaviour { }

    /// <summary>
    /// Fields only: unlike the game's, this stub never explodes or deals damage.
    /// </summary>
    public class ProjectileImpactExplosion : MonoBehaviour
    {
        public float blastRadius, blastDamageCoefficient, lifetime, lifetimeAfterImpact;
        public BlastAttack.FalloffModel falloffModel;
        public bool destroyOnEnemy, timerAfterImpact;
        public GameObject impactEffect;
        public NetworkSoundEventDef lifetimeExpiredSound;
    }
}
