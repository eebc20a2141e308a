/*
 * Creates and registers three buff definitions at load: a latch armor buff whose icon comes from
 * the supplied bundle, a speed buff with no icon, and a submerged buff that reuses the game's
 * hidden invincibility icon.
 */
using RoR2;
using UnityEngine;

namespace EnemiesExpanded.Enemies.Referables
{
    public static class Buffs
    {
        public static BuffDef tickArmorBuff;
        public static BuffDef tickSpeedBuff;
        public static BuffDef carpWaterBuff;

        public static void Init(AssetBundle assetBundle)
        {
            // Every buff here is given white as its color and false for both trailing flags, so
            // all three share the same flag settings.
            tickArmorBuff = Modules.Content.CreateAndAddBuff("ThqwarpLatchArmor",
                assetBundle.LoadAsset<Sprite>("texTqwibBuff"),
                Color.white,
                false,
                false);

            tickSpeedBuff = Modules.Content.CreateAndAddBuff("ThqwarpSpeed",
                null,
                Color.white,
                false,
                false);

            //Stolen from mithrix combat sim since he's also invulnerable
            carpWaterBuff = Modules.Content.CreateAndAddBuff("CarpSubmerged",
                LegacyResourcesAPI.Load<BuffDef>("BuffDefs/HiddenInvincibility").iconSprite,
                Color.white,
                false,
                false);
        }
    }
}
