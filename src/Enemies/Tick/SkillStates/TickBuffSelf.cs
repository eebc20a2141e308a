/*
 * On the server, gives the body a one-second tickSpeedBuff, which TickEnemy's stat hook turns into
 * extra move speed, then returns to the main state within the same OnEnter.
 */
using EntityStates;
using RoR2;
using UnityEngine.Networking;
using EnemiesExpanded.Enemies.Referables;

namespace EnemiesExpanded.Enemies.Tick.SkillStates
{
    public class TickBuffSelf : BaseSkillState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            if (NetworkServer.active)
            {
                base.characterBody.AddTimedBuff(Buffs.tickSpeedBuff, 1);
            }
            outer.SetNextStateToMain();
        }
    }
}
