/*
 * Loads and builds the shared assets the mod's enemies use, then keeps them in public static
 * fields for other code to read. Init stores the asset bundle and then runs the creation steps in
 * a fixed order: a sound event, effects, the bomb projectile, the tick materials, a bouncy physics
 * material and the tick family. Many lookups pull base game assets through Addressables and block
 * on WaitForCompletion, so Init holds the calling thread until each of those loads finishes.
 */
using BepInEx.Bootstrap;
using EntityStates;
using EnemiesExpanded.Modules;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Asset = EnemiesExpanded.Modules.Asset;

namespace EnemiesExpanded.Enemies.Referables
{
    public static class EnemyExpandedAssets
    {
#region Families
        public static FamilyDirectorCardCategorySelection tickFamily;
#endregion

#region Materials
        public static Material tickMatOuter;
        public static Material tickMatInner;
        public static Material tickMatCore;
        public static Material carpBodyMat;
        public static Material carpSpearMat;
        public static Material carpBubbleMat;

        public static Material carpOverlayMat;
#endregion

#region Effects
        public static GameObject swordSwingEffect;
        public static GameObject swordHitImpactEffect;
        public static GameObject tickExplosionEffect;
#endregion

#region PhysMats
        public static PhysicMaterial bouncePhysMat;
        #endregion
#region Network Sound Events
        public static NetworkSoundEventDef swordHitSoundEvent;
#endregion

#region Projectiles
        public static GameObject bombProjectilePrefab;
#endregion
        /// <summary>
        /// Set only by Init, and every Create method reads it, so calling CreateFamilies, the one
        /// public creation step, before Init throws a null reference.
        /// </summary>
        private static AssetBundle _assetBundle;
        public static void Init(AssetBundle assetBundle)
        {
            _assetBundle = assetBundle;
            swordHitSoundEvent = Content.CreateAndAddNetworkSoundEventDef("HenrySwordHit");
            // CreateEffects has to run before CreateProjectiles, because the bomb copies
            // tickExplosionEffect into its impact effect while it is being built; run the other
            // way round, the bomb would hold a null effect.
            CreateEffects();
            CreateProjectiles();
            CreateMaterials();
            CreatePhysMaterials();
            CreateFamilies();
        }

#region Assets
        private static void CreateEffects()
        {
            CreateBombExplosionEffect();
            swordSwingEffect = Asset.LoadEffect(_assetBundle,"HenrySwordSwingEffect",true);
            swordHitImpactEffect = Asset.LoadEffect(_assetBundle, "ImpactHenrySlash","");
        }

        private static void CreateMaterials()
        {
            // Each tick material is read from the bundle and then has its shader texture slots
            // filled with base game and DLC textures; if the bundle lacks the material, the
            // SetTexture call that follows throws.
            tickMatOuter = _assetBundle.LoadAsset<Material>("matTickOuter");
            tickMatOuter.SetTexture("_FresnelRamp", Addressables.LoadAssetAsync<Texture>("RoR2/Base/Common/ColorRamps/texRampArcaneCircle.png").WaitForCompletion());
            tickMatOuter.SetTexture("_FlowTex", Addressables.LoadAssetAsync<Texture>("RoR2/Base/Common/TiledTextures/texCloudOrganic1.png").WaitForCompletion());
            tickMatOuter.SetTexture("_FlowHeightmap", Addressables.LoadAssetAsync<Texture>("RoR2/Base/Common/TiledTextures/texCloudOrganicNormal.png").WaitForCompletion());
            tickMatOuter.SetTexture("_FlowHeightRamp", Addressables.LoadAssetAsync<Texture>("RoR2/DLC2/Chef/texChefOilDecalRamp.png").WaitForCompletion());
            
            tickMatInner = _assetBundle.LoadAsset<Material>("matTickInner");
            tickMatInner.SetTexture("_FresnelRamp", Addressables.LoadAssetAsync<Texture>("RoR2/Base/Common/ColorRamps/texRampArcaneCircle.png").WaitForCompletion());
            tickMatInner.SetTexture("_FlowTex", Addressables.LoadAssetAsync<Texture>("RoR2/Base/Common/ColorRamps/texBehemothRamp.png").WaitForCompletion());
            tickMatInner.SetTexture("_FlowHeightmap", Addressables.LoadAssetAsync<Texture>("RoR2/Base/Common/TiledTextures/texCloudOrganicNormal.png").WaitForCompletion());

            tickMatCore = _assetBundle.LoadAsset<Material>("matTickCore");
            tickMatCore.SetTexture("_FresnelRamp", Addressables.LoadAssetAsync<Texture>("RoR2/DLC1/Common/ColorRamps/texGeepRamp.png").WaitForCompletion());
            tickMatCore.SetTexture("_FlowTex", Addressables.LoadAssetAsync<Texture>("RoR2/DLC3/computationalexchange/texCERampGreen.png").WaitForCompletion());
            tickMatCore.SetTexture("_FlowHeightmap", Addressables.LoadAssetAsync<Texture>("RoR2/Base/Common/TiledTextures/texCloudOrganicNormal.png").WaitForCompletion());
        }
        
        private static void CreatePhysMaterials()
        {
            bouncePhysMat = Addressables.LoadAssetAsync<PhysicMaterial>("RoR2/Base/Common/physmatBouncy.physicMaterial").WaitForCompletion();
        }

        private static void CreateBombExplosionEffect()
        {
            tickExplosionEffect = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Scav/ScavSackExplosion.prefab").WaitForCompletion();
        }
#endregion

#region Projectiles
        private static void CreateProjectiles()
        {
            CreateBombProjectile();
            Content.AddProjectilePrefab(bombProjectilePrefab);
        }

        private static void CreateBombProjectile()
        {
            // Starts from a clone of the base game's grenade projectile so its existing components
            // come along, then changes only the explosion behaviour.
            bombProjectilePrefab = Asset.CloneProjectilePrefab("CommandoGrenadeProjectile", "HenryBombProjectile");

            // The cloned explosion component is removed and a fresh one added, so no explosion
            // settings carry over except those set below.
            GameObject.Destroy(bombProjectilePrefab.GetComponent<ProjectileImpactExplosion>());
            ProjectileImpactExplosion bombImpactExplosion = bombProjectilePrefab.AddComponent<ProjectileImpactExplosion>();
            bombImpactExplosion.blastRadius = 16f;
            bombImpactExplosion.blastDamageCoefficient = 1f;
            // With no falloff, any target inside the 16 unit radius takes the full 1x blast
            // coefficient, the same at the edge as at the center.
            bombImpactExplosion.falloffModel = BlastAttack.FalloffModel.None;
            bombImpactExplosion.destroyOnEnemy = true;
            // Explodes on its own after 12 seconds if it never hits anything; because
            // timerAfterImpact is set, a hit instead starts a 0.1 second fuse.
            bombImpactExplosion.lifetime = 12f;
            bombImpactExplosion.impactEffect = tickExplosionEffect;
            // Registers a second network sound event, used as the sound for when the projectile's
            // lifetime runs out.
            bombImpactExplosion.lifetimeExpiredSound = Content.CreateAndAddNetworkSoundEventDef("HenryBombExplosion");
            bombImpactExplosion.timerAfterImpact = true;
            bombImpactExplosion.lifetimeAfterImpact = 0.1f;

            ProjectileController bombController = bombProjectilePrefab.GetComponent<ProjectileController>();

            // Uses Unity's object null check: the ghost is replaced only when the bundle holds
            // HenryBombGhost, and otherwise the clone's ghost prefab is left as it is.
            if (_assetBundle.LoadAsset<GameObject>("HenryBombGhost"))
                bombController.ghostPrefab = Asset.CreateProjectileGhostPrefab(_assetBundle,"HenryBombGhost");
            
            bombController.startSound = "";
        }
#endregion

#region Families
        public static void CreateFamilies()
        {
            // Only reads the family selection from the bundle; nothing here hands it to the
            // director.
            tickFamily = _assetBundle.LoadAsset<FamilyDirectorCardCategorySelection>("dccsTickFamily");
        }
        #endregion
    }
}
