using BepInEx.Logging;

namespace EnemiesExpanded
{
    /// <summary>
    /// Holds the plug-in's BepInEx log source for the modules.
    /// </summary>
    internal static class Log
    {
        internal static ManualLogSource logger;

        internal static void Init(ManualLogSource logSource)
        {
            logger = logSource;
        }
    }
}
