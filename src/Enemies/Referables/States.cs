/*
 * Registers the Tick's entity state types, plus the shared animated fly state, with the mod's
 * content so the game can find them; a state class left off this list can't be used through the
 * content pack.
 */
using EnemiesExpanded.Enemies.BaseStates;
using EnemiesExpanded.Enemies.Tick.SkillStates;
using EnemiesExpanded.Modules;


namespace EnemiesExpanded.Enemies.Referables
{
    public static class States
    {
        public static void Init()
        {
            Content.AddEntityState(typeof(TickSpawnState));
            Content.AddEntityState(typeof(TickDeathState));
            Content.AddEntityState(typeof(TickExplode));
            Content.AddEntityState(typeof(TickGrabAttempt));
            Content.AddEntityState(typeof(TickGrabbingState));
            Content.AddEntityState(typeof(TickBuffSelf));
            Content.AddEntityState(typeof(AnimatedFlyState));
        }
    }
}
