/*
 * Death state for the tick. It destroys the model objects at once, spawns the explosion effect at
 * the body's core position and, on the server, destroys the whole body object.
 */
using EnemiesExpanded.Enemies.Referables;
using EntityStates;
using UnityEngine;
using UnityEngine.Networking;

namespace EnemiesExpanded.Enemies.Tick.SkillStates
{
    public class TickDeathState : GenericCharacterDeath
    {
        public static GameObject initialExplosion = EnemyExpandedAssets.tickExplosionEffect;
        public override void OnEnter()
        {
            base.OnEnter();

            if (modelLocator)
            {
                if (modelLocator.modelBaseTransform)
                {
                    Destroy(modelLocator.modelBaseTransform.gameObject);
                }

                if (modelLocator.modelTransform)
                {
                    Destroy(modelLocator.modelTransform.gameObject);
                }
            }

            // The effect is made with a plain Instantiate on whichever peer runs this state, not
            // spawned over the network.
            initialExplosion = UnityEngine.Object.Instantiate(EnemyExpandedAssets.tickExplosionEffect);
            initialExplosion.transform.position = characterBody.corePosition;

            if (NetworkServer.active)
            {
                Destroy(gameObject);
            }
        }
    }
}
