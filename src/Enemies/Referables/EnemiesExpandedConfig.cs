/*
 * Holds the mod's enemy config entries and binds them, through the mod's config helper, under one
 * "Enemies" section of the BepInEx config file.
 */
using BepInEx.Configuration;

namespace EnemiesExpanded.Enemies.Referables
{
    public static class EnemiesExpandedConfig
    {
        public static ConfigEntry<bool> enableThqwarp;
        public static ConfigEntry<bool> enableCarp;
        public static ConfigEntry<bool> enableSculk;
        public static ConfigEntry<float> sculkChance;

        public static void Init()
        {
            string section = "Enemies";

            // Defaults to true, so Thqwarps spawn unless the player turns this off.
            enableThqwarp = Modules.Config.BindAndOptions(section,
                "Enable Thqwarp",
                true,
                "Enables Thqwarps to spawn");
        }
    }
}
