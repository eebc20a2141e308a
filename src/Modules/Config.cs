using BepInEx.Configuration;

namespace EnemiesExpanded.Modules
{
    internal static class Config
    {
        /// <summary>
        /// Binds the entry in the plug-in's own BepInEx config file.
        /// </summary>
        internal static ConfigEntry<T> BindAndOptions<T>(string section, string name, T defaultValue, string description)
        {
            return EnemiesExpandedPlugin.instance.Config.Bind(section, name, defaultValue, description);
        }
    }
}
