using RoR2;

namespace EnemiesExpanded.Characters.Referables
{
    public static class EnemyUnlockables
    {
        public static UnlockableDef tickLog;

        public static void Init()
        {
            // The second string matches the WELRERENTICK_UNLOCKABLE text key added in EnemyTokens.
            tickLog = Modules.Content.CreateAndAddUnlockableDef("Log.Tick", "WELRERENTICK_UNLOCKABLE");
        }
    }
}
