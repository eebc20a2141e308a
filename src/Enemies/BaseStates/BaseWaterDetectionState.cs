/*
 * Gives derived states isInWater, which reports whether any water-layer collider, triggers
 * included, overlaps a 0.1-radius sphere centred 0.05 above the body's foot position.
 */
using EnemiesExpanded.Enemies.BaseStates;
using R2API;
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace EnemiesExpanded.Enemies.BaseStates
{
    public class BaseWaterDetectionState : BaseState
    {

        public override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        public bool isInWater()
        {
            Collider[] colliders = Physics.OverlapSphere(base.characterBody.footPosition + new Vector3(0, .05f, 0), 0.1f, LayerIndex.water.mask, QueryTriggerInteraction.Collide);

            return colliders.Length != 0;
        }
    }
}
