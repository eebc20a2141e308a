/*
 * Checks that every asset the mod registers at start-up comes out as built: the one asset bundle
 * loaded beside the assembly, the content pack's lists and their order, the tick's body, state
 * machines, skills and AI master, its director cards on stages and shared pools, the bound config
 * option, the language tokens, the stat hook for its two buffs, and the bomb projectile and
 * effects. The tests read the content pack and the static asset fields that start-up already
 * filled, rather than building anything themselves. The director test also calls Director.Init a
 * second time to show it adds nothing more.
 */
using System.IO;
using System.Linq;
using EnemiesExpanded;
using EnemiesExpanded.Characters.Referables;
using EnemiesExpanded.Enemies.Referables;
using EnemiesExpanded.Enemies.Tick;
using EnemiesExpanded.Modules;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using Language = RoR2.Localization.Language;

public class PluginTests : HostTest
{
    [Fact]
    public void AwakeRunsEveryStepWithOneBundleFromBesideTheDll()
    {
        AssetBundle bundle = TickEnemy.instance.assetBundle;
        // The bundle's file must sit in the same folder as the plugin's assembly, which is found
        // through the assembly's location. The bundle's name doubles as its file name.
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(typeof(EnemiesExpandedPlugin).Assembly.Location), bundle.name)));
        // Awake loaded it first; TickEnemy was handed back that same bundle.
        Assert.Same(EnemyExpandedAssets.tickMatOuter, bundle.LoadAsset<Material>("matTickOuter"));
        // Assert.Same demands the identical object, so the buff icon must have come from this very
        // bundle instance.
        Assert.Same(Buffs.tickArmorBuff.iconSprite, bundle.LoadAsset<Sprite>("texTqwibBuff"));
        // These fields are filled by later start-up steps (unlockables, config and the family
        // pool), so non-null values show start-up ran past the bundle load.
        Assert.NotNull(EnemyUnlockables.tickLog);
        Assert.NotNull(EnemiesExpandedConfig.enableThqwarp);
        Assert.Equal("WELRERENTICK_FAMILY", EnemyExpandedAssets.tickFamily.selectionChatString);
    }

    [Fact]
    public void ContentPackHoldsTheTickAndFinalizeSwapsShaders()
    {
        // Each list is compared in order, so adding or reordering registrations changes these
        // expectations. The tick is the pack's only body, master and projectile.
        Assert.Equal(new[] { "TickBody" }, Pack.bodyPrefabs.Select(b => b.name));
        Assert.Equal(new[] { "TickMonsterMaster" }, Pack.masterPrefabs.Select(m => m.name));
        Assert.Equal(new[] { "HenryBombProjectile" }, Pack.projectilePrefabs.Select(p => p.name));
        Assert.Equal(new[] { "Log.Tick" }, Pack.unlockableDefs.Select(u => u.cachedName));
        Assert.Equal(new[] { "TickGrab", "TickSpeeeed" }, Pack.skillDefs.Select(s => s.skillName));
        // Each skill family holds exactly one variant, and the families follow the same order as
        // the skill defs, with TickGrab first.
        Assert.Equal(Pack.skillDefs, Pack.skillFamilies.Select(f => f.variants.Single().skillDef));
        // Duplicates are dropped before counting, so the pack must name seven different state
        // types however often one is added.
        Assert.Equal(7, Pack.entityStateTypes.Distinct().Count());
        Assert.Equal(new[] { "ThqwarpLatchArmor", "ThqwarpSpeed", "CarpSubmerged" }, Pack.buffDefs.Select(b => b.name));
        Assert.Equal(new[] { "HenrySwordSwingEffect", "ImpactHenrySlash" }, Pack.effectDefs.Select(e => e.prefab.name));
        Assert.Equal(new[] { "HenrySwordHit", "HenryBombExplosion" }, Pack.networkSoundEventDefs.Select(s => s.eventName));
        // Every material in the bundle, not only the tick's, must end up on the FX/Cloud Remap
        // shader after the swap.
        Assert.All(TickEnemy.instance.assetBundle.LoadAllAssets<Material>(), m => Assert.Equal("FX/Cloud Remap", m.shader.name));
    }

    [Fact]
    public void TickBodyIsTheWispCloneWithTheTicksModelAndSettings()
    {
        GameObject body = Pack.bodyPrefabs.Single();
        CharacterBody characterBody = body.GetComponent<CharacterBody>();
        // The base stats are compared as one tuple so that a failure shows all of them: 20 health,
        // no regen or armor, 8.5 move speed, no jumps and 3.5 damage.
        Assert.Equal((20f, 0f, 0f, 8.5f, 0, 3.5f), (characterBody.baseMaxHealth, characterBody.baseRegen, characterBody.baseArmor, characterBody.baseMoveSpeed, characterBody.baseJumpCount, characterBody.baseDamage));
        Assert.Equal(("WELRERENTICK_NAME", "WELRERENTICK_SUBTITLE"), (characterBody.baseNameToken, characterBody.subtitleNameToken));
        Assert.Same(TickEnemy.instance.assetBundle.LoadAsset<Texture>("texTickIcon"), characterBody.portraitIcon);
        Assert.Equal(Color.white, characterBody.bodyColor);
        Assert.Equal(("Play_Tick_Idle", "Play_Tick_Death"), (body.GetComponent<SfxLocator>().aliveLoopStart, body.GetComponent<SfxLocator>().deathSound));

        Transform model = body.GetComponent<ModelLocator>().modelTransform;
        Assert.Equal("mdlTick", model.gameObject.name);
        // GetComponentInChildren returns the first match, so no other CharacterModel may sit ahead
        // of mdlTick's own in the hierarchy.
        Assert.Same(model.GetComponent<CharacterModel>(), body.GetComponentInChildren<CharacterModel>());
        CharacterModel.RendererInfo[] infos = model.GetComponent<CharacterModel>().baseRendererInfos;
        Assert.Equal(new[] { "Core", "Outside", "Inside", "Legs" }, infos.Select(i => i.renderer.gameObject.name));
        // Legs reuses the core material, so the fourth default material is tickMatCore again.
        Assert.Equal(new[] { EnemyExpandedAssets.tickMatCore, EnemyExpandedAssets.tickMatOuter, EnemyExpandedAssets.tickMatInner, EnemyExpandedAssets.tickMatCore }, infos.Select(i => i.defaultMaterial));
        SkinDef skin = model.GetComponent<ModelSkinController>().skins.Single();
        // The single skin carries the same renderer infos as the model's base list, element by
        // element.
        Assert.Equal(infos, skin.rendererInfos);
        HitBoxGroup hitBoxes = model.GetComponent<HitBoxGroup>();
        Assert.Equal(("GrabGroup", "GrabHitbox"), (hitBoxes.groupName, hitBoxes.hitBoxes.Single().gameObject.name));

        SphereCollider collider = body.GetComponent<SphereCollider>();
        // The collider is a sphere of radius 1.75 that carries the shared bouncy physics material.
        Assert.Equal(1.75f, collider.radius);
        Assert.Same(EnemyExpandedAssets.bouncePhysMat, collider.material);
        DeathRewards rewards = body.GetComponent<DeathRewards>();
        // Killing one pays 4 gold and 2 experience and links to the tick's log unlockable by its
        // cached name.
        Assert.Equal((4u, 2u, "Log.Tick"), (rewards.goldReward, rewards.expReward, rewards.logUnlockableDef.cachedName));
    }

    [Fact]
    public void OnlyBodyAndWeaponMachinesWithTheTwoSkills()
    {
        GameObject body = Pack.bodyPrefabs.Single();
        EntityStateMachine[] machines = body.GetComponents<EntityStateMachine>();
        // There are exactly two machines, Body then Weapon, and the index 0 below relies on Body
        // coming first.
        Assert.Equal(new[] { "Body", "Weapon" }, machines.Select(m => m.customName));
        Assert.Equal(("TickSpawnState", "AnimatedFlyState"), (machines[0].initialStateType.stateType.Name, machines[0].mainStateType.stateType.Name));
        CharacterDeathBehavior death = body.GetComponent<CharacterDeathBehavior>();
        // Death runs TickDeathState on the Body machine, the same object as machines[0].
        Assert.Equal((machines[0], "TickDeathState"), (death.deathStateMachine, death.deathState.stateType.Name));

        SkillLocator skills = body.GetComponent<SkillLocator>();
        // With only two GenericSkill components, only the primary and secondary slots are filled.
        Assert.Equal(2, body.GetComponents<GenericSkill>().Length);
        // Grab activates on Body, so it replaces the flying main state. The speed skill activates
        // on Weapon, so it can run alongside flight.
        Assert.Equal(("TickGrab", "Body", "TickGrabAttempt"), (skills.primary.skillDef.skillName, skills.primary.skillDef.activationStateMachineName, skills.primary.skillDef.activationState.stateType.Name));
        Assert.Equal(("TickSpeeeed", "Weapon", "TickBuffSelf"), (skills.secondary.skillDef.skillName, skills.secondary.skillDef.activationStateMachineName, skills.secondary.skillDef.activationState.stateType.Name));
    }

    [Fact]
    public void MasterDrivesTheTickWithItsFourDriversInOrder()
    {
        GameObject master = Pack.masterPrefabs.Single();
        // The master spawns exactly the pack's body prefab, the same object.
        Assert.Same(Pack.bodyPrefabs.Single(), master.GetComponent<CharacterMaster>().bodyPrefab);
        BaseAI ai = master.GetComponent<BaseAI>();
        // The AI uses 0.1 aim damping and a 180 maximum aim speed, with full and x-ray vision both
        // on.
        Assert.Equal((0.1f, 180f, true, true), (ai.aimVectorDampTime, ai.aimVectorMaxSpeed, ai.fullVision, ai.xrayVision));
        AISkillDriver[] drivers = master.GetComponents<AISkillDriver>();
        // Skill drivers are evaluated in component order, so Grab has to come first to win over
        // the three chase drivers when a target is in range.
        Assert.Equal(new[] { "Grab", "Chase", "Chase LoS", "Chase Far" }, drivers.Select(d => d.customName));
        // Grab uses the primary slot, works within 4 units and names itself as its own next
        // high-priority override.
        Assert.Equal((SkillSlot.Primary, 4f, drivers[0]), (drivers[0].skillSlot, drivers[0].maxDistance, drivers[0].nextHighPriorityOverride));
    }

    /// <summary>
    /// Single throws if the BasicMonsters category is absent or appears twice.
    /// </summary>
    static DirectorCard[] BasicMonsters(DirectorCardCategorySelection cards) => cards.categories.Single(c => c.name == "BasicMonsters").cards;
    /// <summary>
    /// Each card is rendered as name, credit cost and selection weight, so a cost of 10 and a
    /// weight of 3 read "cscTick 10 3".
    /// </summary>
    static string[] StageCards(string stage) => BasicMonsters(ClassicStageInfo.BuildMonsterCards(stage)).Select(c => $"{c.spawnCard.name} {c.spawnCard.directorCreditCost} {c.selectionWeight}").ToArray();

    [Fact]
    public void DirectorPutsTickCardsOnTheirStagesFamilyAndMixPoolOnce()
    {
        // Every stage in tickStageList gets the plain tick card among its basic monsters.
        foreach (string stage in Director.tickStageList.Select(s => s.GetStageName()))
            Assert.Contains("cscTick 10 3", StageCards(stage));
        // lakesnight holds only the tick, and wispgraveyard keeps the lesser wisp beside it.
        // meridian gets the separate cscTickMeridian card at cost 2 and weight 10, and foggyswamp
        // gets no tick card.
        Assert.Equal(new[] { "cscTick 10 3" }, StageCards("lakesnight"));
        Assert.Equal(new[] { "cscLesserWisp 10 1", "cscTick 10 3" }, StageCards("wispgraveyard"));
        Assert.Equal(new[] { "cscLesserWisp 10 1", "cscTickMeridian 2 10" }, StageCards("meridian"));
        Assert.Equal(new[] { "cscLesserWisp 10 1" }, StageCards("foggyswamp"));

        var mix = Addressables.LoadAssetAsync<DirectorCardCategorySelection>("RoR2/Base/MixEnemy/dccsMixEnemy.asset").WaitForCompletion();
        // The shared mix pool and the tick's own family pool both list the same two cards, plain
        // before meridian.
        foreach (DirectorCardCategorySelection pool in new DirectorCardCategorySelection[] { mix, EnemyExpandedAssets.tickFamily })
            Assert.Equal(new[] { "cscTick", "cscTickMeridian" }, BasicMonsters(pool).Select(c => c.spawnCard.name));
        // The mix pool's first card spawns the pack's master prefab itself.
        Assert.Same(Pack.masterPrefabs.Single(), BasicMonsters(mix)[0].spawnCard.prefab);

        // Running Init again must not add cards twice: lakes still has one tick card and the mix
        // pool still has two.
        Director.Init();
        Assert.Equal(new[] { "cscTick 10 3" }, StageCards("lakes"));
        Assert.Equal(2, BasicMonsters(mix).Length);
    }

    [Fact]
    public void ConfigOptionIsBoundInThePluginsConfigFile()
    {
        // The option defaults to on and is written into the plugin's config file, named by MODUID,
        // under the Enemies section.
        Assert.True(EnemiesExpandedConfig.enableThqwarp.Value);
        string file = File.ReadAllText(Path.Combine("BepInEx", "config", EnemiesExpandedPlugin.MODUID + ".cfg"));
        Assert.Contains("[Enemies]", file);
        Assert.Contains("Enable Thqwarp = True", file);
    }

    [Fact]
    public void TheTicksTokensShowTheirTexts()
    {
        CharacterBody body = Pack.bodyPrefabs.Single().GetComponent<CharacterBody>();
        // The tokens resolve through the language table.
        Assert.Equal("Thqwarp", Language.GetString(body.baseNameToken));
        Assert.Equal("The Chosen One", Language.GetString(body.subtitleNameToken));
        Assert.Equal("Straight Thqwarping it.", Language.GetString(EnemyExpandedAssets.tickFamily.selectionChatString));
        Assert.Equal("Monster Log: Thqwarp", Language.GetString(EnemyUnlockables.tickLog.nameToken));
        // The lore token is derived by swapping _NAME for _LORE in the name token.
        Assert.StartsWith("//-- RECOVERED COMMS AUDIO", Language.GetString(body.baseNameToken.Replace("_NAME", "_LORE")));
    }

    [Fact]
    public void StatHookAddsArmorAndSpeedOnlyWithTheBuffs()
    {
        // A spawned body starts at 0 armor and 8.5 speed. The armor buff adds 125 armor, the speed
        // buff raises speed by a quarter (8.5 to 10.625), and each lasts only while its buff is
        // present.
        CharacterBody body = Spawn("TickBody", TeamIndex.Monster, Vector3.zero).GetComponent<CharacterBody>();
        Assert.Equal((0f, 8.5f), (body.armor, body.moveSpeed));
        body.AddBuff(Buffs.tickArmorBuff);
        Assert.Equal((125f, 8.5f), (body.armor, body.moveSpeed));
        body.AddBuff(Buffs.tickSpeedBuff);
        Assert.Equal((125f, 10.625f), (body.armor, body.moveSpeed));
        body.RemoveBuff(Buffs.tickArmorBuff);
        body.RemoveBuff(Buffs.tickSpeedBuff);
        Assert.Equal((0f, 8.5f), (body.armor, body.moveSpeed));
    }

    [Fact]
    public void BombProjectileIsTheRebuiltGrenadeClone()
    {
        GameObject bomb = Pack.projectilePrefabs.Single();
        ProjectileImpactExplosion explosion = bomb.GetComponents<ProjectileImpactExplosion>().Single();
        // The blast has radius 16, full damage coefficient and no falloff. The projectile is
        // destroyed on hitting an enemy and has a 12 s lifetime.
        Assert.Equal((16f, 1f, BlastAttack.FalloffModel.None, true, 12f), (explosion.blastRadius, explosion.blastDamageCoefficient, explosion.falloffModel, explosion.destroyOnEnemy, explosion.lifetime));
        // A timer starts on impact and the projectile lasts 0.1 s more, playing HenryBombExplosion
        // when that lifetime runs out.
        Assert.Equal((true, 0.1f, "HenryBombExplosion"), (explosion.timerAfterImpact, explosion.lifetimeAfterImpact, explosion.lifetimeExpiredSound.eventName));
        Assert.Same(EnemyExpandedAssets.tickExplosionEffect, explosion.impactEffect);
        ProjectileController controller = bomb.GetComponent<ProjectileController>();
        // The ghost comes from the bundle and carries a ProjectileGhostController to follow the
        // projectile.
        Assert.Same(TickEnemy.instance.assetBundle.LoadAsset<GameObject>("HenryBombGhost"), controller.ghostPrefab);
        Assert.NotNull(controller.ghostPrefab.GetComponent<ProjectileGhostController>());
        Assert.Equal("", controller.startSound);
    }

    [Fact]
    public void EffectsAreLoadedFromTheBundleAndRegistered()
    {
        EffectComponent swing = EnemyExpandedAssets.swordSwingEffect.GetComponent<EffectComponent>();
        EffectComponent slash = EnemyExpandedAssets.swordHitImpactEffect.GetComponent<EffectComponent>();
        // The swing effect parents to its referenced transform and the slash impact does not.
        Assert.Equal((true, false, ""), (swing.parentToReferencedTransform, slash.parentToReferencedTransform, slash.soundName));
        // The pack's effect defs wrap exactly these two prefabs, swing first.
        Assert.Equal(new[] { EnemyExpandedAssets.swordSwingEffect, EnemyExpandedAssets.swordHitImpactEffect }, Pack.effectDefs.Select(e => e.prefab));
    }
}
